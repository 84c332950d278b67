/*
 * Loads an XML UI configuration into two static caches: a list of action configs and a list of
 * illegal actions. Each action config pairs a mapping with a scenario action type, a view type and
 * the view's component settings. The static constructor reads GuiGenerator/ui.xml under the
 * application start folder when that file exists, and LoadUiConfig replaces both caches from
 * another file; both paths go through ParseAll. Lookups by mapping then read these caches: a
 * mapping with no entry gets a fresh fallback config, and IsActionIllegal checks an entry's
 * version and type lists against the current script document.
 */
using velridex.General;
using velridex.VelteLin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace velridex.Actions.Configuration
{
    public static class ActionConfigurationManager
    {
        /// <summary>
        /// The same instance is kept across loads, and LoadUiConfig reloads into it.
        /// </summary>
        private static readonly XmlDocument _uiConfig;
        /// <summary>
        /// Entries stay in document order, and lookups return the first entry with a matching
        /// mapping, so a later entry with the same mapping is never returned.
        /// </summary>
        private static readonly List<ActionConfig> _actionConfig;
        /// <summary>
        /// Every entry has a Mapping, because ParseAll skips action elements that have no mapping
        /// attribute.
        /// </summary>
        private static readonly List<IllegalAction> _illegalActions;


        private const string TYPE = "type";

        static ActionConfigurationManager()
        {
            _uiConfig = new XmlDocument();
            _actionConfig = new List<ActionConfig>();
            _illegalActions = new List<IllegalAction>();
            // Without the file both caches stay empty, so every mapping resolves through
            // CreateUnknownAction and IsActionIllegal returns false. If Load throws here, the
            // exception surfaces as a TypeInitializationException on first use of the class.
            if (!File.Exists(String.Format("{0}/GuiGenerator/ui.xml", Application.StartupPath)))
                return;
            _uiConfig.Load(String.Format("{0}/GuiGenerator/ui.xml", Application.StartupPath));
            ParseAll();
        }

        public static void LoadUiConfig(string path)
        {
            // The caches are cleared before loading so that a reload replaces entries instead of
            // appending to them; if Load throws, the caches stay empty.
            _actionConfig.Clear();
            _illegalActions.Clear();
            _uiConfig.Load(path);
            ParseAll();
        }

        private static void ParseAll()
        {
            var actions = _uiConfig.SelectNodes("/uiconfig/actions/action");
            if (actions != null)
                foreach (XmlNode action in actions)
                    CacheActionConfig(action);
            var illegalActions = _uiConfig.SelectNodes("/uiconfig/illegalactionlist/action");
            if (illegalActions == null)
                return;
            foreach (XmlElement action in illegalActions)
            {
                // An entry without a mapping could never be looked up, so it is dropped. Type and
                // version stay null when absent: a single null one matches any value in
                // IsActionIllegal, but both null makes the entry never illegal.
                if (!action.HasAttribute("mapping"))
                    continue;
                var ia = new IllegalAction { Mapping = action.GetAttribute("mapping") };
                if (action.HasAttribute(TYPE))
                    ia.Type = action.GetAttribute(TYPE);
                if (action.HasAttribute("version"))
                    ia.Version = action.GetAttribute("version");
                _illegalActions.Add(ia);
            }
        }

        public static bool IsActionIllegal(string mapping)
        {
            // An empty list is logged on every call and is treated as nothing being illegal.
            if (!_illegalActions.Any())
            {
                Logger.Log("WARNING: Illegal action list is empty.");
                return false;
            }
            //get current qv version and script type
            var scriptVersion = Program.ProgramManager.ScriptDocument.QvVersion;
            var scriptType = Program.ProgramManager.ScriptDocument.Type;
            //only if ia and script version or ia version = * (then all) == true
            var illegalAction = _illegalActions.Find(a => a.Mapping.Equals(mapping));
            if (illegalAction == null || illegalAction.Mapping == null)
                return false;
            if (illegalAction.Version == null && illegalAction.Type == null)
                return false;
            // A version matches when it is null, "*", or when one of its comma-separated parts
            // exactly equals the script's QvVersion. Parts are not trimmed, so "11, 12" does not
            // match "12". Type is checked the same way against the script's Type.
            var iaScriptVersionIsCurrentVersion = (illegalAction.Version == null || illegalAction.Version.Equals("*"));
            if (!iaScriptVersionIsCurrentVersion)
                if (illegalAction.Version.Split(',').Any(version => version.Equals(scriptVersion)))
                    iaScriptVersionIsCurrentVersion = true;
            //only if ia and script type or ia type = * (then all) == true
            var iaScriptTypeIsCurrentType = (illegalAction.Type == null || illegalAction.Type.Equals("*"));
            if (!iaScriptTypeIsCurrentType)
                if (illegalAction.Type.Split(',').Any(type => type.Equals(scriptType)))
                    iaScriptTypeIsCurrentType = true;

            // Both checks must pass. Example: Version "*" and Type "a,b" give true for script type
            // "b" and false for script type "c".
            return (iaScriptVersionIsCurrentVersion && iaScriptTypeIsCurrentType);
        }

        public static ActionConfig GetActionFromMapping(string mapping)
        {
            // Linear scan that skips configs without a mapping. A miss does not cache the
            // fallback, so each call for an unknown mapping returns a new ActionConfig.
            foreach (var config in _actionConfig)
                if (config.Mapping != null && config.Mapping.Equals(mapping))
                    return config;
            return CreateUnknownAction(mapping);
        }

        public static IEnumerable<ActionConfig> GetAllActions()
        {
            // Returns a new list holding the same config references, so callers cannot add or
            // remove cached entries but do share the config objects.
            return new List<ActionConfig>(_actionConfig);
        }

        private static void CacheActionConfig(XmlNode actionNode)
        {
            // A null node still adds an empty config with no mapping, which lookups skip.
            var config = new ActionConfig();
            if (actionNode != null)
            {
                if (actionNode.Attributes != null)
                {
                    // Type.GetType resolves a name without assembly qualification only from the
                    // calling assembly or mscorlib. An unresolved type is logged and the whole
                    // action is skipped, so its mapping falls back to CreateUnknownAction.
                    config.ScenarioActionType = Type.GetType(actionNode.Attributes[TYPE].Value);
                    if (config.ScenarioActionType == null)
                    {
                        Logger.Log("Cant find type from config for  " + actionNode.Attributes[TYPE].Value);
                        return;
                    }
                    config.Mapping = actionNode.Attributes["mapping"].Value;
                }
                var view = actionNode.SelectSingleNode("view");
                if (view != null)
                {
                    if (view.Attributes != null)
                    {
                        // If the plain name fails, this retries with "`1", the runtime name of a
                        // generic type definition with one type parameter, so a view type can be
                        // an open generic type.
                        config.View.ViewType = Type.GetType(view.Attributes[TYPE].Value);
                        if (config.View.ViewType == null)
                            config.View.ViewType = Type.GetType(view.Attributes[TYPE].Value + "`1");
                    }
                    // The // step selects component elements at any depth below components, in
                    // document order.
                    var components = view.SelectNodes("components//component");
                    if (components != null)
                        foreach (XmlNode component in components)
                        {
                            // Attribute names are compared after lowercasing, so Label and LABEL
                            // both set Label. Unrecognised attributes go into Attributes under
                            // their original name. Boolean.TryParse sets the flag to false on
                            // failure, so required="yes" yields Required false and overrides any
                            // default.
                            var elementConfig = new UiElementConfig();
                            if (component.Attributes != null)
                                foreach (XmlAttribute configAttribute in component.Attributes)
                                {
                                    if (configAttribute.Name.ToLower().Equals(TYPE))
                                        elementConfig.ElementType = Type.GetType(configAttribute.Value);
                                    else if (configAttribute.Name.ToLower().Equals("label"))
                                        elementConfig.Label = configAttribute.Value;
                                    else if (configAttribute.Name.ToLower().Equals("output"))
                                        elementConfig.Output = configAttribute.Value;
                                    else if (configAttribute.Name.ToLower().Equals("required"))
                                        Boolean.TryParse(configAttribute.Value, out elementConfig.Required);
                                    else if (configAttribute.Name.ToLower().Equals("visible"))
                                        Boolean.TryParse(configAttribute.Value, out elementConfig.Visible);
                                    else if (configAttribute.Name.ToLower().Equals("tooltip"))
                                        elementConfig.Tooltip = configAttribute.Value;
                                    else
                                        elementConfig.Attributes.Add(configAttribute.Name, configAttribute.Value);
                                }
                            // Each child node of the first values element adds its InnerText to
                            // Values, in document order.
                            if (component.HasChildNodes)
                                if (component.SelectSingleNode("values") != null)
                                {
                                    var valuesNode = component.SelectSingleNode("values");
                                    if (valuesNode != null)
                                        foreach (XmlNode valueNode in valuesNode.ChildNodes)
                                            elementConfig.Values.Add(valueNode.InnerText);
                                }
                            config.View.Elements.Add(elementConfig);
                        }
                }
            }
            _actionConfig.Add(config);
        }

        public static ActionConfig CreateUnknownAction(string mapping)
        {
            // Keeps the requested mapping and resolves ScenarioAction and SimpleScenarioActionView
            // by name; a failed resolution leaves that type null.
            return new ActionConfig
            {
                Mapping = mapping,
                ScenarioActionType = Type.GetType("velridex.Document.ScenarioAction"),
                View = { ViewType = Type.GetType("velridex.Actions.Views.SimpleScenarioActionView") }
            };
        }
    }
}

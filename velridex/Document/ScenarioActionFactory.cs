/*
 * Builds scenario action objects from XML nodes and from action configurations. CreateFromXml
 * turns an XML comment into a Comment action. Any other node becomes the action named by its
 * action attribute, with its remaining attributes copied into Properties, and the method then
 * recurses into the node's children. Create instantiates the configured type by reflection.
 * Failures in both are logged, not thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using velridex.Actions.Configuration;
using velridex.VelteLin;

namespace velridex.Document {
    public static class ScenarioActionFactory {

        public static IScenarioAction CreateFromXml(XmlNode node) {
            IScenarioAction action = null;
            try {
                if (node is XmlComment) {
                    // The comment text goes under the same "comment" key that ToXml reads back.
                    action = Create(ActionConfigurationManager.GetActionFromMapping("Comment"));
                    action.Properties.Add("comment",node.InnerText);
                    return action;
                }
                if (node.Attributes != null) {
                    // A node without an action attribute throws here before any action exists, so
                    // the catch returns null.
                    action = Create(ActionConfigurationManager.GetActionFromMapping(node.Attributes["action"].Value));
                    foreach (XmlAttribute attribute in node.Attributes) {
                        if(!attribute.Name.Equals("action"))
                            action.Properties.Add(attribute.Name, attribute.Value);
                    }
                }
                if(!node.HasChildNodes) return action;
                // Text nodes have no attributes and no children, so they come back null and are
                // skipped.
                foreach (var childNode in node.ChildNodes) {
                    // Children that fail to build are left out, as at the top level.
                    var child = CreateFromXml((XmlNode) childNode);
                    if (action != null && child != null) action.Children.Add(child);
                }
            }
            catch (Exception e) {
                Logger.Log(e, "ActionComponentFactory::CreateFromXml");
            }
            return action;
        }

        public static IScenarioAction Create(ActionConfig actionConfig) {
            IScenarioAction action = null;
            try {
                // ScenarioActionType needs a public parameterless constructor; if creation fails,
                // the error is logged and null is returned.
                action = (IScenarioAction) Activator.CreateInstance(actionConfig.ScenarioActionType);
                action.Config = actionConfig;
            }
            catch (Exception e) {
                Logger.Log(e, "Could not create ActionComponent  : " + actionConfig.Mapping);
            }
            return action;
        }
    }

    /// <summary>
    /// AddRange adds items one at a time, so CollectionChanged fires once per action rather than
    /// once for the batch.
    /// </summary>
    public class ScenarioActionList : ObservableCollection<IScenarioAction> {
        public void AddRange(IEnumerable<IScenarioAction> actions) {
            foreach (var action in actions) {
                Add(action);
            }
        }
    }
}

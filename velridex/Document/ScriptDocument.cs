/*
 * Models one editable script: header attributes, settings, variables and an ordered list of
 * scenario actions, read from and written to a script XML document. Property setters and the
 * change handlers of settings, variables and the scenario list all call OnChanged, which raises
 * Changed except while IsLoadingDocument is set. LoadFromXML clears the model, upgrades older file
 * layouts in the XML, then loads settings, variables and actions in that order. ToXML writes the
 * same sections and gathers errors from all of them before throwing once. Static helpers also
 * start script generation and search actions by mapping, including inside TESTLOOP children.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using velridex.Properties;
using velridex.VelteLin;
using velridex.VelteLin.Forms;
using velridex.UserControls;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace velridex.Document {

    public class ScriptDocument {
        public const string DOCUMENT_TYPE_LOADSCRIPT = "LoadScript";
        public const string DOCUMENT_TYPE_REGRESSIONSCRIPT = "RegressionScript";
        /// <summary>
        /// LoadFromXML sets this for the length of a load so that OnChanged does not raise Changed.
        /// </summary>
        public bool IsLoadingDocument;
        private bool _isSaved;
        private string _method;
        private string _type;
        private string _qvVersion;
        public string FilePath { get; set; }
        /// <summary>
        /// Each assignment refreshes the main window title once the form exists; the constructor
        /// sets it to true.
        /// </summary>
        public bool IsSaved {
            get { return _isSaved;}
            set {
                _isSaved = value;
                if (Program.AppMainForm != null)
                    Program.AppMainForm.SetTitle(this);
            }
        }
        public string Method {
            get { return _method; }
            set {
                _method = value;
                OnChanged();
            }
        }
        public string Type {
            get { return _type; }
            set {
                _type = value;
                OnChanged();
            }
        }

        public string QvVersion {
            get { return _qvVersion; }
            set {
                _qvVersion = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Clear replaces this instance and moves the Changed subscription to the new one.
        /// </summary>
        private ScriptDocumentSettings _settings = new ScriptDocumentSettings();
        public ScriptDocumentSettings Settings {
            get { return _settings; }
        }

        private ScriptVariables _variables = new ScriptVariables();
        public ScriptVariables Variables {
            get { return _variables; }
        }

        #region thread

        /// <summary>
        /// Each thread setter returns early on an unchanged value, so logging and Changed happen
        /// only on a real change.
        /// </summary>
        public void SetThreadCount(int count) {
            if (_settings.Thread.ThreadCount == count) return;
            _settings.Thread.ThreadCount = count;
            Logger.Log("Changed ThreadCount: " + count);
            OnChanged();
        }

        public void SetThreadRampUp(int ramp) {
            if (_settings.Thread.RampUp == ramp) return;
            _settings.Thread.RampUp = ramp;
            Logger.Log("Changed ThreadRampUp: " + ramp);
            OnChanged();
        }

        public void SetThreadDuration(int duration) {
            if (_settings.Thread.Duration == duration) return;
            _settings.Thread.Duration = duration;
            Logger.Log("Changed ThreadDuration: " + duration);
            OnChanged();
        }

        public void SetThreadLoopCount(int loops) {
            if (_settings.Thread.LoopCount == loops) return;
            _settings.Thread.LoopCount = loops;
            Logger.Log("Changed ThreadLoopCount: " + loops);
            OnChanged();
        }
        #endregion

        /// <summary>
        /// Readonly, and Clear empties it instead of replacing it, so the CollectionChanged
        /// subscription made in the constructor stays in place.
        /// </summary>
        private readonly ScenarioActionList _scenario = new ScenarioActionList();

        public ScenarioActionList Scenario {
            get { return _scenario; }
        }

        public event ScriptDocumentChangedEvent Changed;

        public event ScriptDocumentLoadedEvent Load;

        public event ScriptDocumentXmlSerializationBegun SerializationBegin;

        /// <summary>
        /// The same list instance is handed to the exception ToXML throws, so the next ToXML call
        /// clears the errors that exception holds.
        /// </summary>
        public readonly List<ScriptDocumentError> Errors = new List<ScriptDocumentError>();

        public ScriptDocument() {
            IsSaved = true;
            _variables.Changed += _variables_Changed;
            _settings.Changed += _settings_Changed;
            Scenario.CollectionChanged += Scenario_CollectionChanged;
        }

        /// <summary>
        /// Walks the whole top-level list on every change. Each ISheetScenarioAction gets the most
        /// recent change-sheet action before it. A TESTLOOP replaces the current one with the last
        /// change-sheet action it contains, if it has one. Example: [A, CS1, B, LOOP(CS2), C] gives
        /// B the link CS1 and C the link CS2, while A keeps whatever SheetAction it had.
        /// Change-sheet actions, TESTLOOPs and actions nested inside loops are not assigned.
        /// </summary>
        private void Scenario_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            IChangeSheetScenarioAction currentChangeSheetAction = null;
            var count = Scenario.Count;
            for (var i = 0; i < count; i++) {
                var action = Scenario[i];
                if (action is IChangeSheetScenarioAction) {
                    currentChangeSheetAction = action as IChangeSheetScenarioAction;
                    continue;   
                }

                if (action != null && action.Config != null && action.Config.Mapping.Equals("TESTLOOP")) {
                    var changeSheetAction = GetTestLoopChangeSheetAction(action);
                    if (changeSheetAction != null) {
                        currentChangeSheetAction = changeSheetAction;
                    }
                    continue;
                } 
                
                if (currentChangeSheetAction != null && action is ISheetScenarioAction) {
                    (action as ISheetScenarioAction).SheetAction = currentChangeSheetAction;
                }
            }
            // During a load this still runs for each added action, but OnChanged then only logs.
            OnChanged();
        } 

        void _settings_Changed(ScriptDocumentSettings settings) {
            OnChanged();
        }
        void _variables_Changed(ScriptVariables vars) {
            OnChanged();
        }
        public void OnChanged() {
            Logger.Log("Document changed");
            if (Changed != null && !IsLoadingDocument) 
                Changed(this);
        }

        public XmlNode ToXML(XmlDocument xmlDoc) {
            Errors.Clear();

            // Handlers run before any section is written, so model changes they make appear in the
            // output.
            if (SerializationBegin != null) SerializationBegin(this);

            XmlElement root = null;

            // A null xmlDoc writes nothing and returns null.
            if (xmlDoc != null) {
                root = xmlDoc.CreateElement("script");
                // The declaration is appended first so it precedes the root element.
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
                xmlDoc.AppendChild(root);

                // GUIversion is the assembly's Major.Minor, e.g. 1.3; LoadFromXML parses it as a
                // double to decide whether old-layout upgrades run.
                root.AddAttributeWithValue("method", Method)
                    .AddAttributeWithValue("type", Type)
                    .AddAttributeWithValue("qlikview", QvVersion)
                    .AddAttributeWithValue("GUIversion", Assembly.GetExecutingAssembly().GetName().Version.Major.ToString(CultureInfo.InvariantCulture) + "." + Assembly.GetExecutingAssembly().GetName().Version.Minor.ToString(CultureInfo.InvariantCulture));
                #region settings

                // Only ScriptDocumentException is caught, so later sections still serialize and
                // all their errors are reported together; other exceptions propagate at once.
                try {
                    root.AppendChild(_settings.ToXML(xmlDoc));
                } catch (ScriptDocumentException e) {
                    Errors.AddRange(e.Errors);
                }

                #endregion

                #region variables

                try {
                    root.AppendChild(_variables.ToXML(xmlDoc));
                }
                catch (ScriptDocumentException e) {
                    Errors.AddRange(e.Errors);
                }

                #endregion

                #region scenario

                XmlElement scenarioElem = xmlDoc.CreateElement("scenario");

                
                foreach (var action in Scenario) {
                    try {
                        // An action that throws is left out of the scenario element, and its
                        // errors are collected.
                        scenarioElem.AppendChild(action.ToXml(xmlDoc));
                    } catch (ScriptDocumentException e) {
                        Errors.AddRange(e.Errors);
                    }
                }

                root.AppendChild(scenarioElem);
                #endregion
            }

            // The partly built tree stays attached to xmlDoc even when this throws.
            if (Errors.Count > 0)
                throw new ScriptDocumentException() {Errors = Errors};

            return root;
        }

        /// <summary>
        /// Writes backing fields directly, skipping the per-property OnChanged calls.
        /// Scenario.Clear still raises CollectionChanged, which calls OnChanged before the final
        /// call below. IsSaved and Errors are left as they are.
        /// </summary>
        public void Clear() {

            _method = "";
            _type = "";
            _qvVersion = "";
            FilePath = null;

            // Unsubscribing first keeps the discarded instance from raising document changes.
            if (_settings != null) {
                _settings.Changed -= _settings_Changed;
            }
            _settings = new ScriptDocumentSettings();
            _settings.Changed += _settings_Changed;

            if (_variables != null) {
                _variables.Changed -= _variables_Changed;
            }
            _variables = new ScriptVariables();
            _variables.Changed += _variables_Changed;

            Scenario.Clear();

            OnChanged();
        }

        /// <summary>
        /// Returns true only when a script root with attributes is found and loading finishes
        /// without an exception. Otherwise the exception is logged, false is returned, and the
        /// model may be left cleared or partly filled. IsLoadingDocument is reset after both
        /// outcomes.
        /// </summary>
        public bool LoadFromXML(XmlDocument xmlDoc, string filePath) {
            IsLoadingDocument = true;
            var status = false;

            var documentRevisionAnalysed = false;
            // Files with no GUIversion, or one that cannot be parsed, count as revision 0.4 and
            // get the old-layout upgrades.
            var documentRevision = 0.4;

            try {
                Clear();
                if (filePath != null) {
                    this.FilePath = filePath;
                }

                XmlNode root = xmlDoc.SelectSingleNode("script");
                if (root != null && root.Attributes != null) {
                    // The method, type and qlikview attributes are required; a missing one throws
                    // here and the load returns false.
                    _method = root.Attributes["method"].Value;
                    _type = root.Attributes["type"].Value;
                    _qvVersion = root.Attributes["qlikview"].Value;

                    double parsedDocRevision;
                    // Parsed with the invariant culture, so "0.4" gives 0.4 and triggers the
                    // upgrades below, while "1.3" skips them.
                    if (root.Attributes["GUIversion"] != null &&
                        (double.TryParse(root.Attributes["GUIversion"].Value, System.Globalization.NumberStyles.Any,
                                         System.Globalization.CultureInfo.InvariantCulture, out parsedDocRevision))) {
                        documentRevision = parsedDocRevision;
                    }

                    if (documentRevision < 0.5) {
                        if (AdjustOldSectionAccessNodes(ref xmlDoc)) documentRevisionAnalysed = true;
                        root = xmlDoc.SelectSingleNode("script");
                    }

                    _settings.LoadFromXML(root);
                    _variables.LoadFromXML(root);

                    // Runs only when at least one "Open Document with SA" action was rewritten. If
                    // the variables have section access off, it is turned on and its file is taken
                    // from the header file.
                    if (documentRevisionAnalysed && _variables.UseSectionAccess == false) {
                        _variables.UseSectionAccess = true;
                        _variables.SectionAccessFile = _variables.HeaderFile;
                    }

                    // Timer attributes are rewritten in the XML before any action is built, so the
                    // factory sees only the new names.
                    if (documentRevision < 0.5) ScenarioActionUpdateOldTimers(ref root);

                    if (root != null) {
                        // Only generic elements and comments directly under scenario become
                        // actions; the factory turns the comments into comment actions.
                        XmlNodeList actions = root.SelectNodes("scenario/generic | scenario/comment()");
                        
                        if (actions != null) {
                            foreach (IScenarioAction action in actions.Cast<XmlNode>().Select(ScenarioActionFactory.CreateFromXml)) {
                                // Actions that failed to build come back null and are dropped.
                                // Each Add relinks sheet actions while Changed stays suppressed.
                                if (action != null) Scenario.Add(action);
                            }
                        }
                    }

                    // Raised while IsLoadingDocument is still true, so changes made by handlers do
                    // not raise Changed.
                    if (Load != null) Load.Invoke(this);
                    status = true;
                }
            }
            catch (Exception e) {
                Logger.Log(e, "");
            }
            IsLoadingDocument = false;
            return status;
        }


        /// <summary>
        /// Check and change nodes for Section Access for the new GarvovexView 11.1 and greater implementation.
        /// </summary>
        /// <param name="xmldoc">The (by reference) xmldoc to parse at the Sa related points.</param>
        private static bool AdjustOldSectionAccessNodes(ref XmlDocument xmldoc) {
            // Returns false unless some top-level scenario action is named exactly "Open Document
            // with SA". In that case every top-level action whose name contains "Open Document" is
            // renamed to exactly "Open Document". For example, "Open Document with SA" becomes
            // "Open Document".
            try {
                var saScenarioActions = xmldoc.SelectNodes("script/scenario/generic[@action='Open Document with SA']");
                if (saScenarioActions == null || saScenarioActions.Count < 1) return false;

                saScenarioActions = xmldoc.SelectNodes("script/scenario/generic[contains(@action, 'Open Document')]");
                if (saScenarioActions != null)
                    foreach (XmlNode action in saScenarioActions) {
                        if (action.Attributes != null) action.Attributes["action"].Value = "Open Document";
                    }
                return true;
            }
            catch (Exception e) {
                Logger.Log(e, "SciptDocument:DoChangeOpenDocumentActionForSectionAccess: " + e.Message);
            }
            return false;
        }


        /// <summary>
        /// Adjust old timer attributes to the new ones.
        /// </summary>
        /// <remarks>
        /// UniformTimer
        /// BEFORE: timer="1000" deviation="50";
        /// AFTER: min="1000" max="1050";
        /// 
        /// GaussianTimer
        /// BEFORE: timer="1000" deviation="0.02";
        /// AFTER: average="1000" deviation="0.02";
        /// 
        /// ConstantTimer
        /// BEFORE: timer="1000";
        /// AFTER: delay="1000";
        /// </remarks>
        /// <param name="root">Original node</param>
        private static void ScenarioActionUpdateOldTimers(ref XmlNode root) {
            // The // path searches the whole document, so timers nested inside loops are converted
            // too.
            var oldTimers = root.SelectNodes("//generic[contains(@action,'Timer Delay')]");
            if (oldTimers == null || oldTimers.Count < 1) return;

            foreach (XmlElement node in oldTimers) {
                if (node.Attributes["action"].Value.Equals("Timer Delay - UniformTimer")) {
                    // For UniformTimer Action
                    if (node.HasAttribute("timer") && node.HasAttribute("deviation")) {
                        // SET MIN & MAX and remove old
                        node.AddAttributeWithValue("min", node.Attributes["timer"].Value);
                        // Example: timer="1000" deviation="50" gives min="1000" max="1050". A
                        // non-integer value throws out to LoadFromXML's catch, which fails the
                        // load. A uniform timer that lacks either attribute is left as it is.
                        node.AddAttributeWithValue("max", (Convert.ToInt32(node.Attributes["deviation"].Value)+Convert.ToInt32(node.Attributes["timer"].Value)).ToString(CultureInfo.InvariantCulture));
                        node.RemoveAttribute("timer");
                        node.RemoveAttribute("deviation");
                    }
                }
                else if (node.Attributes["action"].Value.Equals("Timer Delay - GaussianTimer")) {
                    // For GaussianTimer Action
                    if (node.HasAttribute("timer")) {
                        node.AddAttributeWithValue("average", node.Attributes["timer"].Value);
                        node.RemoveAttribute("timer");
                    }
                    if (node.HasAttribute("deviation")) { // attribute order
                        // The removed attribute keeps its Value, so it can be read when re-adding
                        // deviation.
                        var devAttrib = node.Attributes["deviation"];
                        node.RemoveAttribute("deviation");
                        node.AddAttributeWithValue("deviation", devAttrib.Value);
                    }
                }
                else if (node.Attributes["action"].Value.Equals("Timer Delay - ConstantTimer")) {
                    // For ConstantTimer Action
                    if (node.HasAttribute("timer")) {
                        node.AddAttributeWithValue("delay", node.Attributes["timer"].Value);
                        node.RemoveAttribute("timer");
                    }
                }
            }
        }

        /// <summary>
        /// Saves the current document through ProgramManager, which may differ from this instance
        /// since the method is static. It stops with a message if there is still no file path. It
        /// then runs the generator executable from the Generator folder under the startup path and
        /// shows its output in a popup.
        /// </summary>
        public static void ExportScript() {
            Program.ProgramManager.SaveScriptDocument(false);

            var scriptDocumentFilePath = Program.ProgramManager.ScriptDocument.FilePath;
            if (scriptDocumentFilePath == null) {
                MessageBox.Show(Resources.SaveBeforeGenerateMessage, Resources.Error);
                return;
            }


            string workingDirectory = new DirectoryInfo(Application.StartupPath).FullName + "\\Generator";
            Process process = new Process() {
                StartInfo =
                {
                    WorkingDirectory = workingDirectory,
                    FileName = workingDirectory + "\\jmeterpp4qv.exe"
                }
            };

            var fileinfo = new FileInfo(scriptDocumentFilePath);
            var fileoutputname = Path.GetFileNameWithoutExtension(scriptDocumentFilePath);
            var generatorverbosiveFlag = GuiSettings.GetSettingsValueAsBool("enableVerbosiveGenerator");
            // The output path is relative to the working directory. For example, input
            // C:\s\test.xml writes ..\..\ScriptExecutor\DestJMXs\test.jmx. --verbosive is added
            // only when the enableVerbosiveGenerator setting is true.
            process.StartInfo.Arguments = string.Format("--input=\"{0}\" --output=\"..\\..\\ScriptExecutor\\DestJMXs\\{1}.jmx\" --remove {2}",fileinfo.FullName,fileoutputname, (generatorverbosiveFlag==true) ? "--verbosive":"");
            

            try {
                OutputPopupForm output = new OutputPopupForm(process) {
                    Icon = Resources.script32px
                };
                output.Start(true);
            }
            catch (FileNotFoundException) {
                // A FileNotFoundException is reported with the generator path; any other exception
                // is logged and shown.
                MessageBox.Show(Resources.Could_not_find_file_ + process.StartInfo.FileName, Resources.Error, MessageBoxButtons.OK);
            }
            catch (Exception ei) {
                Logger.Log(ei.Message);
                MessageBox.Show(Resources.Unknown_Exception_ + ei.Message);
            }
        }

        public void ExecuteScript(RunScriptsUserControlWPF runScriptsUserControlWPF, bool autorun = true) {
            // FilePath is null for a document that has never been saved.
            runScriptsUserControlWPF.AddToRunScenarioAndAutoRun(FilePath,autorun);
        }

        /// <summary>
        /// Returns null unless the action is a TESTLOOP. Children are scanned from last to first,
        /// and a nested TESTLOOP is searched before being checked itself, so the result is the
        /// change-sheet action in effect at the end of the loop. Example: [CS1, X, LOOP(CS2)] gives
        /// CS2, and [CS1, LOOP(Y)] gives CS1. Null children are skipped.
        /// </summary>
        public static IChangeSheetScenarioAction GetTestLoopChangeSheetAction(IScenarioAction action) {
            if (action.Config.Mapping.Equals("TESTLOOP")) {
                for (int i = action.Children.Count - 1; i > -1; i--) {
                    if (action.Children[i] != null) {
                        if (action.Children[i].Config.Mapping.Equals("TESTLOOP")) {
                            var changeSheetAction = GetTestLoopChangeSheetAction(action.Children[i]);
                            if (changeSheetAction != null) {
                                return changeSheetAction;
                            }
                        } 
                        var changeSheetChild = action.Children[i] as IChangeSheetScenarioAction;
                        if (changeSheetChild != null) return changeSheetChild;
                    }
                }
            }
            return null;
        } 

        /// <summary>
        /// Checks top-level actions first, then descends only through TESTLOOP children,
        /// recursively; children of other actions are not searched.
        /// </summary>
        public bool Contains(string mapping) {
            if (_scenario.Any(x => x.Config.Mapping.Equals(mapping))) return true;
            return _scenario.Where(action => action.Config.Mapping.Equals("TESTLOOP")).Any(testloop => ScenarioChildrenContains(testloop.Children, mapping));
        }

        private static bool ScenarioChildrenContains(List<IScenarioAction> children, string mapping) {
            if (children.Any(x => x.Config.Mapping.Equals(mapping))) return true;
            return children.Where(action => action.Config.Mapping.Equals("TESTLOOP")).Any(testloop => ScenarioChildrenContains(testloop.Children, mapping));
        }
    }
}

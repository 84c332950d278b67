/*
 * Gathers display details about a run scenario item by reading its script file, either an XML
 * script or a JMX plan, into a keyed dictionary of formatted entries. Each reader builds a fresh
 * dictionary and swaps it in once it finishes or throws. A failed validation check returns early
 * and keeps the earlier entries. ToString joins every entry's formatted text into a multi-line
 * summary, while GetRunSettings exposes only the thread settings as key/value strings. Both
 * readers can also change QvVersion from the file content, which otherwise keeps the GarvovexView
 * 11 default set by the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using velridex.Properties;
using velridex.VelteLin;
using velridex.DravaLix;
using velridex.DravaLix.Helpers;
using static velridex.DravaLix.LogGetter;

namespace velridex.RunScenario
{
    public class RunScenarioItemInfo
    {
        #region Instance fields
        private readonly RunScenarioItem _parent;

        /// <summary>
        /// Keyed by short names such as "file", "threadcount" or "url". GetRunSettings relies on
        /// the four thread keys being spelled exactly as the XML reader adds them.
        /// </summary>
        private Dictionary<string, RunScenarioItemInfoObject> _info;
        #endregion

        #region Constructors
        public RunScenarioItemInfo(RunScenarioItem parent)
        {
            _parent = parent;

            _info = new Dictionary<string, RunScenarioItemInfoObject>();
            // GarvovexView 11 is the default until a script file states otherwise.
            QvVersion = QvVersionEnum.GarvovexView11;
        }
        #endregion

        #region Instance methods
        /// <summary>
        /// Does nothing unless the parent is an XML script item with a file. Each failed check
        /// shows a message box and returns before the stored entries are replaced, so the previous
        /// information stays in place.
        /// </summary>
        public void GetInfoFromXML()
        {
            if (_parent?.ItemType != RunScenarioItem.RunItemType.XmlScript)
            {
                return;
            }

            if (_parent.XmlFileInfo == null)
            {
                return;
            }

            var currentInfoDictionary = new Dictionary<string, RunScenarioItemInfoObject>();
            try
            {
                // Refresh updates the cached file attributes so the load and the displayed path
                // reflect the file as it is now on disk.
                _parent.XmlFileInfo.Refresh();
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(_parent.XmlFileInfo.FullName);

                currentInfoDictionary.Add("file", new RunScenarioItemInfoObject(
                    _parent.XmlFileInfo.FullName,
                    "File: {0}"));

                // The script node must carry a GUIversion attribute; without it the file is
                // reported as an old script that has to be saved again.
                var guinode = xmlDocument.SelectSingleNode("//script");
                if (guinode?.Attributes?["GUIversion"] == null)
                {
                    Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting guiversion from XML file.");
                    MessageBox.Show(Resources.XML_oldscript_pleasesave + " (" + _parent.XmlFileInfo.Name + ")", Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The version is parsed with the invariant culture, so a dot is the decimal
                // separator. For example "0.4" is below the 0.5 minimum and is rejected, while
                // "1.2" passes.
                if (!double.TryParse(guinode.Attributes["GUIversion"].Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double guiVersion)
                    || guiVersion < 0.5)
                {
                    Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting guiversion from XML file.");
                    MessageBox.Show(Resources.XML_oldscript_pleasesave + " (" + _parent.XmlFileInfo.Name + ")", Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                currentInfoDictionary.Add("GUIversion", new RunScenarioItemInfoObject(
                    guinode.Attributes["GUIversion"].Value,
                    "Saved by GUI version: {0}"));



                // QvVersion is set here, before the later checks, so it keeps the new value even
                // if one of those checks ends the read early.
                if (guinode.Attributes["qlikview"] != null)
                {
                    var qlikview = guinode.Attributes["qlikview"].Value;
                    // Only the exact value "12" selects GarvovexView 12; any other value falls back to
                    // GarvovexView 11.
                    QvVersion = qlikview == "12" ? QvVersionEnum.GarvovexView12 : QvVersionEnum.GarvovexView11;

                    currentInfoDictionary.Add("qlikview", new RunScenarioItemInfoObject(
                        qlikview,
                        "GarvovexView Version: {0}"));
                }

                // The method and type attributes are optional and are simply left out of the
                // summary when absent.
                if (guinode.Attributes["method"] != null)
                {
                    currentInfoDictionary.Add("method", new RunScenarioItemInfoObject(
                        guinode.Attributes["method"].Value,
                        "Method: {0}"));
                }

                if (guinode.Attributes["type"] != null)
                {
                    currentInfoDictionary.Add("type", new RunScenarioItemInfoObject(
                        guinode.Attributes["type"].Value,
                        "Script Type: {0}"));
                }

                // Once the thread node exists, its threadcount, loopcount, rampup and duration
                // attributes are read directly. If one is absent, the resulting exception is
                // handled by the catch block below.
                var threadNode = xmlDocument.SelectSingleNode("//script/settings/thread");
                if (threadNode?.Attributes == null)
                {
                    Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting thread node from XML file.");
                    MessageBox.Show(Resources.Error_opening_script_file_, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                currentInfoDictionary.Add("threadcount", new RunScenarioItemInfoObject(
                        threadNode.Attributes["threadcount"].Value,
                        Resources.Tooltip_ConcurrentUsersLabel + ": {0}"));


                // A loop count of -1 is shown as ∞. For example loopcount="-1" gives the
                // iterations label followed by ": ∞", while "10" is shown as is; duration below
                // follows the same rule.
                var loopVariable =
                    threadNode.Attributes["loopcount"].Value.Equals("-1")
                    ? "∞"
                    : threadNode.Attributes["loopcount"].Value;
                currentInfoDictionary.Add("loopcount", new RunScenarioItemInfoObject(
                    loopVariable,
                    Resources.Tooltip_IterationsLabel + ": {0}"));


                currentInfoDictionary.Add("rampup", new RunScenarioItemInfoObject(
                        threadNode.Attributes["rampup"].Value,
                        Resources.Tooltip_RampUpLabel + ": {0}"));


                var durationVariable =
                    threadNode.Attributes["duration"].Value.Equals("-1")
                    ? "∞"
                    : threadNode.Attributes["duration"].Value;
                currentInfoDictionary.Add("duration", new RunScenarioItemInfoObject(
                    durationVariable,
                    Resources.Tooltip_DurationLabel + ": {0}"));

                //script/settings/document
                var documentNode = xmlDocument.SelectSingleNode("//script/settings/document");
                // A missing document node or a blank url ends the read like the other failed
                // checks.
                if (string.IsNullOrWhiteSpace(documentNode?.Attributes?["url"].Value))
                {
                    Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting document node from XML file.");
                    MessageBox.Show(Resources.Error_opening_script_file_, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                currentInfoDictionary.Add("url", new RunScenarioItemInfoObject(
                    documentNode.Attributes["url"].Value,
                    "Document URL: {0}"));

                //script/variables/set[@headers]
                var headersNode = xmlDocument.SelectSingleNode("//script/variables/set[@headers]");
                if (headersNode == null)
                {
                    Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting headers node from XML file.");
                    MessageBox.Show(Resources.Error_opening_script_file_, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Authentication is decided in two steps. A non-blank headers attribute means
                // "Header". Otherwise a usebasicauth set node must exist: "true" in any letter
                // case or "1" gives "Anonymous", and anything else gives "Header".
                string authenticationValue;
                if (!string.IsNullOrWhiteSpace(headersNode.Attributes?["headers"].Value))
                {
                    authenticationValue = "Header";
                }
                else
                {
                    headersNode = xmlDocument.SelectSingleNode("//script/variables/set[@usebasicauth]");
                    if (headersNode == null)
                    {
                        Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting usebasicauth node from XML file.");
                        MessageBox.Show(Resources.Error_opening_script_file_, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    if (headersNode.Attributes != null
                        && (headersNode.Attributes["usebasicauth"].Value.ToLower().Equals("true")
                            || headersNode.Attributes["usebasicauth"].Value.Equals("1")))
                    {
                        authenticationValue = "Anonymous";
                    }
                    else
                    {
                        authenticationValue = "Header";

                    }
                }

                currentInfoDictionary.Add("authentication", new RunScenarioItemInfoObject(
                    authenticationValue,
                    "Authentication method: {0}"));

                //script/variables/set[@sectionaccess]
                var sectionAccessNode = xmlDocument.SelectSingleNode("//script/variables/set[@sectionaccess]");
                if (sectionAccessNode?.Attributes == null)
                {
                    Logger.Log("RunScenarioItem::GetInfoFromXML: Error getting sectionAccess node from XML file.");
                    MessageBox.Show(Resources.Error_opening_script_file_, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string sectionAccessValue;
                // Only "true" in any letter case or "1" count as enabled; values such as "yes" or
                // "0" both give "No".
                if (sectionAccessNode.Attributes["sectionaccess"].Value.ToLower().Equals("true")
                            || sectionAccessNode.Attributes["sectionaccess"].Value.Equals("1"))
                {
                    sectionAccessValue = "Yes";
                }
                else
                {
                    sectionAccessValue = "No";
                }

                currentInfoDictionary.Add("sectionaccess", new RunScenarioItemInfoObject(
                    sectionAccessValue,
                    "Section Access: {0}"));
            }
            catch (Exception ex)
            {
                // After an exception, control still reaches the assignment below, so the entries
                // gathered up to that point replace the stored ones.
                Logger.Log(ex, "RunScenarioItem::GetInfoFromXML");
                MessageBox.Show(Resources.Error_opening_script_file_ + _parent.XmlFileInfo.FullName, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            _info = currentInfoDictionary;
        }

        /// <summary>
        /// Reads the JMX plan and shows server, log file and GarvovexView version when present; missing
        /// nodes are skipped rather than treated as errors.
        /// </summary>
        public void GetInfoFromJMX()
        {
            // Only JMX script items with a file are read; any other item leaves the stored entries
            // unchanged.
            if (_parent?.ItemType != RunScenarioItem.RunItemType.JmxScript)
            {
                return;
            }

            if (_parent.JmxfileInfo == null)
            {
                return;
            }

            var currentInfoDictionary = new Dictionary<string, RunScenarioItemInfoObject>();
            try
            {
                _parent.JmxfileInfo.Refresh();
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(_parent.JmxfileInfo.FullName);

                currentInfoDictionary.Add("file", new RunScenarioItemInfoObject(
                    _parent.JmxfileInfo.FullName,
                    "File: {0}"));

                // The server value is stored as a property expression, and stripping the wrapper
                // turns ${__P(wsInput,myserver)} into myserver.
                var serverNode = xmlDocument.SelectSingleNode("//elementProp[@name='WEBSERVER']/stringProp[@name='Argument.value']");
                if (serverNode != null)
                {
                    currentInfoDictionary.Add("server", new RunScenarioItemInfoObject(
                        serverNode.InnerText.Trim().Replace("${__P(wsInput,", "").Replace(")}", ""),
                        "Server: {0}"));
                }

                // Removing the ${__P(DT)} placeholder leaves the base log name; for example
                // run${__P(DT)}.log becomes run.log.
                var logfileNode = xmlDocument.SelectSingleNode("//elementProp[@name='LOGFILE']/stringProp[@name='Argument.value']");
                if (logfileNode != null)
                {
                    currentInfoDictionary.Add("logfile", new RunScenarioItemInfoObject(
                        logfileNode.InnerText.Trim().Replace("${__P(DT)}", ""),
                        "Logfile: {0}"));
                }

                // QvVersion changes only when a non-blank version string is found; otherwise it
                // keeps the value it already had.
                var qvVersion = JMXHelper.GetQvVersion(xmlDocument);
                if (!string.IsNullOrWhiteSpace(qvVersion))
                {
                    currentInfoDictionary.Add("qvVersion", new RunScenarioItemInfoObject(
                        qvVersion,
                        "GarvovexView Version: {0}"));

                    // Any version string not starting with "Version 12" is treated as GarvovexView 11.
                    QvVersion = qvVersion.StartsWith("Version 12")
                        ? QvVersionEnum.GarvovexView12
                        : QvVersionEnum.GarvovexView11;
                }
            }
            catch (Exception ex)
            {
                // As in the XML reader, a failure still stores the entries collected so far.
                Logger.Log(ex, "RunScenarioItem::GetInfoFromXML");
                MessageBox.Show(Resources.Error_opening_script_file_ + _parent.JmxfileInfo.FullName, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            _info = currentInfoDictionary;
        }

        /// <summary>
        /// Joins each entry's formatted text with newlines, in the dictionary's enumeration order.
        /// The empty-accumulator check keeps a newline from coming before the first line. For
        /// example, file and GUIversion entries give "File: ..." with "Saved by GUI version: ..."
        /// on the next line.
        /// </summary>
        public override string ToString()
        {
            if (_info == null)
            {
                return string.Empty;
            }

            return _info.Aggregate(string.Empty, (current, runScenarioItemInfoObject) => current + ((current == string.Empty ? "" : Environment.NewLine)
                + runScenarioItemInfoObject.Value));
        }

        /// <summary>
        /// Keeps only the four thread settings, so the result is empty after a JMX read, which adds
        /// none of them. The cast to string holds because the XML reader stores those values as
        /// strings, with -1 already turned into ∞. The query is lazy but bound to the dictionary
        /// stored at call time. A later read replaces that dictionary instead of changing it, so an
        /// earlier result is not affected.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetRunSettings()
        {
            var runSettingsHashset = new HashSet<string> { "threadcount", "loopcount", "rampup", "duration" };
            return _info
                ?.Where(x => runSettingsHashset.Any(y => y.Equals(x.Key)))
                .Select(x => new KeyValuePair<string, string>(x.Key, (string)x.Value.Value));
        }
        #endregion

        /// <summary>
        /// Set only by the constructor and the two readers, with GarvovexView 11 as the default.
        /// </summary>
        public QvVersionEnum QvVersion { get; private set; }
    }
}

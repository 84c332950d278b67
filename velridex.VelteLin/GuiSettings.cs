/*
 * Holds application settings as name/value pairs read from settings.xml under the startup folder,
 * shaped as a guisettings root holding var elements with a name attribute. ReadSettingsFromXML
 * must succeed before GetSettingsValue returns anything, and until then every lookup returns null.
 * SetSettingsValue replaces a pair in memory and can rewrite the whole file, optionally after
 * asking the user. SettingsChanged fires after a successful reload or a saving set. The validators
 * check that the JMeter path is a directory holding ApacheJMeter.jar, that heapsize is an integer,
 * and that three flags are boolean-like strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using velridex.VelteLin.Extensions;

namespace velridex.VelteLin
{
    public static class GuiSettings
    {
        public static event OnSettingsChanged SettingsChanged;

        /// <summary>
        /// The leading backslash is needed because the path is appended directly to StartupPath.
        /// </summary>
        private const string SETTINGSFILENAME_RELATIVE = "\\GuiGenerator\\settings.xml";

        /// <summary>
        /// These keys must match the var name attributes exactly, since lookup and validation
        /// compare with case-sensitive equality.
        /// </summary>
        public const string JMETERPATH = "jmeterpath";
        public const string HEAPSIZE = "heapsize";
        public const string ENABLELOGCOLLECTION = "enableLogCollection";
        public const string ENABLELOGCOLLECTIONPOPUP = "enableLogCollectionPopup";
        public const string ENABLEVERBOSIVEGENERATOR = "enableVerbosiveGenerator";

        public static string SettingsXML
        {
            get { return System.Windows.Forms.Application.StartupPath + SETTINGSFILENAME_RELATIVE; }
        }

        /// <summary>
        /// Replaced only by a load that succeeds, so a failed load keeps the previous document.
        /// </summary>
        private static XmlDocument _settingsXml;
        /// <summary>
        /// Stays null until the first successful read, and each successful read replaces it whole.
        /// </summary>
        private static ObservableCollection<KeyValuePair<string, string>> _settings;

        public static bool ReadSettingsFromXML()
        {
            if (!OpenSettingsDocument()) return false;

            try
            {
                // The XPath is relative to the document, so the root element must be guisettings.
                XmlNodeList varNodes = _settingsXml.SelectNodes("guisettings/var");
                if (varNodes != null)
                {
                    // Nodes without a name attribute are skipped; duplicate names are all kept,
                    // and lookups find the first.
                    ObservableCollection<KeyValuePair<string, string>> settings = new ObservableCollection<KeyValuePair<string, string>>(
                        varNodes.Cast<XmlNode>()
                            .Where(node => node.Attributes != null && node.Attributes["name"] != null)
                            .Select(node =>
                            {
                                if (node.Attributes == null) return new KeyValuePair<string, string>();
                                var keyName = node.Attributes["name"].Value;
                                // The first child's Value is the text of a text node, while a
                                // nested element gives null and so "". For example, <var
                                // name="heapsize"> 1024 </var> yields ("heapsize", "1024") after
                                // trimming.
                                var nodeValue = node.ChildNodes.Count > 0 ? node.ChildNodes[0].Value ?? "" : "";
                                return new KeyValuePair<string, string>(keyName, nodeValue.Trim());
                            })
                            .ToList());

                    // A file with no usable var entries leaves the earlier settings in place and
                    // reports failure.
                    if (settings.Count < 1)
                    {
                        Logger.Log("GuiSettings::ReadSettingsFromXML: Empty settings collection");
                        return false;
                    }

                    _settings = settings;
                }
                else
                {
                    Logger.Log("GuiSettings::ReadSettingsFromXML: Empty settings list");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "GuiSettings::ReadSettingsFromXML");
                return false;
            }

            // The event is raised only after a successful reload.
            if (SettingsChanged != null) SettingsChanged(EventArgs.Empty);

            return true;
        }

        /// <summary>
        /// Rewrites the whole file from _settings in collection order, so a value set through
        /// SetSettingsValue is written last.
        /// </summary>
        private static void SaveSettingsToXML()
        {
            try
            {
                var fileName = System.Windows.Forms.Application.StartupPath + SETTINGSFILENAME_RELATIVE;
                XmlDocument doc = new XmlDocument();

                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
                XmlElement root = doc.CreateElement("guisettings");
                doc.AppendChild(root);
                foreach (KeyValuePair<string, string> keyValuePair in _settings)
                {
                    XmlElement varNode = doc.CreateElement("var");
                    varNode.SetAttribute("name", keyValuePair.Key);
                    varNode.InnerText = keyValuePair.Value;
                    root.AppendChild(varNode);
                }
                doc.Save(fileName);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "GuiSettings::SaveSettingsToXML");
                MessageOutput.OutputMessage(Properties.Resources.Error_saving_settings, MessageOutput.MsgType.ErrorMessage);
            }
        }

        /// <summary>
        /// Load errors are both logged and shown to the user; the caller only sees false.
        /// </summary>
        private static bool OpenSettingsDocument()
        {
            var path = System.Windows.Forms.Application.StartupPath + SETTINGSFILENAME_RELATIVE;
            XmlDocument doc = new XmlDocument();

            try
            {
                doc.Load(path);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "GuiSettings::ReadSettingsFromXML");

                MessageOutput.OutputMessage(string.Format(
                        Properties.Resources.Error_reading_settings_file__File_corrupt__deleted_or_user_unauthorized__Original_error__,
                        Environment.NewLine, ex.Message),
                    MessageOutput.MsgType.ErrorMessage);
                return false;
            }
            _settingsXml = doc;
            return true;
        }

        /// <summary>
        /// Returns null when settings were never loaded or the key is absent. First throws
        /// InvalidOperationException on no match, and that is the only exception caught here.
        /// </summary>
        public static string GetSettingsValue(string key)
        {
            if (_settings == null)
                return null;

            KeyValuePair<string, string> settingVar;
            try
            {
                settingVar = _settings.First(x => x.Key.Equals(key));
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log(ex, "GuiSettings::GetSettingsValue: Invalid variable");
                return null;
            }

            return settingVar.Value;
        }

        /// <summary>
        /// Accepts "1", "true", "0" and "false" in any case with surrounding spaces, so " TRUE "
        /// gives true; anything else, such as "yes", gives null.
        /// </summary>
        public static bool? GetSettingsValueAsBool(string key)
        {
            var value = GetSettingsValue(key);

            if (value == null) return null;

            value = value.Trim().ToLowerInvariant();

            // ReSharper disable StringLiteralTypo
            if (value.Equals("1") || value.Equals("true"))
                return true;

            if (value.Equals("0") || value.Equals("false"))
                return false;

            return null;
        }

        /// <summary>
        /// The updated pair is appended at the end of the collection, so it is written last and its
        /// order changes.
        /// </summary>
        public static bool SetSettingsValue(string key, string value, bool save = true, bool askToSavePermanent = true)
        {
            //Delete Old setting
            _settings.Remove(x => x.Key == key);

            //Add new setting
            _settings.Add(new KeyValuePair<string, string>(key, value));

            // With save false, the change stays in memory and SettingsChanged is not raised.
            if (!save)
                return true;

            // If the user declines the prompt the file is not written, but SettingsChanged is
            // still raised below.
            if (!askToSavePermanent || MessageOutput.OutputMessage(Properties.Resources.Save_settings_permanently_, MessageOutput.MsgType.InformationQuestion))
                SaveSettingsToXML(); //Permanently store setting.
            

            if (SettingsChanged != null) SettingsChanged(EventArgs.Empty);

            return true;
        }


        /// <summary>
        /// Heapsize is checked before the JMeter path, so its error is the one reported when both
        /// are bad. A missing setting arrives as null, which fails TryParse for heapsize and throws
        /// ArgumentNullException for the path, caught inside ValidateSpecificSetting.
        /// </summary>
        public static bool ValidateCurrentSettings(out string errormsg)
        {
            var jmeterpath = GetSettingsValue(JMETERPATH);
            var heapsize = GetSettingsValue(HEAPSIZE);

            try
            {
                //Validate heapsize
                if (!ValidateSpecificSetting(HEAPSIZE, heapsize, out errormsg)) return false;

                //Validate jmeterpath
                if (!ValidateSpecificSetting(JMETERPATH, jmeterpath, out errormsg)) return false;

                Logger.Log("Jmeter Found at: " + jmeterpath);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "GuiSettings::ValidateCurrentSettings");

                errormsg = string.Format(Properties.Resources.Error_validating_settings__Errormessage__, Environment.NewLine, ex.Message);
                return false;
            }
            return true;
        }

        private static bool ValidateBooleanSetting(string value)
        {
            value = value.Trim().ToLowerInvariant();
            // ReSharper disable StringLiteralTypo
            return value.Equals("1") || value.Equals("true") || value.Equals("0") || value.Equals("false");
        }

        /// <summary>
        /// Keys not listed in the switch pass with an empty errorMsg.
        /// </summary>
        public static bool ValidateSpecificSetting(string key, string value, out string errorMsg)
        {
            errorMsg = string.Empty;

            switch (key)
            {
                case JMETERPATH:
                    DirectoryInfo jmeterdir;
                    try
                    {
                        // DirectoryInfo throws on null, empty, too long or invalid paths.
                        // ArgumentNullException must be caught before ArgumentException because it
                        // derives from it.
                        jmeterdir = new DirectoryInfo(value);

                        if (!jmeterdir.Exists)
                        {
                            errorMsg = Properties.Resources.Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings_;
                            Logger.Log("GuiSettings::ValidateSpecificSetting: ERROR: Jmeter directory not found: " + jmeterdir.FullName);
                            return false;
                        }
                    }
                    catch (ArgumentNullException ex)
                    {
                        errorMsg = Properties.Resources.Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings_;
                        Logger.Log(ex, "GuiSettings::ValidateSpecificSetting");
                        return false;
                    }
                    catch (System.IO.PathTooLongException ex)
                    {
                        errorMsg = Properties.Resources.Invalid_Jmeter_Path__Path_is_too_long__please_move_jmeter_or_enter_a_correct_path_in_settings_;
                        Logger.Log(ex, "GuiSettings::ValidateSpecificSetting");
                        return false;
                    }
                    catch (ArgumentException ex)
                    {
                        // The message depends on the input: a blank value gets the empty-path
                        // text, anything else the invalid-characters text.
                        errorMsg = string.Format(Properties.Resources.Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings, String.IsNullOrWhiteSpace(value) ? Properties.Resources.Empty_jmeter_path : Properties.Resources.Path_contains_invalid_characters);
                        Logger.Log(ex, "GuiSettings::ValidateSpecificSetting");
                        return false;
                    }

                    //Must have the jar
                    var apacheJmeterjar = new FileInfo(jmeterdir.FullName + "\\ApacheJMeter.jar");

                    if (!apacheJmeterjar.Exists)
                    {
                        errorMsg = Properties.Resources.Invalid_Jmeter_Path__Please_enter_a_correct_path_in_settings_;
                        Logger.Log("GuiSettings::ValidateSpecificSetting: ERROR: ApacheJMeter.jar not found: " + apacheJmeterjar.FullName);
                        return false;
                    }
                    break;
                case HEAPSIZE:

                    int heapsize;
                    //Validate heapsize
                    if (!Int32.TryParse(value, out heapsize))
                    {
                        errorMsg = Properties.Resources.Invalid_heapsize__Please_enter_a_correct_heap_size_;
                        Logger.Log("GuiSettings::ValidateSpecificSetting: ERROR: Invalid heapsize.");
                        return false;
                    }

                    // In a 32-bit process a value above 1280 only logs a warning; validation still
                    // succeeds.
                    if(!Environment.Is64BitProcess && heapsize > 1280)
                        Logger.Log("WARNING: Application is in 32-bit mode and heapsize exceeds 1280.");
                    break;
                // The three flag settings share one check, true or false written as a word or as
                // 1/0.
                case ENABLELOGCOLLECTION:
                    if (!ValidateBooleanSetting(value))
                    {
                        errorMsg = $"{key} has invalid value {value}";
                        Logger.Log("GuiSettings::ValidateSpecificSetting: ERROR: " + errorMsg);
                        return false;
                    }
                    break;
                case ENABLELOGCOLLECTIONPOPUP:
                    if (!ValidateBooleanSetting(value))
                    {
                        errorMsg = $"{key} has invalid value {value}";
                        Logger.Log("GuiSettings::ValidateSpecificSetting: ERROR: " + errorMsg);
                        return false;
                    }
                    break;
                case ENABLEVERBOSIVEGENERATOR:
                    if (!ValidateBooleanSetting(value))
                    {
                        errorMsg = $"{key} has invalid value {value}";
                        Logger.Log("GuiSettings::ValidateSpecificSetting: ERROR: " + errorMsg);
                        return false;
                    }
                    break;
            }
            return true;
        }
    }
}

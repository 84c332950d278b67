/*
 * Holds a script's document URL and thread settings and converts them to and from a settings
 * element. The DocumentUrl setter percent-decodes its input and raises Changed, which
 * ScriptDocument forwards as a document change. Thread values are edited directly on Thread and
 * raise nothing here. ToXML writes a document element carrying the url, followed by the thread
 * element.
 */
using System.Text.RegularExpressions;
using System.Xml;
using velridex.Interfaces;
using velridex.VelteLin;
using System;

namespace velridex.Document {
    public class ScriptDocumentSettings : IScriptDocumentXmlSerializable {
        private string _documentUrl;

        public event OnScriptDocumentSettingsChanged Changed;


        /// <summary>
        /// Turns a match such as %20 into "&amp;#x20;" and HTML-decodes that into the matching
        /// character, here a space.
        /// </summary>
        private static string RegMatchUrlDecode(Match match) {
            return System.Net.WebUtility.HtmlDecode(string.Format("&#x{0};",match.Value.Replace("%", "")));
        }

        public string DocumentUrl {
            get { return _documentUrl; }
            set {
                try {
                    // If unescaping throws UriFormatException, only the regex decoding is kept,
                    // and if that fails too, the raw value is stored. The regex matches uppercase
                    // hex only. A null value throws ArgumentNullException out of the setter, since
                    // only UriFormatException is caught.
                    _documentUrl = Regex.Replace(value, "%[0-9A-F]{2}", RegMatchUrlDecode);
                    _documentUrl = Uri.UnescapeDataString(value);
                }
                catch (UriFormatException e) {
                    Logger.Log(e, "URL format exception, url not unescaped, trying regexp only...");
                    try {
                        _documentUrl = Regex.Replace(value, "%[0-9A-F]{2}", RegMatchUrlDecode);
                    }
                    catch (Exception e1) {
                        Logger.Log(e1, "URL format exception, regexp failed using encoded value");
                        _documentUrl = value;
                    }
                }

                OnChanged();
            }
        }
        
        /// <summary>
        /// Readonly; ScriptDocument changes it through its SetThread methods.
        /// </summary>
        public readonly ScriptDocumentThreadSettings Thread = new ScriptDocumentThreadSettings();



        private void OnChanged() {
            if (Changed != null) Changed.Invoke(this);
        }

        #region Implementation of IScriptDocumentXmlSerializable

        public XmlNode ToXML(XmlDocument xmlDoc) {
            var element = xmlDoc.CreateElement("settings");

            var document = xmlDoc.CreateElement("document");
            document.AddAttributeWithValue("url", DocumentUrl);

          

            element.AppendChild(document);
            element.AppendChild(Thread.ToXML(xmlDoc));

            return element;
        }

        /// <summary>
        /// Writes _documentUrl directly, so loading raises no Changed. A missing url attribute
        /// gives "", while a missing settings or document node leaves the old URL in place. The
        /// result is the thread loader's status.
        /// </summary>
        public bool LoadFromXML(XmlNode parent) {
            var status = false;
            try {
                XmlNode settingsRoot = parent.SelectSingleNode("settings");
                if (settingsRoot != null) {

                    XmlNode docNode = settingsRoot.SelectSingleNode("document");
                    if (docNode != null && docNode.Attributes != null) {
                        _documentUrl = (docNode.Attributes["url"] == null) ? "" : docNode.Attributes["url"].Value;
                       
                    }
                }

                
                // When there is no settings node this gets null; the thread loader's
                // SelectSingleNode then throws inside its own try, so it logs and returns false,
                // and so does this method.
                status = Thread.LoadFromXML(settingsRoot);
            }
            catch (Exception e) {
                Logger.Log(e, "");
            }
            return status;
        }

        #endregion
    }
}

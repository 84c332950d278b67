/*
 * Reads default header and basic-authentication file values from a default.xml under the
 * application startup folder. Load parses that file on first use and keeps it in _xmldoc. Both
 * getters call Load, look up a /script/variables/set entry by its name attribute, and copy out
 * attribute values. When the entry or a needed attribute is missing, they return false with empty
 * outputs.
 */
using System;
using System.Xml;
using velridex.VelteLin;

namespace velridex.Document {
    public static class DefaultDocumentValues {
        private static bool _isLoaded;
        private static XmlDocument _xmldoc;

        /// <summary>
        /// Load runs once per successful parse. On failure the error is logged and _isLoaded stays
        /// false, so the next getter call tries the file again.
        /// </summary>
        static void Load() {
            if (_isLoaded) {
                return;
            }
            _xmldoc = new XmlDocument();
            try {
                _xmldoc.Load(System.Windows.Forms.Application.StartupPath + "\\GuiGenerator\\default.xml");
                _isLoaded = true;
            }
            catch (Exception e) {
                Logger.Log(e, "DefaultValues::Load");
            }
        }

        public static bool GetHeaderDefaults(out string file, out string header) {
            var status = false;
            file = string.Empty;
            header = string.Empty;
            Load();
            var node = _xmldoc.SelectSingleNode("/script/variables/set[@name='HEADERFILE']");
            // Succeeds only when the entry has both a value and a headers attribute; one alone
            // leaves both outputs empty.
            if (node != null && (node.Attributes != null && (node.Attributes["value"] != null && node.Attributes["headers"] != null))) {
                file = node.Attributes["value"].Value;
                header = node.Attributes["headers"].Value;
                status = true;
            }

            return status;
        }
        
        public static bool GetAnonymousDefaults(out string file) {
            var status = false;
            file = string.Empty;
            Load();
            var node = _xmldoc.SelectSingleNode("/script/variables/set[@name='BASICAUTHENTICATION']");
            if (node != null && (node.Attributes != null && node.Attributes["value"] != null))
            {
                file = node.Attributes["value"].Value;
                status = true;
            }
            return status;
        }
    }
}

/*
 * Holds a script's generator variables and converts them to and from a "variables" XML element
 * made of "set" children. Each public property setter stores its value and raises Changed, while
 * LoadFromXML writes the backing fields directly so that loading stays silent. ToXML writes the
 * eight sets in a fixed order, and LoadFromXML reads them back by name. The loaded Authentication
 * is derived from the usebasicauth flag alone.
 */
using System;
using System.Xml;
using velridex.Interfaces;
using velridex.VelteLin;

namespace velridex.Document {
    /// <summary>
    /// The "variables" part of a script document: one "set" element per variable, named as the
    /// generator reads them, with flags written as TRUE/FALSE.
    /// </summary>
    public class ScriptVariables : IScriptDocumentXmlSerializable {
        public enum AuthenticationType { Header, Anonymous, Webticket, NTLM }

        /// <summary>
        /// Raised after every property assignment, including one that stores the value already
        /// held.
        /// </summary>
        public event ScriptVariablesChanged Changed;

        private bool _useSectionAccess, _useReducedDocumentList, _doSaveBinaryFiles;
        /// <summary>
        /// Empty-string defaults mean every set ToXML writes carries a value even before anything
        /// is loaded or assigned.
        /// </summary>
        private string _sectionAccessFile = "", _headerFile = "", _headers = "", _basicAuthenticationFile = "",
            _reducedDocumentListFile = "", _logFile = "", _standardRand = "", _chartRand = "";
        private AuthenticationType _authentication = AuthenticationType.Header;

        public bool UseSectionAccess { get { return _useSectionAccess; } set { Set(ref _useSectionAccess, value); } }
        public bool UseReducedDocumentList { get { return _useReducedDocumentList; } set { Set(ref _useReducedDocumentList, value); } }
        public bool DoSaveBinaryFiles { get { return _doSaveBinaryFiles; } set { Set(ref _doSaveBinaryFiles, value); } }
        public string SectionAccessFile { get { return _sectionAccessFile; } set { Set(ref _sectionAccessFile, value); } }
        public string HeaderFile { get { return _headerFile; } set { Set(ref _headerFile, value); } }
        public string Headers { get { return _headers; } set { Set(ref _headers, value); } }
        public string BasicAuthenticationFile { get { return _basicAuthenticationFile; } set { Set(ref _basicAuthenticationFile, value); } }
        public string ReducedDocumentListFile { get { return _reducedDocumentListFile; } set { Set(ref _reducedDocumentListFile, value); } }
        public string LogFile { get { return _logFile; } set { Set(ref _logFile, value); } }
        public string StandardRand { get { return _standardRand; } set { Set(ref _standardRand, value); } }
        public string ChartRand { get { return _chartRand; } set { Set(ref _chartRand, value); } }
        public AuthenticationType Authentication { get { return _authentication; } set { Set(ref _authentication, value); } }

        /// <summary>
        /// The usebasicauth flag as loaded, which the properties tab shows as the Anonymous option;
        /// the saved flag follows Authentication (basic authentication is Anonymous).
        /// </summary>
        public bool UseBasicAuthentication { get; private set; }

        /// <summary>
        /// No old-versus-new comparison happens, so each setter call notifies listeners exactly
        /// once.
        /// </summary>
        private void Set<T>(ref T field, T value) {
            field = value;
            if (Changed != null) Changed(this);
        }

        /// <summary>
        /// Writes upper-case TRUE/FALSE; IsTrue reads these back because it ignores case.
        /// </summary>
        private static string Flag(bool value) {
            return value ? "TRUE" : "FALSE";
        }

        private static bool IsTrue(XmlElement set, string attribute) {
            var value = set.GetAttribute(attribute);
            // Examples: "TRUE", "true" and "1" give true; "yes", "0" and a missing attribute
            // (GetAttribute yields "") give false.
            return value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("1");
        }

        /// <summary>
        /// Returns the new set so callers can chain the extra flag attribute onto it; a null value
        /// is written as "".
        /// </summary>
        private static XmlElement AddSet(XmlElement parent, string name, string value) {
            var set = parent.OwnerDocument.CreateElement("set");
            set.AddAttributeWithValue("name", name).AddAttributeWithValue("value", value ?? "");
            parent.AppendChild(set);
            return set;
        }

        #region Implementation of IScriptDocumentXmlSerializable

        /// <summary>
        /// Header values are written only under header authentication, so a script with basic
        /// authentication or a webticket carries no headers.
        /// </summary>
        public XmlNode ToXML(XmlDocument xmlDoc) {
            var element = xmlDoc.CreateElement("variables");
            // Only Header and NTLM carry header data; under Anonymous or Webticket the HEADERFILE
            // set is still written, with an empty value and empty headers.
            var writeHeaders = Authentication == AuthenticationType.Header || Authentication == AuthenticationType.NTLM;
            AddSet(element, "HEADERFILE", writeHeaders ? HeaderFile : "").AddAttributeWithValue("headers", writeHeaders ? Headers ?? "" : "");
            // The file path is written in every mode, but usebasicauth is TRUE only for Anonymous.
            AddSet(element, "BASICAUTHENTICATION", BasicAuthenticationFile).AddAttributeWithValue("usebasicauth", Flag(Authentication == AuthenticationType.Anonymous));
            AddSet(element, "USESECTIONACCESS", SectionAccessFile).AddAttributeWithValue("sectionaccess", Flag(UseSectionAccess));
            AddSet(element, "USEREDUCEDDOCS", ReducedDocumentListFile).AddAttributeWithValue("usereduced", Flag(UseReducedDocumentList));
            // This set has no meaningful value; only its dosavebinaries flag is read back.
            AddSet(element, "DOSAVEBINARYFILES", "").AddAttributeWithValue("dosavebinaries", Flag(DoSaveBinaryFiles));
            AddSet(element, "LOGFILE", LogFile);
            AddSet(element, "STANDARDRAND", StandardRand);
            AddSet(element, "CHARTRAND", ChartRand);
            return element;
        }

        /// <summary>
        /// Reads the fields directly, so loading raises no Changed event; unknown sets are skipped.
        /// </summary>
        public bool LoadFromXML(XmlNode parent) {
            try {
                // The path is relative to the node passed in, so that node must be the parent of
                // the "variables" element ToXML produces, not that element itself.
                var sets = parent.SelectNodes("variables/set");
                if (sets == null) return false;
                foreach (XmlElement set in sets) {
                    var value = set.GetAttribute("value");
                    // Names match case-sensitively, and a set that is absent leaves its fields at
                    // their current values.
                    switch (set.GetAttribute("name")) {
                        case "HEADERFILE":
                            _headerFile = value;
                            _headers = set.GetAttribute("headers");
                            break;
                        case "BASICAUTHENTICATION":
                            _basicAuthenticationFile = value;
                            UseBasicAuthentication = IsTrue(set, "usebasicauth");
                            // Trace: a script saved under Webticket or NTLM has usebasicauth
                            // FALSE, so it reloads as Header; one saved under Anonymous reloads as
                            // Anonymous.
                            _authentication = UseBasicAuthentication ? AuthenticationType.Anonymous : AuthenticationType.Header;
                            break;
                        case "USESECTIONACCESS":
                            _sectionAccessFile = value;
                            _useSectionAccess = IsTrue(set, "sectionaccess");
                            break;
                        case "USEREDUCEDDOCS":
                            _reducedDocumentListFile = value;
                            _useReducedDocumentList = IsTrue(set, "usereduced");
                            break;
                        case "DOSAVEBINARYFILES":
                            // The value attribute of this set is not read, matching the empty
                            // value ToXML writes.
                            _doSaveBinaryFiles = IsTrue(set, "dosavebinaries");
                            break;
                        case "LOGFILE":
                            _logFile = value;
                            break;
                        case "STANDARDRAND":
                            _standardRand = value;
                            break;
                        case "CHARTRAND":
                            _chartRand = value;
                            break;
                    }
                }
                // Also returns true when no sets were found, leaving every field as it was.
                return true;
            }
            catch (Exception e) {
                // Fields assigned before the failure keep their new values; the caller only sees
                // false.
                Logger.Log(e, "ScriptVariables::LoadFromXML");
                return false;
            }
        }

        #endregion
    }
}

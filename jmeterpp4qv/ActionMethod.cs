/*
 * Holds one scenario action's settings, nearly all as plain strings. Controller is worked out
 * again on every read from GroupType, Action and Extractor. Timer and Deviation rewrite their
 * input when set, so it does not matter in which order the properties are set.
 */
namespace jmeterpp4qv
{
    public class ActionMethod
    {
        private string _timer;
        private string _deviation;

        /// <summary>
        /// Decides the form of Controller: GenericAction gives the bare Action, and every other
        /// group type appends Extractor.
        /// </summary>
        public Program.XPathType GroupType { get; set; }

        public string Controller
        {
            get
            {
                // A generic action uses the action alone. Trim drops the trailing
                // space when Extractor is null or empty.
                if (GroupType != Program.XPathType.GenericAction)
                    return string.Format("{0} {1}", Action, Extractor).Trim();
                return Action;
            }
        }

        public string Action { get; set; }

        public string Extractor { get; set; }

        public string ObjectId { get; set; }

        public string NextObjectId { get; set; }

        public string Value { get; set; }

        public string NbrSelected { get; set; }

        public string NbrSelectedX { get; set; }

        public string NbrSelectedY { get; set; }

        public string PositionId { get; set; }

        public string SelectInSequence { get; set; }

        public string MinNbrSelections { get; set; }

        public string MaxNbrSelections { get; set; }

        public string SelectMethod { get; set; }

        public string ContainerId { get; set; }

        public string ValueById { get; set; }

        public string SearchString { get; set; }

        public string SearchFromFile { get; set; }

        public string NotesFromFile { get; set; }

        public string NoteString { get; set; }

        public string Bookmarkname { get; set; }

        public string StandardAction { get; set; }

        public string Timer
        {
            get { return _timer; }
            // Appends three zeros to the text, so "3" is stored as "3000"; the text is not parsed,
            // so "3.5" would become "3.5000". Null or empty input is stored as "", so once set,
            // the getter gives "" rather than null.
            set { _timer = !string.IsNullOrEmpty(value) ? value + "000" : ""; }
        }

        public string Deviation
        {
            get { return _deviation; }
            // Same rule as Timer: "1" is stored as "1000".
            set { _deviation = !string.IsNullOrEmpty(value) ? value + "000" : ""; }
        }

        public string Label { get; set; }

        public bool IsLoop { get; set; }
    }
}

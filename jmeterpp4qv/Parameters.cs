/*
 * Holds program-wide settings in static state: fixed group names, a JMeter template file name with
 * the version filled in on read, command-line style flags, and three comma-separated lists of
 * entry labels. Each read of a rotating list property advances that list by one entry and keeps
 * the new order, and the matching NoRotate property returns the current order without advancing
 * it.
 */
namespace jmeterpp4qv
{
    public static class Parameters
    {
        private const string ACTIONS_GROUP = "Generic actions";
        private const string EXTRACTORS_GROUP = "Generic extractors";
        private const string TARGET_GROUP = "GarvovexView";
        private static string _templateFile = "Generic-QV{VERSION}.jmx";

        static Parameters()
        {
            _randomChartNumber = "C4,C1,C2,C3,";
            _randomCNumber = "C4,C1,C2,C3,";
            _randomRNumber = "R4,R1,R2,R3,";
            Version = "10";
            Type = "LoadScript";
        }

        public static string ActionsGroup
        {
            get { return ACTIONS_GROUP; }
        }

        public static string ExtractorsGroup
        {
            get { return EXTRACTORS_GROUP; }
        }

        public static string TargetGroup
        {
            get { return TARGET_GROUP; }
        }

        public static string TemplateFile
        {
            // With the default pattern and Version "10", this yields "Generic-QV10.jmx"; a value
            // given to the setter is also substituted here on every read.
            get { return _templateFile.Replace("{VERSION}", Version); }
            set { _templateFile = value; }
        }

        public static string Version { get; set; }

        public static string Type { get; set; }

        public static string InputFile { get; set; }

        public static string OutputFile { get; set; }

        public static bool Silent { get; set; }

        public static bool Verbosive { get; set; }

        public static bool Remove { get; set; }

        public static bool Help { get; set; }

        private static string _randomChartNumber;

        public static string[] RandomChartNumber
        {
            get
            {
                // Each entry such as "C4," is three characters, so a left shift by three moves the
                // first entry to the end: "C4,C1,C2,C3," becomes "C1,C2,C3,C4,". The trailing
                // comma makes Split return a final empty element.
                _randomChartNumber = RotateString(_randomChartNumber, -3);
                return _randomChartNumber.Split(',');
            }
        }


        public static string[] RandomChartNumberNoRotate
        {
            get
            {
                // Reads the order left by the last rotating read.
                return _randomChartNumber.Split(',');
            }
        }

        private static string _randomCNumber;

        public static string[] RandomCNumber
        {
            get
            {
                _randomCNumber = RotateString(_randomCNumber, -3);
                return _randomCNumber.Split(',');
            }
        }


        public static string[] RandomCNumberNoRotate
        {
            get
            {
                return _randomCNumber.Split(',');
            }
        }

        private static string _randomRNumber;

        public static string[] RandomRNumber
        {
            get
            {
                _randomRNumber = RotateString(_randomRNumber, -3);
                return _randomRNumber.Split(',');
            }
        }

        public static string[] RandomRNumberNoRotate
        {
            get
            {
                return _randomRNumber.Split(',');
            }
        }

        /// <summary>
        /// Moves each character right by amount positions, wrapping at the end; an empty subject
        /// would divide by zero.
        /// </summary>
        static string RotateString(string subject, int amount)
        {
            char[] rotated = subject.ToCharArray();
            int length = subject.Length;
            if (amount < 0)
            {
                // Turns a left shift into the equal right shift: -3 on length 12 becomes 9.
                amount = length - -amount % length;
            }
            if (amount % length != 0)
            {
                for (int i = 0; i < length; i++)
                {
                    int target = (i + amount) % length;
                    rotated[target] = subject[i];
                }
            }

            return new string(rotated);
        }
    }
}

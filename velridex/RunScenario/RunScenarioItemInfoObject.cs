/*
 * Pairs a raw value with a composite format string, and ToString puts the value at {0}; for
 * example value 8 with "Threads: {0}" reads "Threads: 8".
 */
namespace velridex.RunScenario
{
    public class RunScenarioItemInfoObject
    {
        private readonly string _formatString;
        public object Value { get; private set; }

        public RunScenarioItemInfoObject(object value, string formatString)
        {
            _formatString = formatString;
            Value = value;
        }

        public override string ToString()
        {
            return string.Format(_formatString, Value);
        }
    }
}

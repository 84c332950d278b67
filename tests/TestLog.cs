using System.IO;
using velridex.VelteLin;

namespace tests
{
    /// <summary>
    /// Logger must be started before any code under test logs; each test class calls Start.
    /// </summary>
    internal static class TestLog
    {
        private static readonly object Gate = new object();
        private static bool _started;

        public static void Start()
        {
            lock (Gate)
            {
                if (_started) return;
                Logger.StartLog(Path.GetTempPath().TrimEnd('/', '\\'));
                _started = true;
            }
        }
    }
}

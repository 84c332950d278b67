/*
 * Appends timestamped lines to one shared FileStream, and StartLog must run before any Log call.
 * Without a file name, StartLog takes the first of the default base name, then _1 up to _14, that
 * can be opened exclusively. Each entry is written in UTF-8 as "yyyy-MM-dd HH:mm:ss;message;"
 * followed by the exception text, if any. The stream allows other readers while it is open.
 */
using System;
using System.IO;
using System.Text;

namespace velridex.VelteLin
{
    public static class Logger
    {
        private static FileStream _fs;
        private static string _directoryPath;

        private const string DEFAULT_LOG_FILE_NAME = "QVScalabilityTools";
        /// <summary>
        /// Gives candidate suffixes 0 through 14, where 0 means no suffix.
        /// </summary>
        private const int MAXLOGFILES = 15;

        public static void StartLog(string directoryPath, string filename = "")
        {
            _directoryPath = directoryPath;

            string path;

            if (string.IsNullOrEmpty(filename))
            {
                path = GetLogfilePath();
            }
            else
            {
                path = string.Format("{0}\\{1}", directoryPath, filename);

                // An explicitly named file that cannot be locked fails at once rather than falling
                // back to numbered names.
                if (!LogfileIsUnlocked(path))
                {
                    throw new FileNotFoundException("Unable to open file logfile for writing.", path);
                }
            }

            // Append creates the file if it is missing and writes at its end; FileShare.Read lets
            // other programs read the log meanwhile.
            _fs = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.Read);
        }

        public static void Log(Exception ex = null, string message = "")
        {
            var timeStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            message = string.Format("{0};{1};", timeStr, message);

            // The exception's ToString text is appended, so its type, message and stack trace go
            // on the same entry.
            if (ex != null)
                message += ex;

            var encodedText = Encoding.UTF8.GetBytes(message + Environment.NewLine);

            // Serialises writes so entries from several threads do not interleave.
            lock (_fs)
            {
                _fs.Write(encodedText, 0, encodedText.Length);
            }
        }

        public static void Log(string message)
        {
            Log(null, message);
        }

        public static void ShowTestView()
        {
        }

        private static string GetLogfilePath()
        {
            string path;
            for (int i = 0; i < MAXLOGFILES; i++)
            {
                // i = 0 gives "dir\<base>.log" and i = 1 gives "dir\<base>_1.log".
                var postFix = i == 0 ? "" : "_" + i;
                path = string.Format("{0}\\{1}{2}.log", _directoryPath, DEFAULT_LOG_FILE_NAME, postFix);

                if (LogfileIsUnlocked(path))
                {
                    return path;
                }
            }

            // When all 15 candidates are locked, the error reports the base file name.
            path = string.Format("{0}\\{1}.log", _directoryPath, DEFAULT_LOG_FILE_NAME);

            throw new FileNotFoundException("Unable to open file logfile for writing.", path);
        }

        /// <summary>
        /// A missing file counts as usable and a read-only one does not. Otherwise the file is
        /// opened exclusively as a probe, and any IO or access error means it is taken.
        /// </summary>
        private static bool LogfileIsUnlocked(string filepath)
        {
            try
            {
                if (!File.Exists(filepath))
                {
                    return true;
                }

                if ((File.GetAttributes(filepath) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                {
                    // ReSharper disable once UnusedVariable
                    using (var fs = new FileStream(filepath, FileMode.OpenOrCreate,
                        FileAccess.ReadWrite, FileShare.None))
                    {
                        fs.ReadByte();
                        return true;
                    }
                }

                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}

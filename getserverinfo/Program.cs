/*
 * Parses command-line arguments into a list of server names and an optional output path, then
 * builds a ServerInfo for each server and writes it to an XML file. Main starts the log and
 * enables console output, then calls ValidateInput, which fills the static _servers and
 * _outputFile fields through ParseServers and ParseOutput; these must be set before the per-server
 * loop runs. A failing server does not stop the loop: failures are collected and turned into an
 * exit code afterwards, and retrieval failures take precedence over XML-saving failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using velridex.DravaLix;
using velridex.VelteLin;

namespace getserverinfo
{
    internal static class Program
    {
        /// <summary>
        /// Values returned from Main as the process exit code; when both retrieval and saving fail
        /// for different servers, GetInfoError is the one reported.
        /// </summary>
        private enum ExitCode
        {
            Success = 0,
            GetInfoError = 1,
            SaveXmlError = 2,
            InvalidInput = 3
        }

        // ReSharper disable once InconsistentNaming
        private static string _applicationStartupPath;
        /// <summary>
        /// Stays null until a -i/-servers argument is parsed, which is why Main checks it
        /// separately after validation.
        /// </summary>
        private static List<string> _servers;
        /// <summary>
        /// Stays null when no -o/-output is given; Main then falls back to the relative name
        /// "ServerInfo.xml".
        /// </summary>
        private static string _outputFile;
        
        [STAThread]
        private static int Main(string[] args)
        {
            // The log goes next to the executing assembly rather than into the current working
            // directory.
            _applicationStartupPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Logger.StartLog(_applicationStartupPath, "getserverinfo.log" );
            
            // Enable console output
            MessageOutput.IsConsoleOutput = true;

            if (!ValidateInput(args))
            {
                PrintSyntax();
                return (int)ExitCode.InvalidInput;
            }

            // ValidateInput can succeed without any server switch, for example with only "-s", so
            // this catches a missing server list.
            if (_servers == null || !_servers.Any())
            {
                PrintSyntax();
                return (int)ExitCode.InvalidInput;
            }


            // Each string collects newline-separated failure messages; only whether it is
            // non-empty matters for the exit code.
            var getServerInfoErrorMsg = "";
            var saveXMLFileErrorMsg = "";

            _servers.ForEach(srv =>
            {
                if (!GetServerInfo(srv, out ServerInfo info))
                {
                    // The newline is added only when earlier text exists, so the first message has
                    // no leading break; the return skips saving for this server.
                    getServerInfoErrorMsg += $"{(string.IsNullOrWhiteSpace(getServerInfoErrorMsg) ? string.Empty : Environment.NewLine)}GetServerInfo Failed for server: {srv}";
                    return;
                }

                // The same path is passed for every server in the list.
                if (!SaveToXml(info, _outputFile ?? "ServerInfo.xml"))
                {
                    saveXMLFileErrorMsg +=  $"{(string.IsNullOrWhiteSpace(saveXMLFileErrorMsg) ? string.Empty : Environment.NewLine)}Save info to xml file failed for server: {srv}";
                }

            });

            if (!string.IsNullOrWhiteSpace(getServerInfoErrorMsg)) return (int) ExitCode.GetInfoError; 
            if (!string.IsNullOrWhiteSpace(saveXMLFileErrorMsg)) return (int)ExitCode.SaveXmlError;

            return (int) ExitCode.Success;
        }

        private static bool ValidateInput(ICollection<string> args)
        {
            // Logs the arguments joined by single spaces, e.g. ["-i", "a,b"] becomes "-i a,b".
            Logger.Log(args.Aggregate(string.Empty, (current, arg) => current + $"{(string.IsNullOrWhiteSpace(current) ? "" : " ")}{arg}"));

            if (args.Count < 1)
            {
                return false;
            }
            var silent = false;

            // Cases that take a value also advance i, so the value is consumed and not re-read as
            // a switch.
            for (var i = 0; i < args.Count; i++)
            {
                switch (args.ElementAt(i))
                {
                    case "-servers":
                    case "-i":

                        // The pre-increment moves to the value; it fails when none is left or the
                        // next token starts with "-" or "/", so "-i -o x" is rejected.
                        if (++i > args.Count - 1 || args.ElementAt(i).StartsWith("-") || args.ElementAt(i).StartsWith("/"))
                        {
                            string msg = "Invalid server argument";
                            MessageOutput.OutputMessage(msg, MessageOutput.MsgType.Error);
                            Logger.Log(msg);
                            return false;
                        }

                        // A repeated -i replaces the earlier list, because ParseServers allocates
                        // a new one.
                        if (!ParseServers(args.ElementAt(i))) return false;

                        string msgServers = "Servers: " + _servers.Aggregate(string.Empty,(current, srv) => current + (string.IsNullOrWhiteSpace(current) ? "" : " ") + srv);
                        MessageOutput.OutputMessage(msgServers, MessageOutput.MsgType.Normal);
                        Logger.Log(msgServers);

                        break;

                    case "-output":
                    case "-o":
                        if (++i > args.Count - 1 || args.ElementAt(i).StartsWith("-") || args.ElementAt(i).StartsWith("/"))
                        {
                            string msg = "Invalid output argument";
                            MessageOutput.OutputMessage(msg, MessageOutput.MsgType.Error);
                            Logger.Log(msg);
                            return false;
                        }

                        if (!ParseOutput(args.ElementAt(i))) return false;

                        string msgOutput = "Output: " + _outputFile;
                        MessageOutput.OutputMessage(msgOutput, MessageOutput.MsgType.Normal);
                        Logger.Log(msgOutput);

                        break;

                    case "-s":
                    case "-silent":
                        silent = true;
                        break;

                    // Unknown tokens only produce a message; parsing continues with the next
                    // argument.
                    default:
                        string msgIgnore = "Unkown parameter (ignored): " + args.ElementAt(i);
                        MessageOutput.OutputMessage(msgIgnore, MessageOutput.MsgType.Normal);
                        Logger.Log(msgIgnore);
                        break;
                }
            }

            // Silence takes effect only after every argument is processed, so messages printed
            // during parsing still appear.
            MessageOutput.IsSilent = silent;

            return true;
        }

        private static bool ParseOutput(string outputString)
        {
            if (string.IsNullOrWhiteSpace(outputString))
            {
                return false;
            }


            // A relative path resolves against the current directory, so "out.xml" has the current
            // directory as its parent.
            var fi = new FileInfo(outputString);
            var directory = fi.Directory;

            // The parent directory must already exist; it is not created.
            if (directory == null || !directory.Exists)
            {
                string msg = $"Output directory <{directory?.FullName}> does not exist, aborting!";
                MessageOutput.OutputMessage(msg, MessageOutput.MsgType.Error);
                Logger.Log(msg);
                return false;
            }

            if (string.IsNullOrWhiteSpace(fi.Name))
            {
                string msg = $"Output file <{fi.FullName}> illegal, aborting!";
                MessageOutput.OutputMessage(msg, MessageOutput.MsgType.Error);
                Logger.Log(msg);
                return false;
            }

            // Stores the resolved absolute path, so later use does not depend on how the argument
            // was written.
            _outputFile = fi.FullName;

            return true;
        }

        private static bool ParseServers(string serversString)
        {
            // Reset on every call so that only the latest -i list is kept.
            _servers = new List<string>();

            var servers = serversString.Split(',');
            if (servers.Length < 1)
            {
                return false;
            }

            try
            {
                foreach (var server in servers.Select(s => s.Replace("http://", "").Replace("https://", ""))
                    .Where(server => !string.IsNullOrWhiteSpace(server)))
                {
                    _servers.Add(server);
                }
            }
            catch (Exception ex)
            {
                MessageOutput.OutputMessage(ex.Message, MessageOutput.MsgType.Error);
                Logger.Log(ex, "");
                return false;
            }

            // Returns false when every entry was blank, e.g. ",,", which makes ValidateInput fail.
            return _servers.Any();
        }

        private static void PrintSyntax()
        {
            MessageOutput.OutputMessage("Invalid input", MessageOutput.MsgType.Error);

            MessageOutput.OutputMessage("Syntax: getserverinfo.exe -i server1,server2[,...,serverN] -o ServerInfo.xml [-s]" 
                                        + $"{Environment.NewLine}Example: getserverinfo.exe -i localhost -o ServerInfo.xml"
                                        + $"{Environment.NewLine}Arguments"
                                        + $"{Environment.NewLine}-i|-servers : List of servers comma separated"
                                        + $"{Environment.NewLine}-o|-output  : Outputfile (e.g. ServerInfo.xml)"
                                        + $"{Environment.NewLine}-s|-silent  : No console output"
                , MessageOutput.MsgType.Normal);
        }

        /// <summary>
        /// Only AggregateException is handled here; any other exception thrown by the ServerInfo
        /// constructor is not caught in this method.
        /// </summary>
        private static bool GetServerInfo(string server, out ServerInfo serverInfo)
        {
            try
            {
                serverInfo = new ServerInfo(server);
            }
            catch (AggregateException aggregateException)
            {
                var msg = "Error/-s gettings server info: ";
                // Appends each inner exception message on its own line after the prefix.
                msg = aggregateException.InnerExceptions.Aggregate(msg, (current, ex) => current + Environment.NewLine + ex.Message);

                MessageOutput.OutputMessage(msg, MessageOutput.MsgType.Error);

                serverInfo = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception from writing is reported and turned into false, so Main records the
        /// failure and continues with the next server.
        /// </summary>
        private static bool SaveToXml(ServerInfo serverInfo, string xmlPath)
        {
            try
            {
                serverInfo.WriteToXML(xmlPath);
            }
            catch (Exception exc)
            {
                MessageOutput.OutputMessage($"Error saving server info to {xmlPath}{Environment.NewLine}{exc.Message}" , MessageOutput.MsgType.Error);
                return false;
            }

            return true;
        }

    }
}

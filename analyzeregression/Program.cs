/*
 * Compares two regression result files named on the command line and reports how many returned
 * objects differ between them. Main installs an assembly resolver and starts logging, then calls
 * SetInputParameters, which parses switches and the two input paths into the static fields that
 * Main reads afterwards. The comparer is built from an XPath definitions file and fills a
 * collection of per-object details, whose counts are summed into totals and a diff percentage.
 * Invalid input goes through DumpHelpText or LogErrorAndExit, both of which end the process with
 * Environment.Exit, so code after SetInputParameters runs only with checked fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using velridex.VelteLin;
using RegressionScript.RegressionScript;

namespace analyzeregression
{
  internal static class Program
  {
    /// <summary>
    /// Directory of the executing assembly, used for the log file, assembly lookup and the default
    /// definitions path.
    /// </summary>
    private static string _applicationStartupPath;
    /// <summary>
    /// Holds only arguments that do not start with '-' or '/'; parsing requires exactly two
    /// existing files here.
    /// </summary>
    private static List<string> _inputFiles;
    private static string _outputFile;
    private static string _definitionsFile;

    [STAThread]
    private static void Main(string[] args)
    {
      // Registered first, so any dependency that fails normal lookup during the rest of Main is
      // searched for in the application folder.
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
      _applicationStartupPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      Logger.StartLog(_applicationStartupPath, "analyzeregression.log");
      MessageOutput.IsConsoleOutput = true;
      Logger.Log("--- Session start ---");
      if (Environment.Version.Major < 4)
      {
        MessageOutput.OutputMessage($".NET version 4 or above needed to run application. Please upgrade your .NET framework. Your version:{Environment.Version?.ToString()}", MessageOutput.MsgType.Err);
        Environment.Exit(-1);
      }

      // With no arguments the help text is printed and the process exits with code 0.
      if (args.Length<1)
        DumpHelpText();
      SetInputParameters(args);

      var comparer = new RegressionXmlComparer(string.IsNullOrWhiteSpace(_definitionsFile) ? new RegressionXpathDefinitions(_applicationStartupPath + @"RegressionXpaths.xml") : new RegressionXpathDefinitions(_definitionsFile));
      var resultList = new ObservableCollection<ReturnObjectDetails>();

      // A false result is treated as failure or cancellation and ends the process with code -1.
      var diffsFound = comparer.Compare(_inputFiles[0], _inputFiles[1], resultList, ref _outputFile);

      if (!diffsFound)
      {
        MessageOutput.OutputMessage("Regressionscript result comparision Failed or cancelled!", MessageOutput.MsgType.Warning);
        LogErrorAndExit("Regressionscript result comparision Failed or cancelled!");
      }
      int totActions = 0;
      int totDiffs = 0;
      // The lambda always returns true, so All visits every element and serves only to sum the
      // counts; returning false would stop the sum early.
      resultList.All(x =>
      {
        totActions += x.TotCount;
        totDiffs += x.TotDiffs;
        return true;
      });
      // The zero check avoids dividing by zero when nothing was returned. For example, 200 objects
      // with 5 diffs gives 0.025, which the invariant "P" format prints as "2.50 %".
      var resultString = $"Result - Total Returned objects <{totActions.ToString(CultureInfo.InvariantCulture)}> Total Diffs <{totDiffs.ToString(CultureInfo.InvariantCulture)}> %Diff <{((totActions!=0)? (((double)totDiffs)/totActions):(0.0)).ToString("P", CultureInfo.InvariantCulture)}>";
      MessageOutput.OutputMessage(resultString, MessageOutput.MsgType.Info);
      Logger.Log(resultString);
      Logger.Log("--- Session end ---");
    }

    private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      // The resolver can fire before the startup path is assigned, so it falls back to the current
      // directory.
      string folderPath = _applicationStartupPath ?? ".\\";
      var requestedAssembly = new AssemblyName(args.Name);
      var assemblyPath = Path.Combine(folderPath, requestedAssembly.Name + ".dll");
      if (!File.Exists(assemblyPath))
        return null;
      return Assembly.LoadFrom(assemblyPath);
    }

    private static void SetInputParameters(IList<string> args)
    {
      _inputFiles = new List<string>();
      int cnt = args.Count;

      for (int arg = 0; arg < cnt; arg++)
      {
        string currArg = args[arg];
        // An empty argument goes to the switch, where it is reported as unsupported with the help
        // text.
        if (currArg.Length == 0 || currArg[0].Equals('-') || currArg[0].Equals('/'))
        {
          // Lowercasing makes the switches case-insensitive; a '/' argument other than "/?" falls
          // through to the default case.
          string curr = currArg.ToLowerInvariant();
          switch (curr)
          {
            case "--output":
            case "-o":
              // ++arg moves onto the value. The value is rejected if it is missing (for example
              // "-o" as the last argument makes arg equal cnt) or looks like another switch.
              // LogErrorAndExit exits, so the assignment below runs only for a valid value.
              if (++arg > (cnt - 1) || args[arg].StartsWith("-") || args[arg].StartsWith("/"))
              {
                MessageOutput.OutputMessage("Invalid output file", MessageOutput.MsgType.Err);
                LogErrorAndExit("Invalid output file");
              }
              _outputFile = args[arg];
              break;
            case "-h":
            case "--help":
            case "-?":
            case "/?":
              DumpHelpText();
              break;
            case "--definition":
            case "-d":
              if (++arg > cnt - 1 || args[arg].StartsWith("-") || args[arg].StartsWith("/"))
              {
                MessageOutput.OutputMessage("Invalid definitions file", MessageOutput.MsgType.Err);
                LogErrorAndExit("Invalid definitions file");
              }

              _definitionsFile = args[arg];
              break;
            case "--silent":
            case "-s":
              MessageOutput.IsSilent = true;
              Logger.Log("Consoleoutput set to silent.");
              break;
            default:
              string unsupportedArgString = "Unsupported argument: " + currArg;
              MessageOutput.OutputMessage(unsupportedArgString, MessageOutput.MsgType.Warning);
              Logger.Log(unsupportedArgString);
              // Any unknown switch prints the help text and exits with code -1, so parsing never
              // continues past it.
              DumpHelpText(true, -1);
              break;
          }
        }
        else
          _inputFiles.Add(currArg);
      }

      // The order of the two paths is kept: the first becomes the first argument to Compare.
      var valid = _inputFiles.Count == 2;
      if (valid)
      {
        if (_inputFiles.Any(file => { FileInfo finfo = new FileInfo(file); return !finfo.Exists; }))
          valid = false;
      }

      if (!valid)
      {
        string argString = "Invalid input files! Arguments<" + args.Aggregate("", (current, arg) => current + arg + " ") + ">";
        Logger.Log(argString);
        MessageOutput.OutputMessage(argString, MessageOutput.MsgType.Err);
        DumpHelpText(true, -1);
      }

      // The output file is optional; when given, its directory must already exist, and the path is
      // stored as a full path.
      if (!string.IsNullOrWhiteSpace(_outputFile))
      {
        FileInfo finfo = new FileInfo(_outputFile);
        var directory = finfo.Directory;
        if (directory == null || !directory.Exists)
        {
          string outputfileString = $"Directory <{directory?.FullName ?? ""}> does not exist, aborting!";
          MessageOutput.OutputMessage(outputfileString, MessageOutput.MsgType.Err);
          LogErrorAndExit(outputfileString);
        }

        if (string.IsNullOrWhiteSpace(finfo.Name))
        {
          string outputfileString = $"Output file <{finfo.FullName}> illegal, aborting!";
          MessageOutput.OutputMessage(outputfileString, MessageOutput.MsgType.Err);
          LogErrorAndExit(outputfileString);
        }

        _outputFile = finfo.FullName;
        Logger.Log("Result file set to: " + _outputFile);
      }
      if (string.IsNullOrWhiteSpace(_definitionsFile))
      {
        // Without -d, the definitions file defaults to RegressionXpaths.xml in the application
        // directory.
        _definitionsFile = _applicationStartupPath + "\\RegressionXpaths.xml";
      }

      if (!new FileInfo(_definitionsFile).Exists)
      {
        string definitionsfileString = "Definitions file <" + _definitionsFile + "> does not exist, aborting!";
        MessageOutput.OutputMessage(definitionsfileString, MessageOutput.MsgType.Err);
        LogErrorAndExit(definitionsfileString);
      }
      Logger.Log("Definitions file set to: " + _definitionsFile);
    }

    /// <summary>
    /// By default this exits with code 0; callers pass exit true with -1 to report an error, and
    /// exit false only prints the text.
    /// </summary>
    private static void DumpHelpText(bool exit = true, int errorcode = 0)
    {
      MessageOutput.OutputMessage(string.Format("Syntax: {0} inputfile1 inputfile2 [arguments]{1}" +
      "Arguments:{1}" +
      "  -o --output : path to resultfile [..\\RegressionResults\\RGR_testid1_testid2.xml]{1}" +
      "  -d --definition : path to xpath definition xml. [.\\RegressionXpaths.xml]{1}" +
      "  -h --help : Print help text{1}" +
      "  -s --silent : No consoleoutput{1}", Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location), Environment.NewLine), MessageOutput.MsgType.Default);
      if (!exit) return;
      Logger.Log("--- Session end ---");
      Environment.Exit(errorcode);
    }

    /// <summary>
    /// Writes only to the log, so callers print the message to the console themselves before
    /// calling.
    /// </summary>
    private static void LogErrorAndExit(string msg, int errorcode = -1)
    {
      Logger.Log(msg);
      Logger.Log("--- Session end ---");
      Environment.Exit(errorcode);
    }
  }
}

/*
 * Launches the external generator that turns an XML script into a JMX test plan, which it writes
 * under the ScriptExecutor DestJMXs folder. GenerateJmx builds the process and then hands it to
 * one of two places. With no tab output it goes to a popup output window; otherwise it goes to the
 * supplied tab output together with the optional summary. Errors are reported the same way: a
 * message box when there is no tab, otherwise a line in the tab and, when a summary exists, its
 * status text.
 */
using System;
using System.Diagnostics;
using System.IO;
using velridex.Properties;
using velridex.VelteLin;
using velridex.VelteLin.Forms;
using MsgBox = System.Windows.Forms.MessageBox;
using MsgBoxButton = System.Windows.Forms.MessageBoxButtons;
using MsgBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace velridex.RunScenario
{
    public static class RunScenarioGenerateJmx
    {
        public static bool GenerateJmx(string xmlFilePath, RunScenarioScriptOutput taboutput = null, RunScenarioWPFSummary summary = null)
        {
            if (xmlFilePath == null)
            {
                MsgBox.Show(Resources.Error_opening_script_file_, Resources.Error, MsgBoxButton.OK, MsgBoxIcon.Error);
                return false;
            }

            var directoryStartupPath = new DirectoryInfo(System.Windows.Forms.Application.StartupPath);
            // The generator sits in a Generator folder beside the application executable, and the
            // path is joined by hand with a backslash separator.
            var generatorPath = directoryStartupPath.FullName + "\\Generator";

            var generateJmxProcess = new Process
            {
                StartInfo =
                {
                    WorkingDirectory = generatorPath,
                    FileName =  generatorPath + "\\jmeterpp4qv.exe"
                }
            };

            var fileInfo = new FileInfo(xmlFilePath);
            var outputFileName = Path.GetFileNameWithoutExtension(fileInfo.FullName);
            var verbosive = GuiSettings.GetSettingsValueAsBool("enableVerbosiveGenerator") ?? false;

            // Example: for input demo.xml the output is demo.jmx. The output is given as a
            // relative path, so where it lands depends on the Generator working directory set
            // above. --verbosive is added only when the setting is true, and an unset setting
            // counts as false.
            generateJmxProcess.StartInfo.Arguments = string.Format(
                "--input=\"{0}\" --output=\"..\\..\\ScriptExecutor\\DestJMXs\\{1}.jmx\" --remove {2}",
                fileInfo.FullName,
                outputFileName,
                verbosive ? "--verbosive" : "");

            // The method returns true whenever neither Start call throws; the generator's own
            // result or exit code is not checked here.
            try
            {
                if (taboutput == null)
                {
                    var popUpOutput = new OutputPopupForm(generateJmxProcess)
                    {
                        Icon = Resources.script32px
                    };
                    popUpOutput.Start(true);
                }
                else
                {
                    taboutput.Start(generateJmxProcess, summary);
                }
            }
            catch (FileNotFoundException)
            {
                // FileName already holds the full generator path.
                var message = $"{Resources.Could_not_find_file_}{generateJmxProcess.StartInfo.FileName}";
                if (taboutput == null)
                {
                    MsgBox.Show(message, Resources.Error, MsgBoxButton.OK, MsgBoxIcon.Error);
                }
                else
                {
                    taboutput.AddLine(message);
                    if (summary != null)
                    {
                        summary.summaryActionStatus.Text = "Error: " + Resources.Could_not_find_file_;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Only the message text is logged, not the full exception.
                Logger.Log(ex.Message);
                if (taboutput == null)
                {
                    MsgBox.Show($"{Resources.Unknown_Exception_}{ex.Message}");
                }
                else
                {
                    taboutput.AddLine($"{Resources.Unknown_Exception_}{ex.Message}");
                    if (summary != null)
                    {
                        summary.summaryActionStatus.Text = Resources.Unknown_Exception_;
                    }
                }
                return false;
            }

            return true;
        }
    }
}

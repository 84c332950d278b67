/*
 * Runs one scenario entry, either an XML scenario or a JMX script, through JMeter started as a
 * java child process. An XML entry is first turned into a JMX file under ScriptExecutor\DestJMXs
 * by GenerateJmxFromXML, which skips the generation step when that file is already newer, unless
 * forced. ExecuteJmxScript checks java, the heap size and the JMeter jar, then starts the process
 * into a popup form, a tab output or a hidden GUI run. Output holds the output host in use and
 * drives IsRunning, Clear and AbortAction, while _summary is a status control that can be updated
 * from any thread. When a tab is still busy, PreRunActions and ExecuteXMLScript block on an
 * AutoResetEvent, which the tab's finish events signal, before going on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using velridex.VelteLin;
using velridex.VelteLin.Forms;
using velridex.UserControls;

namespace velridex.RunScenario
{
    public class RunScenarioItem
    {
        /// <summary>
        /// Created unsignalled. tabOutput_ExecutionFinished sets it, and the wait loops in
        /// PreRunActions and ExecuteXMLScript wait on it. Because it resets automatically, each Set
        /// releases a single wait.
        /// </summary>
        private readonly AutoResetEvent _executionAutoResetEvent;
        /// <summary>
        /// Status control for this item. When it is null, UpdateSummary drops every update.
        /// CreateOrChangeSummaryEntry creates it, PreRunActions lends it from the caller and nulls
        /// it again, and Clear drops it.
        /// </summary>
        private RunScenarioWPFSummary _summary;

        /// <summary>
        /// Raised only by forwarding from a tab output's events. Handlers receive this item as
        /// sender, not the tab.
        /// </summary>
        public event EventHandler<ExecutionFinishedEventArgs> ExecutionFinishedOk;
        public event EventHandler<ExecutionFinishedEventArgs> ExecutionFinishedError;

        /// <summary>
        /// Host control whose text boxes and check boxes supply the JMeter path, the heap size and
        /// the debug and unique-log flags. They are read when a run starts.
        /// </summary>
        private RunScriptsUserControlWPF RunScriptsUserControl { get; set; }

        /// <summary>
        /// For a JMX entry this is the script itself. For an XML entry it is the generated file,
        /// resolved lazily by GenerateJmxFromXML and dropped again by Clear.
        /// </summary>
        public FileInfo JmxfileInfo { get; private set; }

        /// <summary>
        /// Source scenario of an XML entry. It is set to null for JMX entries.
        /// </summary>
        public FileInfo XmlFileInfo { get; set; }

        /// <summary>
        /// Holds an OutputPopupForm, a RunScenarioScriptOutput or null. IsRunning and AbortAction
        /// test it by type.
        /// </summary>
        public object Output { get; set; }

        /// <summary>
        /// True only when Output is a popup or tab whose process is still running. Null or any
        /// other Output gives false. Clear and a forced generation both refuse to act while this is
        /// true.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                switch (ItemType)
                {
                    case RunItemType.XmlScript:
                    case RunItemType.JmxScript:
                        RunScenarioScriptOutput scriptOutput = (Output as RunScenarioScriptOutput);

                        // A tab output that exists but has stopped returns false at once, without
                        // the popup test.
                        if (scriptOutput != null) return scriptOutput.ProcessRunning;

                        OutputPopupForm form = (Output as OutputPopupForm);

                        return form != null && form.ProcessRunning;
                }
                return false;
            }
        }


        public RunItemType ItemType { get; }

        public RunScenarioItemInfo Info { get; }


        /// <summary>
        /// Turns the path into a FileInfo, or null for a null path, and chains to the private
        /// constructor.
        /// </summary>
        public RunScenarioItem(RunItemType type, RunScriptsUserControlWPF runScriptsUserControlWpf, string scriptPath = null) : this(type, GetFileInfo(scriptPath), runScriptsUserControlWpf)
        {
        }

        /// <summary>
        /// The type and the matching file field are assigned before GetInfo runs, so Info is filled
        /// for the right kind of file. The field for the other kind starts as null.
        /// </summary>
        private RunScenarioItem(RunItemType type, FileInfo scriptFileInfo, RunScriptsUserControlWPF runScriptsUserControlWpf)
        {
            RunScriptsUserControl = runScriptsUserControlWpf;
            ItemType = type;
            Output = null;
            _summary = null;
            _executionAutoResetEvent = new AutoResetEvent(false);

            Info = new RunScenarioItemInfo(this);

            switch (type)
            {
                case RunItemType.XmlScript:
                    XmlFileInfo = scriptFileInfo;
                    JmxfileInfo = null;
                    break;
                case RunItemType.JmxScript:
                    JmxfileInfo = scriptFileInfo;
                    XmlFileInfo = null;
                    break;
            }

            GetInfo();

            ProgramManager.WarnAboutScriptFileName(scriptFileInfo.FullName);
        }

        private static FileInfo GetFileInfo(string scriptPath)
        {
            return scriptPath != null ? new FileInfo(scriptPath) : null;
        }

        /// <summary>
        /// Does nothing while a process is running. For an XML entry the generated JMX link is
        /// always dropped, so the next run resolves it again, and the XML itself is dropped only
        /// with clearScenario. A JMX entry keeps its script unless clearScenario is set.
        /// </summary>
        public void Clear(bool clearScenario = false)
        {
            if (IsRunning) return;

            Output = null;
            _summary = null;
            switch (ItemType)
            {
                case RunItemType.XmlScript:
                    JmxfileInfo = null;

                    if (clearScenario)
                    {
                        XmlFileInfo = null;
                    }
                    break;
                case RunItemType.JmxScript:
                    if (clearScenario)
                    {
                        JmxfileInfo = null;
                    }
                    XmlFileInfo = null;
                    break;
            }
        }

        /// <summary>
        /// Checks run preconditions in this order: the heap text parses as an int, the heap size in
        /// a 32-bit process, java found on PATH by "where", the 64-bit probe, and ApacheJMeter.jar
        /// under the JMeter path. A warning returns the user's Yes/No answer. An error returns
        /// false. With showErrorMessage false, every failing check returns false silently.
        /// </summary>
        private bool IsJavaAndHeapsizeOk(string strHeapsize, bool showErrorMessage = true)
        {
            int heapsize;
            if (!int.TryParse(strHeapsize, out heapsize))
            {
                // For example, "2g" fails TryParse. Answering Yes returns true immediately, so
                // java and the jar are not checked at all.
                return showErrorMessage ? MessageOutput.OutputMessage(string.Format(Properties.Resources.Invalid_heapsize_ContinueQ, strHeapsize), MessageOutput.MsgType.YesNo) : false;
            }

            // The heap text is used as megabytes (-Xmx{0}m). A value such as 2048 stops here only
            // in a 32-bit process, and a 64-bit process skips this check.
            if (!Environment.Is64BitProcess && heapsize > 1280)
            {
                return showErrorMessage ? MessageOutput.OutputMessage(Properties.Resources.Application_is_32_bit_and_heapsize_exceeds_1280_ContinueQ, MessageOutput.MsgType.YesNo) : false;
            }

            FileInfo javaPathInfo;
            try
            {
                using Process javaWhere = new Process()
                {
                    StartInfo =
                    {
                        FileName = "where",
                        Arguments = "java",
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                javaWhere.Start();
                javaWhere.WaitForExit();
                // Standard error is read only after exit. Any text on it counts as a failure, even
                // with exit code 0.
                string errors = javaWhere.StandardError.ReadToEnd();
                if (javaWhere.ExitCode != 0 || !string.IsNullOrWhiteSpace(errors))
                {
                    Logger.Log($"RunScenarioItem::IsJavaAndHeapsizeOk command <where java> failed Exitcode<{javaWhere.ExitCode}> StdErr: {errors}");
                    ShowJavaNotFoundError(showErrorMessage);
                    return false;
                }
                // Only the first line of the output is used, which is the first java found on
                // PATH.
                javaPathInfo = new FileInfo(javaWhere.StandardOutput.ReadLine());
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "RunScenarioItem::IsJavaAndHeapsizeOk");
                ShowJavaNotFoundError(showErrorMessage);
                return false;
            }

            if (!javaPathInfo.Exists)
            {
                Logger.Log("RunScenarioItem::IsJavaAndHeapsizeOk : File does not exist <" + javaPathInfo.FullName + ">");
                ShowJavaNotFoundError(showErrorMessage);
                return false;
            }

            // A non-zero exit from "java -d64 -version" matters only when the heap is above 1280.
            // In that case the user's answer is returned and the jar check is skipped. With a heap
            // of 1280 or less, the exit code is ignored.
            try
            {
                using Process java = new Process
                {
                    StartInfo =
                    {
                        FileName = "java",
                        Arguments = "-d64 -version",
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                };

                java.Start();
                java.WaitForExit();
                if (java.ExitCode != 0 && heapsize > 1280) return showErrorMessage ? MessageOutput.OutputMessage(Properties.Resources.Heapsize32BitWarning_ContinueQ, MessageOutput.MsgType.YesNo) : false;
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "RunScenarioItem::IsJavaAndHeapsizeOk");
                if (showErrorMessage) MessageOutput.OutputMessage(Properties.Resources.java_not_found_error, MessageOutput.MsgType.Error);
                return false;
            }

            // The jar path is joined with a plain backslash, so tbJmeterPath must hold the folder
            // without a trailing file name.
            FileInfo jmeterFileInfo = new FileInfo(RunScriptsUserControl.tbJmeterPath.Text + "\\ApacheJMeter.jar");
            if (jmeterFileInfo.Exists) return true;
            if (showErrorMessage) MessageOutput.OutputMessage(Properties.Resources.Error_finding_Jmeter__please_check_path, MessageOutput.MsgType.Error);
            return false;
        }

        private void ShowJavaNotFoundError(bool showErrorMessage)
        {
            if (showErrorMessage) MessageOutput.OutputMessage(Properties.Resources.java_not_found_error, MessageOutput.MsgType.Error);
        }

        #region ExecuteActions
        /// <summary>
        /// The working directory is ScriptExecutor under the parent of the application's startup
        /// folder. The mode is chosen from the arguments: no tab with openInGui gives a hidden GUI
        /// run, no tab without it gives a popup, and a tab gives a tab run.
        /// </summary>
        private void ExecuteJmxScript(RunScenarioScriptOutput tabOutput = null, bool openInGui = false)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
            if (dirInfo != null)
            {
                string scriptExecutorPath = dirInfo.FullName + "\\ScriptExecutor";
                string sJmxFilePath = JmxfileInfo.FullName;
                DateTime now = DateTime.Now;
                // This format gives twelve digits, two each for year, month, day, hour, minute and
                // second. It is passed as -JDT.
                string nowString = now.ToString("yyMMddHHmmss");
                string strHeapsize = RunScriptsUserControl.tbHeapSize.Text;
                string strJmeterPath = RunScriptsUserControl.tbJmeterPath.Text;
                bool debug = RunScriptsUserControl.cbJDebug.IsChecked.GetValueOrDefault();
                bool logunique = RunScriptsUserControl.cbJMLogUnique.IsChecked.GetValueOrDefault();

                // {0} is the heap size, used for -Xms, -Xmx and -JHS. {1} adds GC logging when
                // debug is checked. {2} is the JMeter folder for the jar and the log. {3} adds "-n
                // " (non-GUI) unless openInGui. {4} is the JMX path, {5} the timestamp and {6} the
                // ScriptExecutor folder for -Jwdir. {7} gives each log its own name when logunique
                // is set, otherwise the log is jmeter.log. For example, heap "1024" yields
                // -Xms1024m -Xmx1024m ... -JHS=1024.
                Process jmeterProcess = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = scriptExecutorPath,
                        FileName = "java.exe",
                        Arguments = string.Format(@"-XX:+HeapDumpOnOutOfMemoryError -Xms{0}m -Xmx{0}m -XX:NewSize=128m -XX:MaxNewSize=128m -XX:SurvivorRatio=8 -XX:TargetSurvivorRatio=50 -XX:MaxTenuringThreshold=2 -Dsun.rmi.dgc.client.gcInterval=600000 -Dsun.rmi.dgc.server.gcInterval=600000 -XX:PermSize=64m -XX:MaxPermSize=64m {1}-jar ""{2}\ApacheJMeter.jar"" {3}-p .\Executor\jmeter_cust.properties -t ""{4}"" -JDT={5} -JHS={0} -Jwdir=""{6}\DestJMXs"" -j ""{2}\jmeter{7}.log""", strHeapsize, debug ? "-verbose:gc -XX:+PrintGCDetails -XX:+PrintGCTimeStamps -XX:+PrintTenuringDistribution " : "", strJmeterPath, !openInGui ? "-n " : "", sJmxFilePath, nowString, scriptExecutorPath, logunique?DateTime.Now.ToString("yyyyMMddHHmmssfffzz"):"")
                    }
                };
                // Validation uses the same heap text as the command line. On failure the process
                // object is never started and Output is left as it was.
                if (!IsJavaAndHeapsizeOk(strHeapsize)) return;

                Logger.Log("javaexecutionarguments: " + jmeterProcess.StartInfo.Arguments);
                try
                {
                    // A GUI run has no output window. Its output is redirected and read away unseen,
                    // so the pipes never fill, and only a non-zero exit code is reported, through
                    // ProcOnExited. Output is not set, so IsRunning and AbortAction do not see this
                    // process.
                    if ((tabOutput == null) && openInGui)
                    {
                        jmeterProcess.StartInfo.UseShellExecute = false;
                        jmeterProcess.StartInfo.RedirectStandardOutput = true;
                        jmeterProcess.StartInfo.RedirectStandardError = true;
                        jmeterProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                        jmeterProcess.StartInfo.CreateNoWindow = true;
                        jmeterProcess.EnableRaisingEvents = true;
                        jmeterProcess.Exited += ProcOnExited;
                        jmeterProcess.Start();
                        jmeterProcess.BeginOutputReadLine();
                        jmeterProcess.BeginErrorReadLine();
                    } else
                    {
                        if (tabOutput == null)
                        {
                            OutputPopupForm popup = new OutputPopupForm(jmeterProcess) { Text = JmxfileInfo.FullName };
                            popup.Start(false);
                            Output = popup;
                        }
                        else
                        {
                            // The item's events are forwarded only if they already have
                            // subscribers at this point. Handlers that subscribe later are not
                            // reached for this run. A tab that runs again keeps one forwarder.
                            tabOutput.ExecutionFinishedOk -= ForwardExecutionFinishedOk;
                            tabOutput.ExecutionFinishedError -= ForwardExecutionFinishedError;
                            if (ExecutionFinishedOk != null) tabOutput.ExecutionFinishedOk += ForwardExecutionFinishedOk;
                            if (ExecutionFinishedError != null) tabOutput.ExecutionFinishedError += ForwardExecutionFinishedError;

                            tabOutput.Start(jmeterProcess, _summary);
                            // Output is assigned only after Start returns, so a start that throws
                            // leaves the previous Output in place.
                            Output = tabOutput;
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    // The message names the executable from the start info.
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.Could_not_find_file_ + jmeterProcess.StartInfo.FileName,
                        Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.Message);
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.Unknown_Exception_ + ex.Message);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.Error_executing_script, Properties.Resources.Error);
                Logger.Log(Properties.Resources.Error_executing_script);
            }
        }

        /// <summary>
        /// Re-raises the tab's event with this item as sender, so subscribers see the item and not
        /// the tab.
        /// </summary>
        private void ForwardExecutionFinishedOk(object sender, ExecutionFinishedEventArgs args)
        {
            ExecutionFinishedOk?.Invoke(this, args);
        }

        private void ForwardExecutionFinishedError(object sender, ExecutionFinishedEventArgs args)
        {
            ExecutionFinishedError?.Invoke(this, args);
        }

        /// <summary>
        /// Only hidden GUI runs subscribe to this handler. Being static, it touches no item state.
        /// Reading ExitCode can throw, which is logged. The handler then unsubscribes itself from
        /// the process.
        /// </summary>
        private static void ProcOnExited(object sender, EventArgs eventArgs)
        {
            Process proc = sender as Process;
            if (proc == null) return;
            try
            {
                if (proc.ExitCode != 0)
                {
                    MessageOutput.OutputMessage("Process " + proc.StartInfo.FileName + " exited with errors." + Environment.NewLine + "EXITCODE: " + proc.ExitCode, MessageOutput.MsgType.Warning);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "RunScenarioItem::ProcOnExited");
            }
            proc.Exited -= ProcOnExited;
        }

        public void OpenInGUI()
        {
            string validateerr;
            if (!GuiSettings.ValidateCurrentSettings(out validateerr))
            {
                // A blank validation message is replaced by generic invalid-settings text.
                MessageOutput.OutputMessage(string.IsNullOrWhiteSpace(validateerr) ? Properties.Resources.Invalid_settings : validateerr, MessageOutput.MsgType.Error);
                return;
            }
            switch (ItemType)
            {
                case RunItemType.XmlScript:
                    // The generation result is not checked. Execution goes on with whatever
                    // JmxfileInfo now holds.
                    GenerateJmxFromXML();
                    ExecuteJmxScript(null, true);
                    break;
                case RunItemType.JmxScript:
                    ExecuteJmxScript(null, true);
                    break;
                default:
                    Logger.Log("RunScenarioItem::OpenInGUI: Unsupported runitemtype");
                    break;
            }
        }

        /// <summary>
        /// Output is set to the tab first, so GenerateJmxFromXML passes this tab to the generator
        /// and IsRunning reflects it. With no tab, the run opens in a popup, and a generation
        /// failure is not reported here.
        /// </summary>
        private void ExecuteXMLScript(RunScenarioScriptOutput tabOutput = null)
        {
            Output = tabOutput;
            if (GenerateJmxFromXML())
            {
                if (tabOutput == null || !tabOutput.ProcessRunning)
                {
                    ExecuteJmxScript(tabOutput);
                }
                else
                {
                    // A signal left from an earlier wait, whose finish came after that loop had
                    // already seen the process stop, is dropped first.
                    _executionAutoResetEvent.Reset();
                    tabOutput.ExecutionFinishedOk += tabOutput_ExecutionFinished;
                    tabOutput.ExecutionFinishedError += tabOutput_ExecutionFinished;
                    // Each WaitOne returns after at most 60000 ms, so ProcessRunning is checked
                    // again at least once a minute. The loop ends on the signal or once the
                    // process has stopped. This blocks the calling thread.
                    while (tabOutput.ProcessRunning && !_executionAutoResetEvent.WaitOne(60000))
                    {
                    }
                    // The handlers are removed before the next run starts, so its finish does not
                    // signal the event and a later wait does not add a second handler.
                    tabOutput.ExecutionFinishedOk -= tabOutput_ExecutionFinished;
                    tabOutput.ExecutionFinishedError -= tabOutput_ExecutionFinished;

                    ExecuteJmxScript(tabOutput); //after generation xml
                }
            }
            else if(tabOutput!=null)
            {
                tabOutput.AddLine(Properties.Resources.Error_generating_Jmeter_script_);
                // When there is a tab, ExecuteAction has already created the summary; this may run
                // off the UI thread, so the update goes through the summary's dispatcher.
                UpdateSummary(Properties.Resources.Error_generating_Jmeter_script_);
            }
        }

        /// <summary>
        /// A popup is closed and a tab is told to stop. A null Output returns at once. Any other
        /// type is only logged.
        /// </summary>
        public void AbortAction()
        {
            switch (ItemType)
            {
                case RunItemType.XmlScript:
                case RunItemType.JmxScript:
                    if (Output == null) return;

                    OutputPopupForm popup = Output as OutputPopupForm;
                    if (popup != null)
                    {
                        popup.Close();
                        break;
                    }
                    RunScenarioScriptOutput scriptOutput = Output as RunScenarioScriptOutput;
                    if (scriptOutput != null)
                    {
                        scriptOutput.Stop();
                        break;
                    }
                    Logger.Log("RunScenarioItem::AbortAction: Action Output is of Unknown type - " + Output.GetType());
                    break;
            }
        }

        /// <summary>
        /// The summary is created only when none exists. CreateOrChangeSummaryEntry returns true
        /// only then, so an existing entry is not added to the stack twice. The entry is named
        /// after the file without its extension.
        /// </summary>
        public void ExecuteAction(RunScenarioScriptOutput tabOutput = null, StackPanel summaryStack = null)
        {
            switch (ItemType)
            {
                case RunItemType.XmlScript:
                    if (CreateOrChangeSummaryEntry(Properties.Resources.Initiating_script___, Path.GetFileNameWithoutExtension(XmlFileInfo.Name)) && summaryStack != null)
                        summaryStack.Children.Add(_summary);

                    ExecuteXMLScript(tabOutput);
                    break;
                case RunItemType.JmxScript:
                    if (CreateOrChangeSummaryEntry(Properties.Resources.Initiating_script___, Path.GetFileNameWithoutExtension(JmxfileInfo.Name)) && summaryStack != null)
                        summaryStack.Children.Add(_summary);

                    ExecuteJmxScript(tabOutput);
                    break;
            }
        }

        /// <summary>
        /// Only JMX entries count as advanced.
        /// </summary>
        public static bool IsRunItemTypeAdvanced(RunItemType item)
        {
            switch (item)
            {
                case RunItemType.JmxScript:
                    return true;
                default:
                    return false;
            }
        }
        #endregion

        /// <summary>
        /// Returns false when there is no XML file. A run without force passes the tab output and
        /// summary to the generator. A forced run passes neither and is refused while a process is
        /// running.
        /// </summary>
        public bool GenerateJmxFromXML(bool force = false)
        {
            bool generateJmx = true;
            if (XmlFileInfo == null) return false;

            UpdateSummary("Checking filestatus...");
            if (JmxfileInfo == null)
            {
                DirectoryInfo dirInfo = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
                if (dirInfo == null) return false;
                // For example, Login.xml maps to <parent>\ScriptExecutor\DestJMXs\Login.jmx.
                string jmxpath = string.Format("{0}\\ScriptExecutor\\DestJMXs\\{1}.jmx", dirInfo.FullName, Path.GetFileNameWithoutExtension(XmlFileInfo.Name));

                JmxfileInfo = GetFileInfo(jmxpath);
            }
            else
            {
                JmxfileInfo.Refresh();
            }
            // Both FileInfo objects are refreshed so the timestamps compared below are current.
            XmlFileInfo.Refresh();

            // The JMX must be strictly newer than the XML to skip generation. A missing JMX
            // reports a very early write time, so it always counts as older.
            if (JmxfileInfo != null && JmxfileInfo.LastWriteTimeUtc > XmlFileInfo.LastWriteTimeUtc)
                generateJmx = false;

            if (generateJmx || force)
            {
                UpdateSummary("Generating Jmeter script...");
#pragma warning disable CSE0003 // Use expression-bodied members
                if (!force)
                    return RunScenarioGenerateJmx.GenerateJmx(
                        XmlFileInfo.FullName,
                        Output as RunScenarioScriptOutput,
                        _summary);
                return !IsRunning && RunScenarioGenerateJmx.GenerateJmx(XmlFileInfo.FullName, null, null);
#pragma warning restore CSE0003 // Use expression-bodied members
            }

            // No name is passed, so this only updates an existing summary and never creates one.
            CreateOrChangeSummaryEntry("Filesstatus OK.");
            return true;
        }

        /// <summary>
        /// On the summary's own thread the text is set directly. From any other thread it is queued
        /// with BeginInvoke, so the method returns before the text changes.
        /// </summary>
        private void UpdateSummary(string output)
        {
            if (_summary == null) return;

            if (_summary.CheckAccess())
            {
                _summary.summaryActionStatus.Text = output;
            }
            else
            {
                _summary.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(delegate
                    {
                        _summary.summaryActionStatus.Text = output;
                    }));
            }
        }

        /// <summary>
        /// Creates a summary only when none exists and a name is given, and returns true only in
        /// that case. A name longer than 20 characters is shown as its first 17 plus "...", for
        /// example 25 characters become 20, with the full name as tooltip. Otherwise it updates the
        /// existing status and returns false.
        /// </summary>
        private bool CreateOrChangeSummaryEntry(string status, string name = null)
        {
            if (_summary == null && name != null)
            {
                string usedName = name.Length > 20 ? String.Format("{0}...", name.Substring(0, 17)) : name;

                _summary = new RunScenarioWPFSummary
                {
                    summaryActionLabel = {Content = usedName},
                    summaryActionStatus = {Text = status},
                    ToolTip = name
                };

                return true;
            }

            if (_summary != null)
            {
                UpdateSummary(status);
            }
            return false;
        }

        /// <summary>
        /// Borrows the caller's tab and summary for the duration of the call. For XML entries it
        /// generates the JMX and then waits until any process running in the tab finishes. JMX
        /// entries return true without further work. The result is the outcome of generation.
        /// </summary>
        public bool PreRunActions(RunScenarioScriptOutput tabOutput, RunScenarioWPFSummary summary)
        {
            if (RunScriptsUserControl.tbJmeterPath.FontStyle == FontStyles.Italic || RunScriptsUserControl.tbHeapSize.FontStyle == FontStyles.Italic)
            {
                // Font cant be italic until user actually saves them
                GuiSettings.SetSettingsValue("jmeterpath", RunScriptsUserControl.tbJmeterPath.Text, false, true);
                GuiSettings.SetSettingsValue("heapsize", RunScriptsUserControl.tbHeapSize.Text, true, true);
            }

            Output = tabOutput;
            _summary = summary;
            bool finished = true;
            switch (ItemType)
            {
                case RunItemType.XmlScript:
                    {
                        finished = GenerateJmxFromXML();

                        if (finished && tabOutput != null && tabOutput.ProcessRunning)
                        {
                            _executionAutoResetEvent.Reset();
                            tabOutput.ExecutionFinishedOk += tabOutput_ExecutionFinished;
                            tabOutput.ExecutionFinishedError += tabOutput_ExecutionFinished;
                            while (tabOutput.ProcessRunning && !_executionAutoResetEvent.WaitOne(60000))
                            {
                            }
                            tabOutput.ExecutionFinishedOk -= tabOutput_ExecutionFinished;
                            tabOutput.ExecutionFinishedError -= tabOutput_ExecutionFinished;
                        }
                        break;
                    }
            }
            // The borrowed summary is released so that a later ExecuteAction builds its own entry
            // instead of reusing the caller's. Output still refers to the tab.
            _summary = null;
            return finished;
        }

        /// <summary>
        /// Logs the exit code, and the error message when the code is non-zero, then signals the
        /// event, which releases one waiting loop.
        /// </summary>
        private void tabOutput_ExecutionFinished(object sender, ExecutionFinishedEventArgs e)
        {
            Logger.Log("Thread exited, exit code: " + e.ExitCode);

            if (e.ExitCode != 0)
                Logger.Log("Error: " + e.ErrorMsg);

            _executionAutoResetEvent.Set();
        }

        #region GetInfo
        /// <summary>
        /// Calls the Info reader that matches the item type. Any other type does nothing.
        /// </summary>
        public void GetInfo()
        {
            switch (ItemType)
            {
                case RunItemType.XmlScript:
                    Info.GetInfoFromXML();
                    break;
                case RunItemType.JmxScript:
                    Info.GetInfoFromJMX();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Each value carries a key for a localized description. IsRunItemTypeAdvanced maps only
        /// JmxScript to true.
        /// </summary>
        public enum RunItemType
        {
            [LocalizedEnumDescription("xmlscript")]
            XmlScript,
            [LocalizedEnumDescription("jmxscript")]
            JmxScript
        }
    }
}

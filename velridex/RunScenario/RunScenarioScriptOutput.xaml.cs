/*
 * Runs an external process with no window and streams its standard output and error, line by line,
 * into listBoxOutput. When a summary view is given, it also mirrors status text to that view.
 * Start configures and launches the process and hooks its exit. Output callbacks and the exit
 * callback run off the UI thread, so AddLine and SummaryOutput marshal to the dispatcher.
 * Process_Exited turns the exit code into ExecutionFinishedOk (zero) or ExecutionFinishedError
 * (anything else). Stop kills a still-running process and closes it, and the finalizer calls Stop
 * as well.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using velridex.VelteLin;
using velridex.Properties;

namespace velridex.RunScenario
{
    /// <summary>
    /// Interaction logic for RunScenarioScriptOutput.xaml
    /// </summary>
    public partial class RunScenarioScriptOutput : UserControl
    {
        /// <summary>
        /// Optional status target, where null means status text is skipped; SummaryOutput checks it
        /// before use.
        /// </summary>
        private RunScenarioWPFSummary _summary;

        private Process Proc { get; set; }
        /// <summary>
        /// Set true only after a successful start, and set false by Stop and by the exit callback,
        /// which writes it from a non-UI thread.
        /// </summary>
        public bool     ProcessRunning { get; private set; }

        /// <summary>
        /// Raised from Process_Exited on the exit callback's thread, so subscribers that touch UI
        /// must dispatch themselves.
        /// </summary>
        public event EventHandler<ExecutionFinishedEventArgs> ExecutionFinishedOk;
        public event EventHandler<ExecutionFinishedEventArgs> ExecutionFinishedError;

        public RunScenarioScriptOutput()
        {
            InitializeComponent();
            ProcessRunning = false;
        }
        
        ~RunScenarioScriptOutput()
        {
            Stop();
            Proc     = null;
            _summary = null;
        }

        /// <summary>
        /// Overwrites the caller's redirection and window settings. The Exited handler is attached
        /// and EnableRaisingEvents set before Start, so a process that exits at once is still
        /// reported.
        /// </summary>
        public void Start(Process process, RunScenarioWPFSummary summary = null)
        {
            Proc = process;
            Proc.StartInfo.UseShellExecute        = false;
            Proc.StartInfo.RedirectStandardOutput = true;
            Proc.StartInfo.RedirectStandardError  = true;
            Proc.StartInfo.WindowStyle            = ProcessWindowStyle.Hidden;
            Proc.StartInfo.CreateNoWindow         = true;
            Proc.EnableRaisingEvents              = true;
            Proc.Exited                          += Process_Exited;
            _summary                              = summary;
            if (Proc.Start())
            {
                ProcessRunning = true;
                // Redirected output and error are read asynchronously, with the handlers attached
                // first so no early line is lost; without the reads no lines are delivered and a
                // chatty process can block on a full pipe.
                Proc.OutputDataReceived += Proc_OutputDataReceived;
                // Both streams share one handler, so error lines land in the same list with no
                // marking.
                Proc.ErrorDataReceived += Proc_OutputDataReceived;
                Proc.BeginOutputReadLine();
                Proc.BeginErrorReadLine();
                if (_summary != null) SummaryOutput(velridex.Properties.Resources.Executing___);
            }
            else
            {
                // When Start returns false, ProcessRunning stays false and no reads begin.
                if (_summary != null) SummaryOutput(velridex.Properties.Resources.Execution_Failed___);
            }
        }

        private void Proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // e.Data is null when a stream closes; AddLine drops it.
            AddLine(e.Data);                
        }
        
        public void Stop()
        {
            try
            {
                // The catch covers a process object that was never started or was already closed,
                // where querying it throws InvalidOperationException.
                if (Proc != null)
                {
                    if (!Proc.HasExited)
                    {
                        SummaryOutput(velridex.Properties.Resources.Aborted___);
                        Proc.Kill();
                    }
                    Proc.Close();
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log(ex, "RunScenarioScriptOutput::Stop");
            }

            // Reset even when the catch ran.
            ProcessRunning = false;
        }

        public void AddLine(string output)
        {
            if (output == null) return;
            // On the UI thread the line is added at once; otherwise it is queued, so AddLine
            // returns before the item appears.
            if (listBoxOutput.CheckAccess())
            {
                listBoxOutput.Items.Add(output);
            }
            else
            {
                listBoxOutput.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    listBoxOutput.Items.Add(output);
                }));
            } 
        }

        private void SummaryOutput(string output)
        {
            // The local keeps the lambda's target fixed even if _summary is set to null before the
            // dispatcher runs it.
            var summary = _summary;
            if (summary == null) return;
            summary.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                summary.summaryActionStatus.Text = output;
            }));
        }

        private void Process_Exited(object sender, EventArgs args)
        {
            ProcessRunning = false;
            var proc = sender as Process;
            if (proc == null) return;
            try
            {
                // ExitCode throws InvalidOperationException if Stop already closed the process,
                // which the catch reports as aborted.
                if (proc.ExitCode == 0)
                {
                    SummaryOutput(velridex.Properties.Resources.Finished_);
                    ExecutionFinishedOk?.Invoke(this, new ExecutionFinishedEventArgs { ExitCode = 0 });
                }
                else
                {
                    // For example, exit code 3 appends "3" to the failure text.
                    SummaryOutput(velridex.Properties.Resources.Execution_failed__Error_ + proc.ExitCode);
                    ExecutionFinishedError?.Invoke(this, new ExecutionFinishedEventArgs { ErrorMsg = @"Execution finished with error", ExitCode = proc.ExitCode });
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log(ex, "RunScenarioScriptOutput::Process_Exited");
                SummaryOutput(velridex.Properties.Resources.Execution_failed__aborted_);
            }            
        }

        private void copy_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied without a selection, but e.Handled is set either way so the event
            // goes no further.
            if (listBoxOutput.SelectedItems.Count > 0)
            {
                var strings = listBoxOutput.SelectedItems.Cast<Object>();
                ClipboardMethods.CopySelectedItemstoClipBoard(strings);
            }

            e.Handled = true;
        }

        private void copyall_Click(object sender, RoutedEventArgs e)
        {
            if (listBoxOutput.Items.Count > 0)
            {
                var strings = listBoxOutput.Items.Cast<Object>();
                ClipboardMethods.CopySelectedItemstoClipBoard(strings);
            }

            e.Handled = true;
        }
    }

    public class ExecutionFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to an empty string, so success arguments carry "" rather than null.
        /// </summary>
        private string _errorMsg = @"";
        public  string ErrorMsg { get { return _errorMsg; } set { _errorMsg = value; } }
        public  int    ExitCode { get; set; }
    }
}

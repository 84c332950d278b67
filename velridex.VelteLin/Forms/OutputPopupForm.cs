using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace velridex.VelteLin.Forms
{
    /// <summary>
    /// A window that runs a process and shows what it writes. Closing the window stops a process
    /// that still runs.
    /// </summary>
    public class OutputPopupForm : Form
    {
        private readonly Process _process;
        private readonly ListBox _listBoxOutput;

        public bool ProcessRunning { get; private set; }

        public OutputPopupForm(Process process)
        {
            _process = process;
            Width = 800;
            Height = 400;
            StartPosition = FormStartPosition.CenterScreen;
            _listBoxOutput = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
            Controls.Add(_listBoxOutput);
        }

        /// <summary>
        /// Shows the window and starts the process. With waitForExit the call returns once the
        /// process has ended, else at once. A missing executable throws FileNotFoundException.
        /// </summary>
        public void Start(bool waitForExit)
        {
            _process.StartInfo.UseShellExecute = false;
            _process.StartInfo.RedirectStandardOutput = true;
            _process.StartInfo.RedirectStandardError = true;
            _process.StartInfo.CreateNoWindow = true;
            _process.EnableRaisingEvents = true;
            _process.OutputDataReceived += (sender, args) => AddLine(args.Data);
            _process.ErrorDataReceived += (sender, args) => AddLine(args.Data);
            _process.Exited += (sender, args) =>
            {
                ProcessRunning = false;
                AddLine("Process exited with code " + _process.ExitCode);
            };
            if (string.IsNullOrEmpty(Text)) Text = _process.StartInfo.FileName;

            try
            {
                ProcessRunning = _process.Start();
            }
            catch (Win32Exception ex) when (ex.NativeErrorCode == 2)
            {
                throw new FileNotFoundException(ex.Message, _process.StartInfo.FileName, ex);
            }
            Show();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

            if (!waitForExit) return;
            while (!_process.WaitForExit(50))
            {
                Application.DoEvents();
            }
            _process.WaitForExit();
            ProcessRunning = false;
            Application.DoEvents();
        }

        public void AddLine(string line)
        {
            if (line == null || IsDisposed) return;
            if (InvokeRequired)
            {
                try
                {
                    BeginInvoke(new Action(() => AddLine(line)));
                }
                catch (InvalidOperationException)
                {
                    // The window is gone; its output is no longer shown.
                }
                return;
            }
            _listBoxOutput.Items.Add(line);
            _listBoxOutput.TopIndex = _listBoxOutput.Items.Count - 1;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            try
            {
                if (ProcessRunning && !_process.HasExited) _process.Kill();
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log(ex, "OutputPopupForm::OnFormClosing");
            }
            ProcessRunning = false;
            base.OnFormClosing(e);
        }
    }
}

/*
 * Hosts a window that compares two regression XML result files and shows the counts, totals and
 * per-object details of the differences found. Compare validates both paths, then starts a
 * BackgroundWorker whose DoWork runs RegressionXmlComparer, which fills the shared details
 * collection and raises count events that are marshalled to the text boxes. When a run yields an
 * output file, that file and the two input paths are kept so the GarvovexView link can build a
 * command line from them. Controls are disabled while a compare runs and re-enabled in
 * RunWorkerCompleted, which also rebinds the grid and reports any exception thrown by the
 * comparer.
 */
using RegressionScript.RegressionScript;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;
using velridex.VelteLin;
using velridex.Properties;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace velridex.UserControls
{
    /// <summary>
    /// Interaction logic for RegressionComparePopup.xaml
    /// </summary>
    public partial class RegressionComparePopup : Window
    {
        /// <summary>
        /// Parent folder of the startup folder plus "\RegressionResults"; stays null when the
        /// startup folder has no parent, and GetFile then passes an empty initial directory.
        /// </summary>
        private string WorkingDirectory { get; set; }

        /// <summary>
        /// Filled by the comparer during a run and summed for the totals; Clear replaces it with a
        /// new empty instance before each compare.
        /// </summary>
        private ObservableCollection<ReturnObjectDetails> _returnObjectDetailsCollection;
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// These three are only set together in DoWork, when a run returns a non-empty output file,
        /// so a run without output leaves the previous result available to the link.
        /// </summary>
        private string _xmlOutputFile;
        private string _path1;
        private string _path2;
        /// <summary>
        /// Written by the checkbox handlers on the UI thread and read in DoWork to choose the XPath
        /// definitions file.
        /// </summary>
        private bool _doCompareBinaries;

        public RegressionComparePopup()
        {
            // set icon; the bitmap handle is released once the icon has copied the pixels
            IntPtr hBitmap = Properties.Resources.compareRegression32px.GetHbitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hBitmap);

            InitializeComponent();

            // With no parent folder WorkingDirectory stays null.
            var directoryInfo = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
            if (directoryInfo!=null)
                WorkingDirectory = directoryInfo.FullName + "\\RegressionResults";
            _xmlOutputFile = null;
            _path1 = null;
            _path2 = null;

            ElementHost.EnableModelessKeyboardInterop(this);

            // The same static handlers are detached in the Closed handler.
            txtCompareFile1.PreviewDragOver += CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver;
            txtCompareFile1.Drop += CommonEvents.txtCopyFirstDrop_Drop;

            txtCompareFile2.PreviewDragOver += CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver;
            txtCompareFile2.Drop += CommonEvents.txtCopyFirstDrop_Drop;

            Clear();
            // Details, the GarvovexView link and the checkbox stay disabled until a comparison
            // completes, because there is no output file to show yet.
            SetWorkInProgress();

            // SetWorkInProgress has just disabled the checkbox, so it is enabled again here to let
            // the choice be made before the first compare; an indeterminate state counts as
            // checked.
            cbDoCompareBinaries.IsEnabled = true;
            _doCompareBinaries = cbDoCompareBinaries.IsChecked ?? true;
        }

        /// <summary>
        /// Resets every count box to "0" so SubSetPercentDiffsText can parse them, and binds the
        /// grid to a fresh empty collection.
        /// </summary>
        private void Clear()
        {
            txtCompareResults.Text = "0";
            txtDiffsFound.Text = "0";
            txtTotRetObj.Text = "0";
            txtTotRetObjDiff.Text = "0";
            // Invariant "P" formatting of zero gives "0.00 %".
            txtPercentDiffs.Text = string.Format(CultureInfo.InvariantCulture, "{0:P}", 0d);
            dataGridReturnObjectDetails.ItemsSource = null;
            _returnObjectDetailsCollection = new ObservableCollection<ReturnObjectDetails>();
            dataGridReturnObjectDetails.ItemsSource = _returnObjectDetailsCollection;
        }

        private void RegressionComparePopup_Closed(object sender, System.EventArgs e)
        {
            txtCompareFile1.PreviewDragOver -= CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver;
            txtCompareFile1.Drop -= CommonEvents.txtCopyFirstDrop_Drop;

            txtCompareFile2.PreviewDragOver -= CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver;
            txtCompareFile2.Drop -= CommonEvents.txtCopyFirstDrop_Drop;
        }   
        private void btnBrowseFile1_Click(object sender, RoutedEventArgs e) {
            if (!GetFile(out var fileName)) return;

            txtCompareFile1.Text = fileName;
            txtCompareFile1.Focus();
            txtCompareFile1.CaretIndex = fileName.Length;
            txtCompareFile1.ScrollToEnd();
        }

        private void btnBrowseFile2_Click(object sender, RoutedEventArgs e)
        {
            if (!GetFile(out var fileName)) return;

            txtCompareFile2.Text = fileName;
            txtCompareFile2.Focus();
            txtCompareFile2.CaretIndex= fileName.Length;
            txtCompareFile2.ScrollToEnd();
        }

        /// <summary>
        /// Returns false and an empty name when the dialog is cancelled; only one XML file can be
        /// picked.
        /// </summary>
        private bool GetFile(out string fileName)
        {
            fileName = string.Empty;
            var dialog = new OpenFileDialog()
                         {
                             Filter = Properties.Resources.XML_files____xml____xml,
                             Multiselect = false,
                             InitialDirectory = !string.IsNullOrWhiteSpace(WorkingDirectory) ? WorkingDirectory : ""
                         };

            if (dialog.ShowDialog() != true)
                return false;

            fileName = dialog.FileName;
            return true;
        }

        /// <summary>
        /// UnsetWorkInProgress re-enables these controls but does not expand the details again.
        /// </summary>
        private void SetWorkInProgress()
        {
            expanderDetails.IsExpanded = false;
            expanderDetails.IsEnabled = false;
            linkOpenGarvovexView.IsEnabled = false;
            cbDoCompareBinaries.IsEnabled = false;
        }

        private void UnsetWorkInProgress()
        {
            expanderDetails.IsEnabled = true;
            linkOpenGarvovexView.IsEnabled = true;
            cbDoCompareBinaries.IsEnabled = true;
        }

        private void btnCompareFiles_Click(object sender, RoutedEventArgs e)
        {
            var file1 = txtCompareFile1.Text;
            var file2 = txtCompareFile2.Text;

            // The old results are cleared before validation, so an invalid path also leaves empty
            // totals.
            Clear();
            SetWorkInProgress();

            if (string.IsNullOrWhiteSpace(file1) || string.IsNullOrWhiteSpace(file2))
            {
                MessageOutput.OutputMessage("Filename is empty", MessageOutput.MsgType.Error);
                return;
            }

            var fileInfo1 = new FileInfo(file1);
            var fileInfo2 = new FileInfo(file2);

            if (!fileInfo1.Exists)
            {
                MessageOutput.OutputMessage("file: " + file1 + " does not exist", MessageOutput.MsgType.Error);
                return;
            }

            if (!fileInfo2.Exists)
            {
                MessageOutput.OutputMessage("file: " + file2 + " does not exist", MessageOutput.MsgType.Error);
                return;
            }

            var files = new[]{ file1, file2 };
            // A new worker is created for each compare; its handlers are detached again in
            // RunWorkerCompleted.
            _backgroundWorker = new BackgroundWorker
                                {
                                    WorkerReportsProgress = true,
                                    WorkerSupportsCancellation = true
                                };
            // The grid stays unbound while the comparer fills the collection and is bound again in
            // RunWorkerCompleted.
            dataGridReturnObjectDetails.ItemsSource = null;

            _backgroundWorker.DoWork += BackgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            _backgroundWorker.RunWorkerAsync(files);
        }

        /// <summary>
        /// Sets the button directly on the UI thread; from the worker thread the change is queued
        /// on the button's dispatcher instead.
        /// </summary>
        private void CompareButtonsEnabled(bool enabled)
        {
            if (btnCompareFiles.CheckAccess())
            {
                btnCompareFiles.IsEnabled = enabled;
                return;
            }

            btnCompareFiles.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                   (Action)delegate
                                                   {
                                                       btnCompareFiles.IsEnabled = enabled;
                                                   });
        }

        /// <summary>
        /// Runs on the worker thread, so every control update below goes through a dispatcher.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs args)
        {
            CompareButtonsEnabled(false);

            var files = (string[])args.Argument;

            // With binaries compared the standard XPath definitions are used; otherwise the
            // "NoMD5" variant file under GuiGenerator is loaded.
            var xmlComparer = new RegressionXmlComparer(_doCompareBinaries 
                ? new RegressionXpathDefinitions(System.Windows.Forms.Application.StartupPath + @"\GuiGenerator\RegressionXpaths.xml")
                : new RegressionXpathDefinitions(System.Windows.Forms.Application.StartupPath + @"\GuiGenerator\RegressionXpaths-NoMD5.xml"));
            xmlComparer.ChangedDiffCount += ChangedDiffCounter;
            xmlComparer.ChangedActionCount += ChangedActionCounter;

            string xmlOutputFile = null;

            // A false result shows a message box listing each entry of ErrorMsgs; the totals below
            // are still computed from whatever the collection holds.
            if (!xmlComparer.Compare(files[0], files[1], _returnObjectDetailsCollection, ref xmlOutputFile ,ProgramManager.MainDispatcher))
            {
                var msg = Properties.Resources.RegressionScriptCompare_failed_or_cancelled;
                msg += " Error(s): ";
                msg = xmlComparer.ErrorMsgs.Aggregate(msg, (current, err) => current + err.ToString(CultureInfo.InvariantCulture) + " ");
                System.Windows.Forms.MessageBox.Show(msg, Properties.Resources.Regression_Script, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            //check if xmlOutputFile is valid or modified, then store the results!
            if (!string.IsNullOrWhiteSpace(xmlOutputFile))
            {
                _xmlOutputFile = xmlOutputFile;
                _path1 = files[0];
                _path2 = files[1];
            }

            // All three calls queue work at Normal priority on the window's dispatcher, so they
            // run in this order and the percentage reads the two totals after they have been
            // written.
            SetTotRetText();
            SetTotRetDiff();
            SetPercentDiffsText();

            xmlComparer.ChangedDiffCount -= ChangedDiffCounter;
            xmlComparer.ChangedActionCount -= ChangedActionCounter;
        }

        /// <summary>
        /// Raised on the thread that started the worker, so controls are set directly here.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            dataGridReturnObjectDetails.ItemsSource = _returnObjectDetailsCollection;

            // An exception thrown by the comparer ends the work here; it is shown as a failed
            // compare.
            if (args.Error != null)
            {
                Logger.Log(args.Error, "RegressionComparePopup::BackgroundWorker_RunWorkerCompleted");
                MessageOutput.OutputMessage(Properties.Resources.RegressionScriptCompare_failed_or_cancelled + " Error(s): " + args.Error.Message, MessageOutput.MsgType.Error);
            }

            CompareButtonsEnabled(true);

            UnsetWorkInProgress();

            _backgroundWorker.DoWork -= BackgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted -= BackgroundWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Counter callbacks from the comparer; WriteToTextBox queues them at Render priority when
        /// they arrive off the UI thread.
        /// </summary>
        private void ChangedDiffCounter(int diffs)
        {
            WriteToTextBox(txtDiffsFound, diffs.ToString(CultureInfo.InvariantCulture));
        }

        private void ChangedActionCounter(int counter)
        {
            WriteToTextBox(txtCompareResults, counter.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Same pattern as the other setters: direct call on the UI thread, otherwise queued on the
        /// box's dispatcher.
        /// </summary>
        private void SetTotRetText()
        {
            if (txtTotRetObj.CheckAccess())
            {
                SubSetTotRetText();
                return;
            }

            txtTotRetObj.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) SubSetTotRetText);
        }

        private void SubSetTotRetText()
        {
            // Sums TotCount over every details row; an empty collection gives "0".
            txtTotRetObj.Text = _returnObjectDetailsCollection.Sum(returnObjectDetails => returnObjectDetails.TotCount).ToString(CultureInfo.InvariantCulture);
        }

        private void SetPercentDiffsText()
        {
            if (txtPercentDiffs.CheckAccess())
            {
                SubSetPercentDiffsText();
                return;
            }

            txtPercentDiffs.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)SubSetPercentDiffsText);
        }

        /// <summary>
        /// Derives the percentage from the text of the two total boxes rather than from the
        /// collection, which is why it must run after both totals are written.
        /// </summary>
        private void SubSetPercentDiffsText()
        {
            var parseResult = int.TryParse(txtTotRetObj.Text, out var totCount);

            if (!parseResult)
            {
                Logger.Log("RegressionComparePopup::SubSetPercentDiffsText: Error: Failed to update Total objects! (Text parse error)");
                return;
            }

            parseResult = int.TryParse(txtTotRetObjDiff.Text, out var totDiffs);

            if (!parseResult)
            {
                Logger.Log("RegressionComparePopup::SubSetPercentDiffsText: Error: Failed to update Total object diffs! (Text parse error)");
                return;
            }

            // For example 3 diffs out of 12 objects gives 0.25, shown as "25.00 %"; a total of
            // zero gives 0 rather than dividing by zero.
            var percentDiffs = totCount != 0 ? (double)totDiffs / totCount : 0;
            txtPercentDiffs.Text = percentDiffs.ToString("P", CultureInfo.InvariantCulture);
        }

        private void SetTotRetDiff()
        {
            if (txtTotRetObjDiff.CheckAccess())
            {
                SubSetTotRetDiff();
                return;
            }

            txtTotRetObjDiff.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)SubSetTotRetDiff);
        }

        private void SubSetTotRetDiff()
        {
            // Sums TotDiffs over every details row.
            txtTotRetObjDiff.Text = _returnObjectDetailsCollection.Sum(returnObjectDetails => returnObjectDetails.TotDiffs).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With append false the box text is replaced; with true the text is added to the current
        /// content.
        /// </summary>
        private void WriteToTextBox(System.Windows.Controls.TextBox tb, string text, bool append = false)
        {
            if (tb.CheckAccess())
            {
                tb.Text = (append ? tb.Text : "") + text;
                return;
            }

            tb.Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action) delegate
                                                                          {
                                                                              tb.Text = (append ? tb.Text : "") + text;
                                                                          });
        }

        /// <summary>
        /// Ignores clicks whose source is not the Hyperlink itself and logs them.
        /// </summary>
        private void linkOutputFolder_Click(object sender, RoutedEventArgs e)
        {
            if (!(e.OriginalSource is System.Windows.Documents.Hyperlink))
            {
                Logger.Log("RegressionComparePopup link linkOutputFolder clicked which was not hyperlink (" + e.OriginalSource + ")");
                return;
            }
                
            // The relative path resolves against the process's current directory, not against
            // WorkingDirectory; the folder is created if missing before Process.Start is given its
            // path.
            var path = Path.GetFullPath(@"..\RegressionResults\CompareResults");
            var directoryInfo = new DirectoryInfo(path);
            
            if (!directoryInfo.Exists)
            {
                Logger.Log("Directory: " + directoryInfo.FullName + " not existing! Creating directory.");
                directoryInfo.Create();
            }

            Process.Start(path);
        }

        /// <summary>
        /// Builds a command line from the application registered for ".qvw" and starts it on
        /// RegressionVisualizer.qvw in WorkingDirectory with the stored result file and folders as
        /// options.
        /// </summary>
        private void linkOpenGarvovexView_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_xmlOutputFile))
            {
                MessageOutput.OutputMessage("No output file", MessageOutput.MsgType.Error);
                return;
            }

            if (_path1 == null || _path2 == null)
            {
                MessageOutput.OutputMessage("Illegal result folders", MessageOutput.MsgType.Error);
                return;
            }

            // On failure the returned text is shown as the error message.
            var result = GetRegisteredApplicationClass.GetRegisteredApplication(".qvw", out var garvovexView, out var text);

            if (!result)
            {
                MessageOutput.OutputMessage(text, MessageOutput.MsgType.Error);
                return;
            }

            string command;
            // If the registered command has a "%1" placeholder the visualizer file replaces it;
            // otherwise the file is appended after a space.
            if (garvovexView.Contains("%1"))
                command = garvovexView.Replace("%1", WorkingDirectory + @"\RegressionVisualizer.qvw");
            else
                command = garvovexView + @" " + WorkingDirectory + @"\RegressionVisualizer.qvw";

            // The options carry the folders of the two compared files, not the file paths.
            var path1 = Path.GetDirectoryName(_path1);
            var path2 = Path.GetDirectoryName(_path2);

            if (path1 == null || path2 == null)
            {
                MessageOutput.OutputMessage("Illegal result folders", MessageOutput.MsgType.Error);
                return;
            }

            // Spaces are encoded as "%20" so each option value stays one space-free token on the
            // command line.
            command += " " + "/l /vvFileName=" + _xmlOutputFile.Replace(" ", "%20") +
                       " /vvPath1=" + path1.Replace(" ", "%20") +
                       " /vvPath2=" + path2.Replace(" ", "%20");

            // Splits at the first space into program and argument string, or after the closing
            // quote of a quoted program path. The options appended above guarantee a second part
            // exists.
            command = command.TrimStart();
            // For example '"X:\Tools\viewer.exe" "file"' loses its first quote and splits at the
            // next quote into the program path and ' "file" /l ...'.
            var commandItems = command.StartsWith("\"")
                ? command.Substring(1).Split(new[] { '"' }, 2)
                : command.Split(new[] { ' ' }, 2);

            // The command's program runs from WorkingDirectory with the rest of the line as its
            // arguments.
            var process = new Process
                          {
                              StartInfo = { WorkingDirectory = WorkingDirectory, FileName = commandItems[0], Arguments = commandItems[1], },
                          };

            Logger.Log("Starting qlikview: " + process.StartInfo.FileName + @" " + process.StartInfo.Arguments);

            // The program is started directly rather than through the shell, with its window
            // hidden and no console window created.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
        }

        /// <summary>
        /// The choice takes effect at the next compare; a running compare keeps the definitions it
        /// loaded.
        /// </summary>
        private void chDoCompareBinaries_Checked(object sender, RoutedEventArgs e)
        {
            _doCompareBinaries = true;
        }
        private void chDoCompareBinaries_UnChecked(object sender, RoutedEventArgs e)
        {
            _doCompareBinaries = false;
        }
    }
}

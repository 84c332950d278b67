/*
 * Shows one log file as a list row whose ellipse stroke reflects collection progress. Callers
 * drive it through SetNotStarted, SetWorking and SetFinished, which all go through SetStatus,
 * while the owner reacts through the remove and re-get callbacks given to the constructor. Each
 * status maps to one visual method that sets the stroke, the retry menu and the tooltip. Only the
 * error state shows the retry menu and a tooltip, and every other state hides or clears them
 * again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using velridex.VelteLin;
using velridex.VelteLin.Properties;

namespace velridex.DravaLix.wpf
{
    /// <summary>
    /// Interaction logic for LogGetterWPFWindowLogItem.xaml
    /// </summary>
    public partial class LogGetterWPFWindowLogItem : UserControl
    {
        private enum Status
        {
            NotStarted,
            Working,
            FinishedOk,
            FinishedError
        }
        private EventHandler _removeLogItem;
        private EventHandler _reGet;
        /// <summary>
        /// Updated at once on the calling thread, so IsWorking shows the new state even while the
        /// visual change is still queued on the dispatcher.
        /// </summary>
        private Status ItemStatus { get; set; }

        public bool IsWorking => ItemStatus == Status.Working;

        public FileInfo ConnectedFile { get; private set; }

        public LogGetter.LogFileType LogFileType { get; private set; }

        /// <summary>
        /// Both callbacks may be null, and the remove and retry clicks then do nothing.
        /// </summary>
        public LogGetterWPFWindowLogItem(FileInfo file, LogGetter.LogFileType logFileType, EventHandler removeLogEntry = null, EventHandler reget = null)
        {
            _removeLogItem = removeLogEntry;
            _reGet = reget;
            LogFileType = logFileType;
            ConnectedFile = file;
            InitializeComponent();
            txtFilePath.Text = file.FullName;
            // Runs after InitializeComponent because SetStatus touches the ellipse and the menu
            // item created there.
            SetStatus(Status.NotStarted);
        }

        ~LogGetterWPFWindowLogItem()
        {
            _removeLogItem = null;
            _reGet = null;
        }

        public void SetFinished(bool error = false, string errorMessage = "")
        {
            SetStatus(error ? Status.FinishedError : Status.FinishedOk, errorMessage);
            // Only the error outcome turns IsEnabled back on; the OK outcome leaves it as it was.
            if (ItemStatus == Status.FinishedError)
            {
                IsEnabled = true;
            }
        }

        public void SetWorking()
        {
            SetStatus(Status.Working);
        }

        public void SetNotStarted()
        {
            SetStatus(Status.NotStarted);
        }
       
        private void SetStatus(Status status, string error = "")
        {
            ItemStatus = status;
            // Status changes may come from worker threads, so the brush is applied directly only
            // on the ellipse's own dispatcher thread.
            if (ellipseIndicator.CheckAccess())
            {
                SetEllipseIndicatorBrush(status, error);
            }
            else
            {
                // Queued asynchronously, so SetStatus returns before the visuals change.
                ellipseIndicator.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { SetEllipseIndicatorBrush(status, error); }));
            }
        }

        private void NotStarted()
        {
            ellipseIndicator.StrokeThickness = 10;
            ellipseIndicator.Stroke = Brushes.Yellow;
            ShowReGetMenu(false);
            ToolTip = null;
        }

        private void Working()
        {
            // If the resource is missing or not a Brush, the stroke stays as before, but the menu
            // and tooltip are still reset.
            if (Resources["EllipseGradientBrush"] is Brush grad)
            {
                ellipseIndicator.StrokeThickness = 7;
                ellipseIndicator.Stroke = grad;
            }
            ShowReGetMenu(false);
            ToolTip = null;
        }

        private void Finished_Ok()
        {
            ellipseIndicator.StrokeThickness = 10;
            ellipseIndicator.Stroke = Brushes.Green;
            ShowReGetMenu(false);
            ToolTip = null;
        }

        private void Finished_Error(string errorMessage)
        {
            ellipseIndicator.StrokeThickness = 10;
            ellipseIndicator.Stroke = Brushes.Red;
            ShowReGetMenu(true);
            // The tooltip is the localized prefix followed by the message, which is empty when
            // SetFinished gets no message.
            ToolTip =
                $"{VelteLin.Properties.Resources.Error_while_collecting_file__}{errorMessage}";
        }

        private void ShowReGetMenu(bool show = true)
        {
            // Hidden and disabled together, so a collapsed item cannot be invoked by keyboard.
            menuItemRetryget.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            menuItemRetryget.IsEnabled = show;
        }

        private void Retryget_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            _reGet?.Invoke(this, routedEventArgs);
        }

        private void SetEllipseIndicatorBrush(Status status, string error = "")
        {
            switch (status)
            {
                case Status.NotStarted:
                    NotStarted();
                    break;
                case Status.Working:
                    Working();
                    break;
                case Status.FinishedOk:
                    Finished_Ok();
                    break;
                case Status.FinishedError:
                    Finished_Error(error);
                    break;
            }
        }

        private void btnRemoveLogFile_Click(object sender, RoutedEventArgs e)
        {
            _removeLogItem?.Invoke(this, EventArgs.Empty);
        }
    }
}

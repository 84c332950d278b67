/*
 * Collects log files for a chosen time window. Webserver names entered by the user, or by
 * AutoChain, are resolved to QVS hosts. Each QVS is initialized to find its log and perfmon
 * folders, and those folders are scanned for session, event and server logs whose last write time
 * falls between the two date pickers. Found files live in the LogGetter lists and appear as
 * LogGetterWPFWindowLogItem rows in four stack panels, one per log type, each showing a warning
 * label while it has no rows. Collecting hands the lists to LogGetter, and FetchingLogFiles keeps
 * the inputs locked until no row is still working. Because callbacks such as CollectThreadFinished
 * may arrive off the UI thread, most helpers check CheckAccess and otherwise marshal through the
 * control's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using velridex.VelteLin;
using velridex.VelteLin.WPF;

namespace velridex.DravaLix.wpf
{
  /// <summary>
  /// Interaction logic for LogGetterWPFWindow.xaml
  /// </summary>
  public partial class LogGetterWPFWindow : Window
  {
    /// <summary>
    /// Mirrors txtOutputPath.Text through txtOutputPath_TextChanged; btnFetch_Click and
    /// btnOpenOutputFolder_Click read this value, not the text box.
    /// </summary>
    private string OutputPath { get; set; }
    /// <summary>
    /// Created once in the constructor and never replaced, so the null guards in the handlers only
    /// matter during construction.
    /// </summary>
    private readonly LogGetter _logGetter;
    /// <summary>
    /// Start and end of the collection window in UTC, kept in step with the two date pickers by
    /// their ValueChanged handlers and used as inclusive bounds on file last write times.
    /// </summary>
    private DateTime _start;
    private DateTime _end;
    /// <summary>
    /// Bound to lvQvs; each entry's Id is a QVS host name, and AddQvsServer keeps Ids unique with
    /// an exact, case-sensitive comparison.
    /// </summary>
    private readonly ObservableCollection<RemoveableLvEntry> _qvsServerCollection;
    /// <summary>
    /// Bound to lvQvsLogPaths; each Id is a folder path that ScanLogPaths walks, kept unique by
    /// AddQvsLogPath.
    /// </summary>
    private readonly ObservableCollection<RemoveableLvEntry> _qvsLogPathCollection;
    /// <summary>
    /// Rebuilt from scratch on every ScanQvs call and holds only the QVS objects whose Init
    /// succeeded in that call.
    /// </summary>
    private ObservableCollection<QVS> _qvsInstances;
    private bool _fetchingLogFiles;
    /// <summary>
    /// Setting this property enables or disables every input control before it stores the flag.
    /// Collection threads finish off the UI thread, and LockControlsWhileFetching marshals each change
    /// through the dispatcher, so the property can be set from any thread.
    /// </summary>
    private bool FetchingLogFiles
    {
      get => _fetchingLogFiles;
      set
      {
        LockControlsWhileFetching(value);
        _fetchingLogFiles = value;
      }
    }

    /// <summary>
    /// Supplies the suggestion list for the output path box; TxtOutputPath_OnPopulating feeds it
    /// the current text as a pattern.
    /// </summary>
    private readonly DirectoryPathProvider _directoryPathProvider;
    
    /// <summary>
    /// Default constructor
    /// </summary>
    public LogGetterWPFWindow() : this(new Collection<string>(), new Collection<FileInfo>(), DateTime.UtcNow.AddMinutes(-240), DateTime.UtcNow.AddMinutes(45))
    {
      
    }

    /// <summary>
    /// Setting SelectedItem raises the SelectionChanged handler wired in the constructor, which
    /// copies the choice into _logGetter.QvVersion; a value outside the two listed items selects
    /// nothing.
    /// </summary>
    public void SetQvVersion(LogGetter.QvVersionEnum version)
    {
      cbQvVersion.SelectedItem = version;
    }

    /// <summary>
    /// Main constructor
    /// </summary>
    public LogGetterWPFWindow(Collection<string> servers, Collection<FileInfo> jMeterLogFiles, DateTime start, DateTime end)
    {
      // The icon must be built before InitializeComponent. The bitmap handle from GetHbitmap and
      // the resource bitmap are released once the icon has copied the pixels.
      var bitmap = Properties.Resources.collectlogs32px;
      // GetHbitmap creates a GDI bitmap that the garbage collector does not track, which is why
      // the handle is deleted by hand after the BitmapSource has been built from it.
      var hBitmap = bitmap.GetHbitmap();
      Icon = Imaging.CreateBitmapSourceFromHBitmap(
        hBitmap,
        IntPtr.Zero,
        Int32Rect.Empty,
        BitmapSizeOptions.FromEmptyOptions());
      NativeMethods.DeleteObject(hBitmap);
      bitmap.Dispose();
      
      // Named controls such as cbQvVersion and the stack panels exist only after this call, so
      // every statement below that touches them must stay after it.
      InitializeComponent();

      // The JMeter files given to the constructor seed LogGetter's list, and the loop below shows
      // a row for each of them.
      _logGetter = new LogGetter(this, jMeterLogFiles);
      // Rows stay in the working state until LogGetter finishes them; this handler unlocks the
      // inputs only once none is still working.
      _logGetter.CollectThreadFinished += LogGetterOnCollectThreadFinished;

      foreach (var jm in jMeterLogFiles)
      {
        stackPanelJMeterLogs.Children.Add(new LogGetterWPFWindowLogItem(jm, LogGetter.LogFileType.JMeterLogs, RemoveLogItem, ReGetLogFile));
      }

      // The handlers are attached before the Values are set, so the two assignments below also
      // initialize _start and _end. With the default constructor the window runs from 240 minutes
      // before now to 45 minutes after, for example 08:00 to 12:45 UTC when now is 12:00 UTC.
      dtCollectFrom.ValueChanged += DtCollectFromValueChanged;
      dtCollectTo.ValueChanged += DtCollectToValueChanged;

      // The pickers show local time; the ValueChanged handlers convert back to UTC.
      dtCollectFrom.Value = start.ToLocalTime();
      dtCollectTo.Value = end.ToLocalTime();

      cbQvVersion.ItemsSource = new[]
      {
        LogGetter.QvVersionEnum.Qv1011,
        LogGetter.QvVersionEnum.Qv12,
      };

      // The handler is attached before SelectedIndex is set, so LogGetter starts with Qv1011
      // instead of its own default.
      cbQvVersion.SelectionChanged += (sender, args) => _logGetter.QvVersion = (LogGetter.QvVersionEnum) cbQvVersion.SelectedItem;
      cbQvVersion.SelectedIndex = 0;

      // Joins the servers with ';', the separator ScanWebserver splits on. For ["web1", "web2"]
      // and an empty box the text becomes "web1", then "web1;web2".
      if (servers != null && servers.Any())
      {
        foreach (var s in servers)
        {
          txtWebserver.Text = txtWebserver.Text + (!string.IsNullOrWhiteSpace(txtWebserver.Text) ? ";" : "") + s;
        }
      }

      _qvsServerCollection = new ObservableCollection<RemoveableLvEntry>();
      lvQvs.ItemsSource = _qvsServerCollection;

      _qvsLogPathCollection = new ObservableCollection<RemoveableLvEntry>();
      lvQvsLogPaths.ItemsSource = _qvsLogPathCollection;

      // Set default UI values
      txtOutputPath.Text = CreateUniqueOutputFolderName();
      // Runs LockControlsWhileFetching(false), so every input starts enabled.
      FetchingLogFiles = false;

      // Panels that have no rows yet, which for JMeter means no files were passed in, get the
      // warning label here.
      AdjustWarningLabel(stackPanelEventLogs);
      AdjustWarningLabel(stackPanelSessionLogs);
      AdjustWarningLabel(stackPanelJMeterLogs);
      AdjustWarningLabel(stackPanelServerLogs);
      _directoryPathProvider = new DirectoryPathProvider(string.Empty);
    }

    /// <summary>
    /// Forces an automatic chain of events as they would happen if the buttons were pressed
    /// </summary>
    public void AutoChain()
    {
      // Runs the scan steps a user would click through, each one only when the previous step
      // produced entries. For example, an empty webserver box stops before any scan, and no QVS
      // found stops before scanning for log paths. The chain ends after the file lists are
      // refreshed; it does not start collecting.
      if (_logGetter == null)
      {
        return;
      }

      _logGetter.Status("AutoChain: Starting chain...", true);


      // Check required texts
      if (string.IsNullOrWhiteSpace(txtWebserver.Text))
      {
        _logGetter.Status("ERROR: AutoChain: No webserver/s entered! Aborting chain.");
        return;
      }
      ScanWebserver();

      // Checks the list view after ScanWebserver, so QVS hosts added by hand earlier also let the
      // chain continue.
      if (lvQvs.Items == null || lvQvs.Items.Count < 1)
      {
        _logGetter.Status("Warning: AutoChain: No QVS found! Aborting chain.");
        return;
      }
      ScanQvs();

      // ScanQvs returns early on the first QVS that fails to initialize, so the chain continues
      // only if some path was found before that failure or was already listed.
      if (lvQvsLogPaths.Items == null || lvQvsLogPaths.Items.Count < 1)
      {
        _logGetter.Status("Warning: AutonChain: No QVS log paths found! Aborting chain.");
        return;
      }
      ScanLogPaths();

      RefreshLogFiles();

      _logGetter.Status("AutoChain: Chain finished OK.");
    }

    /// <summary>
    /// Every input control and every log row is switched to the opposite of fetching.
    /// SetUIElementEnabled and SetStackPanelItemEnabled may queue the change on the dispatcher, so
    /// the controls can still show the old state right after this returns.
    /// </summary>
    private void LockControlsWhileFetching(bool fetching)
    {
      // Disable Collection time from box if fetching
      SetUIElementEnabled(dtCollectFrom, !fetching);

      // Disable Collection time to box if fetching
      SetUIElementEnabled(dtCollectTo, !fetching);

      // Disable Scan webserver textbox if fetching
      // Disable Scan webserver button if fetching
      SetUIElementEnabled(btnScanWebserver, !fetching);
      SetUIElementEnabled(txtWebserver, !fetching);

      // Disable QVS listview if fetching
      SetUIElementEnabled(lvQvs, !fetching);

      // Disable Scan QVS button if fetching
      SetUIElementEnabled(btnScanQvs, !fetching);

      // Disable QVS log path listview if fetching
      SetUIElementEnabled(lvQvsLogPaths, !fetching);

      // Disable Add QVS button if fetching
      SetUIElementEnabled(btnAddQvs, !fetching);

      // Disable Scan log paths button if fetching
      SetUIElementEnabled(btnScanLogPaths, !fetching);

      // Disable ADD QVS logpath button if fetching
      SetUIElementEnabled(btnAddQvsPath, !fetching);

      // Disable output folder location texbox if fetching
      // Disable Output folder location button if fetching
      SetUIElementEnabled(txtOutputPath, !fetching);
      SetUIElementEnabled(btnBrowseOutputDir, !fetching);

      // Disable Add logfile buttons if fetching
      SetUIElementEnabled(btnAddEventLog, !fetching);
      SetUIElementEnabled(btnAddSessionLog, !fetching);
      SetUIElementEnabled(btnAddJMeterLog, !fetching);
      SetUIElementEnabled(btnAddServerLog, !fetching);

      // Disable Collect Logfiles button if fetching
      SetUIElementEnabled(btnFetch, !fetching);
      // Disable Remove Logfile button if fetching
      // Disable Re-get logfile button if fetching
      SetStackPanelItemEnabled(stackPanelEventLogs, !fetching);
      SetStackPanelItemEnabled(stackPanelSessionLogs, !fetching);
      SetStackPanelItemEnabled(stackPanelJMeterLogs, !fetching);
      SetStackPanelItemEnabled(stackPanelServerLogs, !fetching);

      // Disable new output folder button if fetching
      SetUIElementEnabled(btnNewOutputFolder, !fetching);

      // Disable scan folder for jmeter logs button
      SetUIElementEnabled(btnScanJMeterFiles, !fetching);
    }

    /// <summary>
    /// Enables or disables only the LogGetterWPFWindowLogItem rows in the panel, leaving warning
    /// labels as they are; when called off the UI thread the change is queued rather than awaited.
    /// </summary>
    private static void SetStackPanelItemEnabled(Panel panel, bool enable)
    {
      if (panel == null)
      {
        return;
      }

      if (panel.CheckAccess())
      {
        SubSetStackPanelItemEnabled(panel, enable);
      }
      else
      {
        panel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          SubSetStackPanelItemEnabled(panel, enable);
        }));
      }
    }

    private static void SubSetStackPanelItemEnabled(Panel panel, bool enable)
    {
      if (panel.Children == null)
      {
        return;
      }

      foreach (var logitem in panel.Children.OfType<LogGetterWPFWindowLogItem>())
      {
        SetUIElementEnabled(logitem, enable);
      }
    }

    /// <summary>
    /// On the UI thread the flag is applied at once. Otherwise BeginInvoke queues it without
    /// blocking the caller, so the caller can keep working while the change is pending.
    /// </summary>
    private static void SetUIElementEnabled(UIElement ue, bool enable)
    {
      if (ue.CheckAccess())
      {
        ue.IsEnabled = enable;
      }
      else
      {
        ue.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          ue.IsEnabled = enable;
        }));
      }
    }

    private static string CreateUniqueOutputFolderName()
    {
      // Output folders are placed under Analyzer in the parent of the startup folder; without a
      // parent the box starts empty and btnFetch_Click passes an empty path to CreatePaths.
      var startupParent = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
      if (startupParent == null) return "";
      // The name is LogFileFolderStructure's unique folder name (user name and local time to the
      // second, e.g. "bob-2024-02-03_090507") under Analyzer in the startup folder's parent.
      return startupParent.FullName + @"\Analyzer\" + LogFileFolderStructure.CreateUniqueFolderName();
    }

    /// <summary>
    /// May be raised on a collection thread. A thread finishing while rows in any panel still show
    /// working leaves the inputs locked, and only the finish that leaves no working row unlocks
    /// them.
    /// </summary>
    private void LogGetterOnCollectThreadFinished(object sender, EventArgs eventArgs)
    {
      if (!IsAnyItemWorking())
      {
        FetchingLogFiles = false;
      }
    }

    /// <summary>
    /// Checks the panels in a fixed order and stops at the first one with a working row; panels
    /// that are null are skipped.
    /// </summary>
    private bool IsAnyItemWorking()
    {
      var result = false;
      if (stackPanelEventLogs != null)
      {
        result = IsAnyItemWorkingInStackPanel(stackPanelEventLogs);
      }

      if (!result && stackPanelSessionLogs != null)
      {
        result = IsAnyItemWorkingInStackPanel(stackPanelSessionLogs);
      }

      if (!result && stackPanelJMeterLogs != null)
      {
        result = IsAnyItemWorkingInStackPanel(stackPanelJMeterLogs);
      }

      if (!result && stackPanelServerLogs != null)
      {
        result = IsAnyItemWorkingInStackPanel(stackPanelServerLogs);
      }

      return result;
    }

    private bool IsAnyItemWorkingInStackPanel(StackPanel stackPanel)
    {
      var retVal = false;
      // Unlike the setters, this uses the blocking Dispatcher.Invoke, because the answer has to be
      // back before the method returns; calling it from a thread that the UI thread is itself
      // waiting on would deadlock.
      if (stackPanel.CheckAccess())
      {
        retVal = stackPanel.Children != null && stackPanel.Children.OfType<LogGetterWPFWindowLogItem>().Any(item => item.IsWorking);
      }
      else
      {
        stackPanel.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
        {
          retVal = stackPanel.Children != null && stackPanel.Children.OfType<LogGetterWPFWindowLogItem>().Any(item => item.IsWorking);
        }));
      }

      return retVal;
    }

    /// <summary>
    /// The sender must be the list entry being removed; any other sender is ignored.
    /// </summary>
    private void RemoveQvs(object sender, EventArgs e)
    {
      var qvsToRemove = sender as RemoveableLvEntry;
      if (qvsToRemove == null)
      {
        return;
      }
      Status("Removing QVS: " + qvsToRemove.Id);
      if (lvQvs.CheckAccess())
      {
        _qvsServerCollection.Remove(qvsToRemove);
      }
      else
      {
        lvQvs.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          _qvsServerCollection.Remove(qvsToRemove);
        }));
      }
    }

    /// <summary>
    /// Removes a row only when its panel name matches a log type and that type's LogGetter list
    /// holds a file with the same FullName. Otherwise the row stays and nothing is logged. The row
    /// and the list entry are removed together, either now or in one queued call.
    /// </summary>
    private void RemoveLogItem(object sender, EventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }
      var item = sender as LogGetterWPFWindowLogItem;
      if (item == null)
      {
        return;
      }

      Collection<FileInfo> fileList = null;

      var stackPanel = item.Parent as StackPanel;
      if (stackPanel == null)
      {
        return;
      }

      // Panels are told apart by their XAML Name, so renaming a panel in the markup turns its
      // removals into no-ops.
      if (_logGetter.EventLogFiles != null && stackPanel.Name.Equals("stackPanelEventLogs") &&
          _logGetter.EventLogFiles.Any(file => file.FullName.Equals(item.ConnectedFile.FullName)))
      {
        stackPanel = stackPanelEventLogs;
        fileList = _logGetter.EventLogFiles;
      }
      else if (_logGetter.SessionLogFiles != null && stackPanel.Name.Equals("stackPanelSessionLogs") &&
               _logGetter.SessionLogFiles.Any(file => file.FullName.Equals(item.ConnectedFile.FullName)))
      {
        stackPanel = stackPanelSessionLogs;
        fileList = _logGetter.SessionLogFiles;
      }
      else if (_logGetter.JMeterLogFiles != null && stackPanel.Name.Equals("stackPanelJMeterLogs") &&
               _logGetter.JMeterLogFiles.Any(file => file.FullName.Equals(item.ConnectedFile.FullName)))
      {
        stackPanel = stackPanelJMeterLogs;
        fileList = _logGetter.JMeterLogFiles;
      }
      else if (_logGetter.ServerLogFiles != null && stackPanel.Name.Equals("stackPanelServerLogs") &&
               _logGetter.ServerLogFiles.Any(file => file.FullName.Equals(item.ConnectedFile.FullName)))
      {
        stackPanel = stackPanelServerLogs;
        fileList = _logGetter.ServerLogFiles;
      }

      if (fileList == null)
      {
        return;
      }
      _logGetter.Status("Removing logfile from download list: " + item.ConnectedFile.FullName);
      if (stackPanel.CheckAccess())
      {
        stackPanel.Children.Remove(item);
        // List<T>.Remove-style removal deletes the exact ConnectedFile object, while the match
        // above used FullName; a different FileInfo with the same path would be found above but
        // not removed here.
        fileList.Remove(item.ConnectedFile);
      }
      else
      {
        stackPanel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          stackPanel.Children.Remove(item);
          fileList.Remove(item.ConnectedFile);
        }));
      }
      // If the removal above was queued, this adjustment is queued after it at the same priority
      // and runs later, so it sees the row already gone; removing the last row brings the warning
      // label back.
      AdjustWarningLabel(stackPanel);
    }

    /// <summary>
    /// Re-collects a single row: the inputs are locked, the row is marked working, and LogGetter is
    /// given that row instead of the null that btnFetch_Click passes for a full collection.
    /// </summary>
    private void ReGetLogFile(object sender, EventArgs eventArgs)
    {
      if (_logGetter == null)
      {
        return;
      }

      var item = sender as LogGetterWPFWindowLogItem;
      if (item == null)
      {
        return;
      }
      FetchingLogFiles = true;
      item.SetWorking();
      // An unchecked or indeterminate move-JMeter box counts as false.
      _logGetter.CollectLogFiles(item, cbMoveJmFiles.IsChecked.GetValueOrDefault());
    }

    private void RemoveQvsLogPath(object sender, EventArgs e)
    {
      var qvsLogPath = sender as RemoveableLvEntry;
      if (qvsLogPath == null)
      {
        return;
      }

      Status("Removing QVS log path: " + qvsLogPath.Id);
      if (lvQvsLogPaths.CheckAccess())
      {
        _qvsLogPathCollection.Remove(qvsLogPath);
      }
      else
      {
        lvQvsLogPaths.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          _qvsLogPathCollection.Remove(qvsLogPath);
        }));
      }
    }

    /// <summary>
    /// A cleared picker leaves _end unchanged, so the window keeps its last valid bound; marking
    /// the event handled stops it from bubbling further.
    /// </summary>
    private void DtCollectToValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      if (dtCollectTo == null)
      {
        return;
      }
      _end = dtCollectTo.Value?.ToUniversalTime() ?? _end;
      e.Handled = true;
    }

    /// <summary>
    /// Same rule as DtCollectToValueChanged, for the start bound.
    /// </summary>
    private void DtCollectFromValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      if (dtCollectFrom == null)
      {
        return;
      }
      _start = dtCollectFrom.Value?.ToUniversalTime() ?? _start;
      e.Handled = true;
    }

    /// <summary>
    /// Outputs text to the gui console output textbox
    /// </summary>
    public void WriteOutput(string output)
    {
      // Public so that output can be appended from any thread; off the UI thread the text is
      // queued, so messages from one thread keep their order.
      if (txtOutput.CheckAccess())
      {
        txtOutput.AppendText(output);
      }
      else
      {
        txtOutput.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          txtOutput.AppendText(output);
        }));
      }
    }

    private void AddQvsServer(string server)
    {
      // The duplicate check runs on the calling thread, even when the add itself is queued below.
      if (_qvsServerCollection.Any(qvs => qvs.Id.Equals(server)))
      {
        return;
      }

      if (lvQvs.CheckAccess())
      {
        _qvsServerCollection.Add(new RemoveableLvEntry(server, RemoveQvs));
      }
      else
      {
        lvQvs.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          _qvsServerCollection.Add(new RemoveableLvEntry(server, RemoveQvs));
        }));
      }
    }

    /// <summary>
    /// Sets incator to finished state
    /// </summary>
    public void SetIndicatorFinished(FileInfo file, bool error = false, string errorMessage = "")
    {
      // Public entry for marking a row done from any thread. When no panel has a row for the file,
      // only a warning is logged.
      var logItem = GetLogItemForFile(file);
      if (logItem == null)
      {
        Logger.Log($"WARNING: Progress indicator for file {file} not found");
        return;
      }
      if (logItem.CheckAccess())
      {
        logItem.SetFinished(error, errorMessage);
      }
      else
      {
        logItem.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          logItem.SetFinished(error, errorMessage);
        }));
      }
    }

    /// <summary>
    /// Panels are searched in the order event, session, JMeter, server, and the first panel with a
    /// match wins.
    /// </summary>
    private LogGetterWPFWindowLogItem GetLogItemForFile(FileInfo file)
    {
      var logItem = GetLogItemForFileInStackPanel(file, stackPanelEventLogs);
      if (logItem != null)
      {
        return logItem;
      }

      logItem = GetLogItemForFileInStackPanel(file, stackPanelSessionLogs);
      if (logItem != null)
      {
        return logItem;  
      }

      logItem = GetLogItemForFileInStackPanel(file, stackPanelJMeterLogs);
      if (logItem != null)
      {
        return logItem;  
      }

      logItem = GetLogItemForFileInStackPanel(file, stackPanelServerLogs);
      return logItem;
    }

    private static LogGetterWPFWindowLogItem GetLogItemForFileInStackPanel(FileInfo file, StackPanel stackpanel)
    {
      LogGetterWPFWindowLogItem logItem = null;
      if (stackpanel.CheckAccess())
      {
        logItem = SubGetLogItemForFileInStackPanel(file, stackpanel);
      }
      else
      {
        // Blocking Invoke, for the same reason as in IsAnyItemWorkingInStackPanel: the found row
        // must be returned.
        stackpanel.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
        {
          logItem = SubGetLogItemForFileInStackPanel(file, stackpanel);
        }));
      }
      return logItem;
    }

    private static LogGetterWPFWindowLogItem SubGetLogItemForFileInStackPanel(FileInfo file, StackPanel stackpanel)
    {
      try
      {
        // Matches with FileInfo.Equals, not FullName as the rest of the window does, and takes the
        // last matching row; Last with a predicate throws InvalidOperationException when nothing
        // matches, which becomes null.
        return stackpanel.Children.OfType<LogGetterWPFWindowLogItem>().Last(item => item.ConnectedFile.Equals(file));
      }
      catch (InvalidOperationException)
      {
        return null;
      }
    }

    /// <summary>
    /// Makes each row's indicator ellipse visible; btnFetch_Click calls it before
    /// SetIndicatorsWorking so the working state can be seen.
    /// </summary>
    private void ShowIndicators()
    {
      ShowAllIndicatorInStackPanel(stackPanelEventLogs);
      ShowAllIndicatorInStackPanel(stackPanelSessionLogs);
      ShowAllIndicatorInStackPanel(stackPanelServerLogs);
      ShowAllIndicatorInStackPanel(stackPanelJMeterLogs);
    }

    /// <summary>
    /// Unlike the other panel helpers, this takes no null panel, because Children is read directly.
    /// </summary>
    private static void ShowAllIndicatorInStackPanel(Panel panel)
    {
      if (panel.CheckAccess())
      {
        foreach (var item in panel.Children.OfType<LogGetterWPFWindowLogItem>())
        {
          item.ellipseIndicator.Visibility = Visibility.Visible;
        }
      }
      else
      {
        panel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
        {
          foreach (var item in panel.Children.OfType<LogGetterWPFWindowLogItem>())
          {
            item.ellipseIndicator.Visibility = Visibility.Visible;
          }
        }));
      }
    }

    /// <summary>
    /// Puts every row in every panel into the working state, which is what IsAnyItemWorking later
    /// waits to clear.
    /// </summary>
    private void SetIndicatorsWorking()
    {
      SubSetIndicatorsWorking(stackPanelEventLogs);
      SubSetIndicatorsWorking(stackPanelSessionLogs);
      SubSetIndicatorsWorking(stackPanelJMeterLogs);
      SubSetIndicatorsWorking(stackPanelServerLogs);
    }

    private static void SubSetIndicatorsWorking(Panel panel)
    {
      if (panel == null)
      {
        return;
      }

      if (panel.CheckAccess())
      {
      
        if (panel.Children == null)
        {
          return;
        }

        foreach (var item in panel.Children.OfType<LogGetterWPFWindowLogItem>())
        {
          item.SetWorking();
        }
      }
      else
      {
        panel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          if (panel.Children == null)
          {
            return;
          }

          foreach (var item in panel.Children.OfType<LogGetterWPFWindowLogItem>())
          {
            item.SetWorking();
          }
        }));
      }
    }

    /// <summary>
    /// Does nothing if the text holds '/' or '\'; only plain host names are accepted.
    /// </summary>
    private void ScanWebserver()
    {
      if (_logGetter == null)
      {
        return;
      }

      if (txtWebserver.Text.Contains("/") || txtWebserver.Text.Contains(@"\"))
      {
        MessageOutput.OutputMessage("Please write hostname only (not entire URL) in webserver box.");
        return;
      }

      // Blank pieces are skipped. For example, "web1;;web2" queries web1 and web2, and each QVS
      // host they report is added once.
      foreach (var server in txtWebserver.Text.Split(';'))
      {
        if (string.IsNullOrWhiteSpace(server))
        {
          continue;
        }
        List<string> qvsServers;
        _logGetter.GetQvsServers(server, out qvsServers);
        foreach (var qvsServer in qvsServers)
        {
          AddQvsServer(qvsServer);
        }
      }
    }

    /// <summary>
    /// Steps run in this order: lock the inputs and mark every row working, create the output
    /// paths, optionally write server info, then start collection. A failed server query is
    /// reported only after collection has been started.
    /// </summary>
    private void btnFetch_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      _logGetter.Status("Fetching log files...");
      FetchingLogFiles = true;
      ShowIndicators();
      SetIndicatorsWorking();

      // Create Output folder structure
      if (string.IsNullOrWhiteSpace(OutputPath))
      {
        // A blank or unset output path goes to CreatePaths as an empty string rather than null.
        _logGetter.CreatePaths("");
      }
      else
      {
        _logGetter.CreatePaths(OutputPath);
      }

      // Create ServerInfo file (if required)
      var notWritten = new List<string>();
      // An indeterminate check box is treated like unchecked, and server info is skipped.
      if (cbGetServerInfo.IsChecked != null)
      {
        if (cbGetServerInfo.IsChecked.Value)
        {
          _logGetter.Status("Creating output folder if not existing...");
          Directory.CreateDirectory(_logGetter.OutputFolder);

          _logGetter.Status("Getting Server info...");
          foreach (var qvs in _qvsServerCollection)
          {
            _logGetter.Status("ServerInfo: Querying " + qvs.Id + "...");
            try
            {
              var si = new ServerInfo(qvs.Id);
              _logGetter.Status("Saving " + qvs.Id + " server info to ServerInfo.xml...");
              // Every QVS, and then localhost, writes to the same ServerInfo.xml path in the
              // output folder.
              si.WriteToXML(_logGetter.OutputFolder + @"\ServerInfo.xml");
            }
            catch (AggregateException ex)
            {
              _logGetter.Status(ex.InnerExceptions.Aggregate("Failed to get server info for QVS " + qvs.Id + Environment.NewLine, (current, e1) => current + e1.Message));
              notWritten.Add(qvs.Id);
            }
          }

          _logGetter.Status("ServerInfo: Querying localhost...");
          try
          {
            var si = new ServerInfo("localhost");
            si.WriteToXML(_logGetter.OutputFolder + @"\ServerInfo.xml");
          }
          catch (AggregateException ex)
          {
            _logGetter.Status(ex.InnerExceptions.Aggregate("Failed to get server info for QVS localhost" + Environment.NewLine, (current, e1) => current + e1.Message));
            notWritten.Add("localhost");
          }
        }
      }

      // Copy files from shared folder
      _logGetter.CollectLogFiles(null, cbMoveJmFiles.IsChecked.GetValueOrDefault());

      if (notWritten.Any())
      {
        // Failed hosts are joined with commas. For ["qvs1", "localhost"] the accumulator goes "" →
        // "qvs1" → "qvs1,localhost", and the result fills the resource format string.
        MessageOutput.OutputMessage(string.Format(Properties.Resources.Failed_to_get_server_info_for_QVS_Continue_to_get_log_files, notWritten.Aggregate(string.Empty, (current, srv) => (string.IsNullOrWhiteSpace(current) ? current : current + ",") + srv)));
      }
    }


    private void btnAddQvs_Click(object sender, RoutedEventArgs e)
    {
      string result;
      // A cancelled input box leaves the list unchanged.
      if (!new InputBox().GetInput(out result, "QVS Server: "))
      {
        return;
      }

      if (result.Contains("/") || result.Contains(@"\"))
      {
        MessageOutput.OutputMessage("Please write QVS hostname only (not entire URL).");
        return;
      }

      Status("Manually Adding QVS: " + result);
      AddQvsServer(result);
    }

    private void btnScanWebserver_Click(object sender, RoutedEventArgs e)
    {
      ScanWebserver();
    }

    private void BtnScanQvs_Click(object sender, RoutedEventArgs e)
    {
      ScanQvs();
    }

    /// <summary>
    /// Creates and initializes one QVS per listed host in list order, then adds its log folder and
    /// perfmon output folders to the path list, which skips duplicates. The first host whose Init
    /// fails stops the scan. Paths from hosts before it stay listed, and hosts after it are not
    /// scanned.
    /// </summary>
    private void ScanQvs()
    {
      _qvsInstances = new ObservableCollection<QVS>();
      foreach (var server in _qvsServerCollection)
      {
        Status("Scanning QVS " + server.Id + "...");
        var qvs = new QVS();
        // Anything the QVS object reports is forwarded to the status log while it initializes.
        qvs.DataReceived += (sender, dataReceivedArgs) => { _logGetter.Status(dataReceivedArgs.Data ); };
        if (!qvs.Init("QVS@" + server.Id))
        {
          const string message = "Failed to init qvs: ";
          Status(message + server.Id);
          MessageOutput.OutputMessage(message + server.Id, MessageOutput.MsgType.ERROR);
          return;
        }
        _qvsInstances.Add(qvs);

        Status(" - - Located " + qvs.CountLogFiles.ToString(CultureInfo.InvariantCulture) + " log files for this service");
        if (!string.IsNullOrWhiteSpace(qvs.LogFolder))
        {
          AddQvsLogPath(qvs.LogFolder);
        }
        foreach (var outputFolder in qvs.PerfmonOutputFolders)
        {
          AddQvsLogPath(outputFolder);
        }
      }
    }

    private void AddQvsLogPath(string qvsLogPath)
    {
      // Exact, case-sensitive comparison: "C:\Logs" and "c:\logs" both get listed.
      if (_qvsLogPathCollection.Any(lvEntry => lvEntry.Id.Equals(qvsLogPath)))
      {
        return;
      }

      if (lvQvsLogPaths.CheckAccess())
      {
        _qvsLogPathCollection.Add(new RemoveableLvEntry(qvsLogPath, RemoveQvsLogPath));
      }
      else
      {
        lvQvsLogPaths.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          _qvsLogPathCollection.Add(new RemoveableLvEntry(qvsLogPath, RemoveQvsLogPath));
        }));
      }
    }

    /// <summary>
    /// Scanning the paths fills LogGetter's lists, and RefreshLogFiles then shows any new files as
    /// rows; the order matters.
    /// </summary>
    private void btnScanLogPaths_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      ScanLogPaths();
      RefreshLogFiles();
    }

    /// <summary>
    /// Adds a row for each file in a LogGetter list that has no row with the same FullName yet, so
    /// repeated refreshes do not duplicate rows. Rows whose file is no longer in a list are left in
    /// place.
    /// </summary>
    private void RefreshLogFiles()
    {
      if (_logGetter == null)
      {
        return;
      }

      if (_logGetter.EventLogFiles != null)
      {
        foreach (var logItem in _logGetter.EventLogFiles.Where(file => !stackPanelEventLogs.Children.OfType<LogGetterWPFWindowLogItem>().Any(item => item.ConnectedFile.FullName.Equals(file.FullName))).Select(file => new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.EventLogs, RemoveLogItem, ReGetLogFile)))
        {
          stackPanelEventLogs.Children.Add(logItem);
        }
      }
      AdjustWarningLabel(stackPanelEventLogs);

      if (_logGetter.SessionLogFiles != null)
      {
        foreach (var logItem in _logGetter.SessionLogFiles.Where(file => !stackPanelSessionLogs.Children.OfType<LogGetterWPFWindowLogItem>().Any(item => item.ConnectedFile.FullName.Equals(file.FullName))).Select(file => new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.SessionLogs, RemoveLogItem, ReGetLogFile)))
        {
          stackPanelSessionLogs.Children.Add(logItem);
        }
      }
      AdjustWarningLabel(stackPanelSessionLogs);

      if (_logGetter.JMeterLogFiles != null)
      {
        foreach (var logItem in _logGetter.JMeterLogFiles.Where(file => !stackPanelJMeterLogs.Children.OfType<LogGetterWPFWindowLogItem>().Any(item => item.ConnectedFile.FullName.Equals(file.FullName))).Select(file => new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.JMeterLogs, RemoveLogItem, ReGetLogFile)))
        {
          stackPanelJMeterLogs.Children.Add(logItem);
        }
      }
      AdjustWarningLabel(stackPanelJMeterLogs);

      if (_logGetter.ServerLogFiles != null)
      {
        foreach (var logItem in _logGetter.ServerLogFiles.Where(file => !stackPanelServerLogs.Children.OfType<LogGetterWPFWindowLogItem>().Any(item => item.ConnectedFile.FullName.Equals(file.FullName))).Select(file => new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.ServerLogs, RemoveLogItem, ReGetLogFile)))
        {
          stackPanelServerLogs.Children.Add(logItem);
        }
      }
      AdjustWarningLabel(stackPanelServerLogs);
    }

    /// <summary>
    /// ScanLogPath catches its own exceptions, so a folder that cannot be read does not stop the
    /// remaining folders.
    /// </summary>
    private void ScanLogPaths()
    {
      foreach (var qvsLogPath in _qvsLogPathCollection)
      {
        ScanLogPath(qvsLogPath.Id);
      }
    }

    /// <summary>
    /// Scans one folder tree. Files count only when their last write time is within [_start, _end],
    /// both ends included. A .txt or .log file whose name starts with "sessions_" or "events_",
    /// compared case-insensitively, becomes a session or event log; any other .txt or .log file is
    /// ignored. Every .csv file in range becomes a server log.
    /// </summary>
    private void ScanLogPath(string logpath)
    {
      try
      {
        var path = new DirectoryInfo(logpath);
        // A missing folder is only reported; the other listed paths are still scanned.
        if (!path.Exists)
        {
          Status("WARNING: LogFolder: " + logpath + " not found!");
          return;
        }

        if (_logGetter == null)
        {
          return;
        }

        _logGetter.Status("Getting Session and Event log list (" + logpath + ")...");

        var filesTxt = path.GetFiles("*.txt", SearchOption.AllDirectories);
        var filesLog = path.GetFiles("*.log", SearchOption.AllDirectories);

        var files = filesTxt.Union(filesLog).Where(fi => DateTime.Compare(fi.LastWriteTimeUtc, _start.ToUniversalTime()) >= 0 && DateTime.Compare(fi.LastWriteTimeUtc, _end.ToUniversalTime()) <= 0).ToList();

        var sessionLogs = new Collection<FileInfo>(files.Where(item => item.Name.ToLowerInvariant().StartsWith("sessions_")).ToList());
        var eventLogs = new Collection<FileInfo>(files.Where(item => item.Name.ToLowerInvariant().StartsWith("events_")).ToList());

        _logGetter.Status($"SessionLogs found: {sessionLogs.Count} items.");
        _logGetter.Status($"EventLogs found {eventLogs.Count} items.");

        _logGetter.Status("Getting Server log list(" + logpath + ")...");
        var serverLogs = new Collection<FileInfo>(path.GetFiles("*.csv", SearchOption.AllDirectories).Where(fi => DateTime.Compare(fi.LastWriteTimeUtc, _start.ToUniversalTime()) >= 0 && DateTime.Compare(fi.LastWriteTimeUtc, _end.ToUniversalTime()) <= 0).ToList());
        _logGetter.Status($"ServerLogs found: {serverLogs.Count} items.");

        // The three collections are handed over together; the panels show them only after a later
        // RefreshLogFiles.
        _logGetter.AggregateAndPopulateListFromCollections(eventLogs, sessionLogs, serverLogs);
      }
      catch (Exception ex)
      {
        Status(ex.ToString());
      }
    }

    /// <summary>
    /// Returns every row to the not-started state; called when the output folder changes, so rows
    /// no longer show results from the previous folder.
    /// </summary>
    private void SetAllLogItemsNotStarted()
    {
      SubSetAllLogItemsNotStarted(stackPanelEventLogs);
      SubSetAllLogItemsNotStarted(stackPanelSessionLogs);
      SubSetAllLogItemsNotStarted(stackPanelJMeterLogs);
      SubSetAllLogItemsNotStarted(stackPanelServerLogs);
    }

    private static void SubSetAllLogItemsNotStarted(Panel panel)
    {
      if (panel == null)
      {
        return;
      }

      if (panel.CheckAccess())
      {
        if (panel.Children == null)
        {
          return;
        }

        foreach (var item in panel.Children.OfType<LogGetterWPFWindowLogItem>())
        {
          item.SetNotStarted();
        }
      }
      else
      {
        panel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          if (panel.Children == null)
          {
            return;
          }

          foreach (var item in panel.Children.OfType<LogGetterWPFWindowLogItem>())
          {
            item.SetNotStarted();
          }
        }));
      }
    }

    /// <summary>
    /// The label is wrapped in a horizontal StackPanel; that wrapper is the non-row child that
    /// SubAdjustWarningLabel later removes.
    /// </summary>
    private static void AddWarningLabelToStackPanel(Panel addToPanel, string warninglabel = null)
    {
      if (warninglabel == null)
      {
        // With no text given, the label uses the library's shared resource text.
        warninglabel = VelteLin.Properties.Resources.No_logs_found__;
      }
      var labelStatus = new Label { Content = warninglabel, Foreground = SystemColors.HighlightBrush };
      var sp = new StackPanel { Children = { labelStatus }, Orientation = Orientation.Horizontal };

      if (addToPanel.CheckAccess())
      {
        addToPanel.Children.Add(sp);
      }
      else
      {
        addToPanel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          addToPanel.Children.Add(sp);
        }));
      }
    }
    
    /// <summary>
    /// Keeps each panel either rows only or the warning label only, running on the panel's own
    /// thread.
    /// </summary>
    private static void AdjustWarningLabel(Panel panel)
    {
      if (panel == null)
      {
        return;
      }

      if (panel.CheckAccess())
      {
        SubAdjustWarningLabel(panel);
      }
      else
      {
        panel.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          SubAdjustWarningLabel(panel);
        }));
      }
    }

    /// <summary>
    /// An empty panel gets the label. A panel with only labels, or only rows, is left as it is. A
    /// mixed panel loses every non-row child. For example, a label plus two new rows gives 3
    /// children and 2 rows, so the label is removed.
    /// </summary>
    private static void SubAdjustWarningLabel(Panel panel)
    {
      if (panel.Children == null)
      {
        return;
      }
      var countChildren = panel.Children.Count;
      if (countChildren == 0)
      {
        AddWarningLabelToStackPanel(panel);
        return;
      }

      var countLogGetterwindowLogItems = panel.Children.OfType<LogGetterWPFWindowLogItem>().Count();
      if (countLogGetterwindowLogItems <= 0 || countLogGetterwindowLogItems >= countChildren)
      {
        return;
      }

      // The list is copied with ToList first because removing children while iterating the live
      // collection would throw.
      foreach (var item in panel.Children.Cast<UIElement>().Where(ue => ue.GetType() != typeof(LogGetterWPFWindowLogItem)).ToList())
      {
        panel.Children.Remove(item);
      }
    }

    private void btnAddEventLog_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      // Each file AddLogFile returns gets a row; the row is added here, not through
      // RefreshLogFiles.
      foreach (var file in _logGetter.AddLogFile(LogGetter.LogFileType.EventLogs))
      {
        _logGetter.Status("Manually adding event log: " + file.FullName);
        stackPanelEventLogs.Children.Add(new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.EventLogs, RemoveLogItem, ReGetLogFile));
      }
      AdjustWarningLabel(stackPanelEventLogs);
    }

    private void btnAddSessionLog_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      foreach (var file in _logGetter.AddLogFile(LogGetter.LogFileType.SessionLogs))
      {
        _logGetter.Status("Manually adding session log: " + file.FullName);
        stackPanelSessionLogs.Children.Add(new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.SessionLogs, RemoveLogItem, ReGetLogFile));
      }
      AdjustWarningLabel(stackPanelSessionLogs);
    }

    private void btnAddJMeterLog_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      foreach (var file in _logGetter.AddLogFile(LogGetter.LogFileType.JMeterLogs))
      {
        _logGetter.Status("Manually adding jmeter log: " + file.FullName);
        stackPanelJMeterLogs.Children.Add(new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.JMeterLogs, RemoveLogItem, ReGetLogFile));
      }
      AdjustWarningLabel(stackPanelJMeterLogs);
    }

    private void btnAddServerLog_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      foreach (var file in _logGetter.AddLogFile(LogGetter.LogFileType.ServerLogs))
      {
        _logGetter.Status("Manually adding server log: " + file.FullName);
        stackPanelServerLogs.Children.Add(new LogGetterWPFWindowLogItem(file, LogGetter.LogFileType.ServerLogs, RemoveLogItem, ReGetLogFile));
      }
      AdjustWarningLabel(stackPanelServerLogs);
    }


    /// <summary>
    /// The path is taken as typed; whether it exists is checked only when ScanLogPath runs.
    /// </summary>
    private void btnAddQvsPath_Click(object sender, RoutedEventArgs e)
    {
      string result;
      if (!new InputBox().GetInput(out result, "Log folder: "))
      {
        return;
      }

      Status("Manually adding qvs path: " + result);
      AddQvsLogPath(result);
    }

    private void btnBrowseOutputDir_Click(object sender, RoutedEventArgs e)
    {
      string folderName = null;
      using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
      {
        var startupParent = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
        // The dialog opens in the Analyzer folder beside the startup folder, or with no preset
        // when there is no parent.
        dialog.SelectedPath = startupParent != null ? startupParent.FullName + @"\Analyzer" : "";

        // show it from a specific directory instead     
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
          folderName = dialog.SelectedPath;
        }
      }
      // Cancelling the dialog leaves the path and the row states untouched.
      if (folderName == null)
      {
        return;
      }
      // Setting the text also updates OutputPath through txtOutputPath_TextChanged.
      txtOutputPath.Text = folderName;
      SetAllLogItemsNotStarted();
    }

    private void btnNewOutputFolder_Click(object sender, RoutedEventArgs e)
    {
      Status("New output Folder pressed...");
      // Ignored while a fetch is running, so the target folder cannot change mid-collection.
      if (FetchingLogFiles)
      {
        return;
      }

      var outputFolder = CreateUniqueOutputFolderName();
      if (txtOutputPath.CheckAccess())
      {
        txtOutputPath.Text = outputFolder;
      }
      else
      {
        txtOutputPath.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
        {
          txtOutputPath.Text = outputFolder;
        })); 
      }
      SetAllLogItemsNotStarted();
    }

    /// <summary>
    /// Pressing Return in the webserver box does the same as the scan button; other keys pass
    /// through.
    /// </summary>
    private void txtWebserver_KeyDown(object sender, KeyEventArgs e)
    {
      if (!e.Key.Equals(Key.Return))
      {
        return;
      }
      ScanWebserver();
    }

    /// <summary>
    /// Looks only in Analyzer\JMeterExecutions beside the startup folder, taking *.txt files in the
    /// collection window. Files whose FullName is already in LogGetter's JMeter list are skipped,
    /// so scanning twice adds nothing.
    /// </summary>
    private void btnScanJMeterFiles_Click(object sender, RoutedEventArgs e)
    {
      if (_logGetter == null)
      {
        return;
      }

      _logGetter.Status("Scan for JMeter log files started...");

      var startupParent = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
      var path = new DirectoryInfo(startupParent != null ? startupParent.FullName + @"\Analyzer\JMeterExecutions" : "");
      if (!path.Exists)
      {
        _logGetter.Status("Failed to find JMeter executions folder!");
        return;
      }

      var jmeterLogs = new Collection<FileInfo>(
        path.GetFiles("*.txt", SearchOption.AllDirectories)
          .Where(fi => DateTime.Compare(fi.LastWriteTimeUtc, _start.ToUniversalTime()) >= 0
                       && DateTime.Compare(fi.LastWriteTimeUtc, _end.ToUniversalTime()) <= 0)
          .ToList());

      _logGetter.Status($"JMeterLogs found: {jmeterLogs.Count} items.");
      foreach (var item in jmeterLogs.Where(jLog => !_logGetter.JMeterLogFiles.Any(x => x.FullName.Equals(jLog.FullName))))
      {
        _logGetter.AddLogFile(LogGetter.LogFileType.JMeterLogs, item);
        stackPanelJMeterLogs.Children.Add(new LogGetterWPFWindowLogItem(item, LogGetter.LogFileType.JMeterLogs, RemoveLogItem, ReGetLogFile));
      }
      AdjustWarningLabel(stackPanelJMeterLogs);
    }

    /// <summary>
    /// Routes messages through LogGetter so they reach its log; with no LogGetter they go straight
    /// to the output box instead.
    /// </summary>
    private void Status(string status)
    {
      if (_logGetter == null)
      {
        var message = "WARNING: LogGetter is null! Status no written to log file: " + status;
        WriteOutput(message);
        return;
      }
      _logGetter.Status(status);
    }

    private void TxtOutputPath_OnPreviewDragOver(object sender, DragEventArgs e)
    {
     CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver(sender, e);
    }

    private void TxtOutputPath_OnDrop(object sender, DragEventArgs e)
    {
      CommonEvents.txtCopyFirstFolderDrop_Drop(sender, e);
    }

    private void CopyDragOver_OnPreviewDragOver(object sender, DragEventArgs e)
    {
      CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver(sender, e);
    }

    /// <summary>
    /// Maps the log type to its panel and lets LogGetter add each dropped path. The Select is lazy,
    /// so each AddLogFile call runs only as the outer loop reaches it. The panel's label is
    /// adjusted after each dropped path. A type without a panel throws.
    /// </summary>
    private void OnLogFileDrop(LogGetter.LogFileType fileType, DragEventArgs e)
    {
      var filenames = CommonEvents.GetFileListFromDrop(e);
      Panel panel;
      switch (fileType)
      {
        case LogGetter.LogFileType.EventLogs:
          panel = stackPanelEventLogs;
          break;
        case LogGetter.LogFileType.SessionLogs:
          panel = stackPanelSessionLogs;
          break;
        case LogGetter.LogFileType.ServerLogs:
          panel = stackPanelServerLogs;
          break;
        case LogGetter.LogFileType.JMeterLogs:
          panel = stackPanelJMeterLogs;
          break;
        default:
          throw new NotImplementedException($"Log file typ {fileType} not yet supported");
      }

      // For each dropped path, AddLogFile returns the files it accepted, and only those get rows.
      var foundFiles = filenames.Select(file => _logGetter.AddLogFile(fileType, new FileInfo(file)));
      foreach (var fileEnum in foundFiles)
      {
        foreach (var file in fileEnum)
        {
          _logGetter.Status($"Manually adding {fileType}: {file.FullName}");
          panel.Children.Add(new LogGetterWPFWindowLogItem(file, fileType, RemoveLogItem, ReGetLogFile));
        }
        AdjustWarningLabel(panel);
      }

      // Marked handled so the drop goes no further once the files have been added.
      e.Handled = true;
    }

    private void EventLogs_OnDrop(object sender, DragEventArgs e)
    {
      OnLogFileDrop(LogGetter.LogFileType.EventLogs, e);
    }

    private void SessionLogs_OnDrop(object sender, DragEventArgs e)
    {
      OnLogFileDrop(LogGetter.LogFileType.SessionLogs, e);
    }

    private void JMeterLogs_OnDrop(object sender, DragEventArgs e)
    {
      OnLogFileDrop(LogGetter.LogFileType.JMeterLogs, e);
    }

    private void ServerLogs_OnDrop(object sender, DragEventArgs e)
    {
      OnLogFileDrop(LogGetter.LogFileType.ServerLogs, e);
    }

    private void TxtWebserver_OnPreviewDrop(object sender, DragEventArgs e)
    {
      CommonEvents.txtCopyHostFromFirstDrop_Drop(sender, e);
    }

    /// <summary>
    /// Marking the preview event handled keeps the drop from reaching the control it targets.
    /// </summary>
    private void Refuse_OnPreviewDrop(object sender, DragEventArgs e)
    {
      e.Handled = true;
    }

    private void txtOutputPath_TextChanged(object sender, RoutedEventArgs e)
    {
      this.OutputPath = this.txtOutputPath.Text;
    }

    /// <summary>
    /// Refreshes the suggestions each time the box asks: the current text becomes the pattern, and
    /// PopulateComplete tells the box the new items are ready.
    /// </summary>
    private void TxtOutputPath_OnPopulating(object sender, PopulatingEventArgs e)
    {
      if (_directoryPathProvider == null)
      {
        return;
      }
      _directoryPathProvider.TextPattern = txtOutputPath.Text;
      txtOutputPath.ItemsSource = _directoryPathProvider.Items;
      txtOutputPath.PopulateComplete();
    }

    /// <summary>
    /// Opens the folder only when it exists; Process.Start with a folder path hands it to the
    /// shell, which shows it in a file browser window.
    /// </summary>
    private void btnOpenOutputFolder_Click(object sender, RoutedEventArgs e)
    {
      if (!Directory.Exists(this.OutputPath))
      {
        return;
      }
      System.Diagnostics.Process.Start(this.OutputPath);
    }
  }
}

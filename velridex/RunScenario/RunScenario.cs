/*
 * Keeps an ordered list of scenario items and runs them, either all together or one at a time,
 * each with its own output tab in a WPF TabControl and a summary entry in the panel named
 * stackPanelSummaryTab. A full run first runs the items' pre-run steps in one shared tab, then
 * starts the items in list order. When a run finishes, completion handlers may ask the user, on
 * the main dispatcher, whether to collect logs. If the user agrees, server names, JMeter log files
 * and a version are read from the items' JMX files and handed to a log window on its own STA
 * thread. ScenarioStartTime and ScenarioEndTime bound which log files are picked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;
using velridex.VelteLin;
using velridex.DravaLix;
using velridex.DravaLix.Helpers;
using velridex.DravaLix.wpf;

namespace velridex.RunScenario
{
    public class RunScenario
    {
        /// <summary>
        /// Items in the order they were added; a full run starts them in this order and numbers
        /// untitled tabs by their position in it.
        /// </summary>
        private List<RunScenarioItem> _runScenarioList;

        /// <summary>
        /// True while at least one item reports it is running, and false for an empty list; Clear
        /// and the full-run collect-logs check depend on it.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return _runScenarioList.Any( item => item.IsRunning );
            }
        }

        public int Count
        {
            get
            {
                return _runScenarioList.Count;
            }
        }

        public RunScenario()
        {
            _runScenarioList = new List<RunScenarioItem>();
        }

        /// <summary>
        /// Set when a full or single run starts; it is the lower bound for the JMeter log files
        /// picked and the start of the log window's time range.
        /// </summary>
        private DateTime ScenarioStartTime { get; set; }

        /// <summary>
        /// Reset to DateTime.MinValue at the start of a full run and set to now by a completion
        /// handler before log files are gathered, so it is the upper bound for their last write
        /// time.
        /// </summary>
        private DateTime ScenarioEndTime { get; set; }

        /// <summary>
        /// Clears the current Run Scenario (also resets all Actions)
        /// </summary>
        /// <param name="clearScenario">Clears the entire run scenario if true</param>
        /// <returns>True for success, false otherwise</returns>
        public bool Clear( bool clearScenario = false )
        {
            // While an item is running, nothing is reset and the list is not emptied.
            if ( IsRunning )
            {
                MessageOutput.OutputMessage( velridex.Properties.Resources.Scenario_Already_running__Unable_to_clear_run_scenario );
                return false;
            }

            // Each item is reset even when the list itself is kept.
            _runScenarioList.ForEach(item => item.Clear());

            // Passing true also empties the list itself.
            if(clearScenario)
                _runScenarioList.Clear();
            
            return true;
        }

        public void AddScenarioItem( RunScenarioItem item )
        {
            _runScenarioList.Add( item );
        }

        public void RemoveScenarioItem( RunScenarioItem item )
        {
            _runScenarioList.Remove( item );
        }

        public void ExecuteScenario( TabControl tabControl )
        {
            // Both bounds are reset here; the end stays at MinValue until a completion handler
            // sets it.
            ScenarioStartTime = DateTime.Now;
            ScenarioEndTime = DateTime.MinValue;

            // If the settings are invalid or a pre-run step returns false, no item is started,
            // though the pre-execution tab may already have been added.
            if ( !PreExecuteActions( tabControl ) )
            {
                Logger.Log( "RunScenario::ExecuteScenario: Error executing PreExecuteActions" );
                MessageOutput.OutputMessage( velridex.Properties.Resources.Error_executing_Pre_execution_actions );
                return;
            }

            int i = 0;
            // Runs on the calling thread; with the 100 ms pause per item, starting 5 items blocks
            // it for at least half a second.
            _runScenarioList.ForEach(item =>
            {
                // Fallback name: the Output resource text followed by the item's 1-based position,
                // so the third item gets suffix 3; replaced below when the item has a script file
                // name.
                string output = velridex.Properties.Resources.Output + ( ++i ).ToString( CultureInfo.InvariantCulture );
                string tabtitle = output;
                switch(item.ItemType)
                {
                    case RunScenarioItem.RunItemType.XmlScript:
                        if (!string.IsNullOrWhiteSpace(item.XmlFileInfo?.Name))
                        {
                            output = Path.GetFileNameWithoutExtension(item.XmlFileInfo.Name);
                            // Long names are shortened for the header while the tooltip keeps the
                            // full name: a 15-character name such as PerformanceTest becomes
                            // Perfor..., while a name of exactly 10 characters is shown whole.
                            tabtitle = (output.Length > 10) ? output.Substring(0, 6) + "..." : output;
                        }

                        break;
                    case RunScenarioItem.RunItemType.JmxScript:
                        if (!string.IsNullOrWhiteSpace(item.JmxfileInfo?.Name))
                        {
                            output = Path.GetFileNameWithoutExtension(item.JmxfileInfo.Name);
                            tabtitle = (output.Length > 10) ? output.Substring(0, 6) + "..." : output;
                        }

                        break;
                }

                // Null when no element of that name is found in the TabControl's name scope; it is
                // passed to the item as is.
                var stackPanelSummary = tabControl.FindName("stackPanelSummaryTab") as StackPanel;

                var tab = CreateOutputTabItem(item, tabtitle);
                var tabOutput = new RunScenarioScriptOutput();
                tab.Content = tabOutput;
                tab.ToolTip = output;
                tabControl.Items.Add( tab );

                // The item writes into the new output control placed in this tab and into the
                // summary panel.
                item.ExecuteAction( tabOutput, stackPanelSummary );

                // Attached after the item has been started; it fires for each output that
                // finishes, but only acts once no item is still running.
                tabOutput.ExecutionFinishedOk += CheckCollectLogFiles;

                // let processes be executed
                System.Threading.Thread.Sleep( 100 );
            });
        }

        public void ExecuteSingleAction(TabControl tabControl, RunScenarioItem runScenarioItem)
        {
            // Only this item is checked; other items may still be running.
            if(runScenarioItem.IsRunning)
            {
                MessageOutput.OutputMessage(velridex.Properties.Resources.Process_still_running_);
                return;
            }

            // Only the start time is reset here; the end time keeps its last value until the
            // completion handler overwrites it.
            ScenarioStartTime = DateTime.Now;
            
            // check selected action is xml or jmx and if matching open document is open ask to save
            if(!Program.ProgramManager.ScriptDocument.IsSaved)
            {
                var scriptName = string.Empty;
                var filePath = Path.GetFileNameWithoutExtension(Program.ProgramManager.ScriptDocument.FilePath);

                switch (runScenarioItem.ItemType)
                {
                    case RunScenarioItem.RunItemType.XmlScript:
                        scriptName = Path.GetFileNameWithoutExtension(runScenarioItem.XmlFileInfo.FullName);
                        break;
                    case RunScenarioItem.RunItemType.JmxScript:
                        scriptName = Path.GetFileNameWithoutExtension(runScenarioItem.JmxfileInfo.FullName);
                        break;
                }

                // Saving is only offered when the unsaved open document has the same file name,
                // without extension, as the item's script. The comparison is case sensitive and
                // ignores folders, so same-named files in different folders also match. If
                // SaveScriptDocument returns false, nothing is started.
                if(!string.IsNullOrWhiteSpace(scriptName) && !string.IsNullOrWhiteSpace(filePath) && scriptName.Equals(filePath) && !Program.ProgramManager.SaveScriptDocument( true ) )
                {
                    return;
                }
            }

            // Same naming as in a full run, except that the fallback title carries no number.
            var output = velridex.Properties.Resources.Output;
            var tabtitle = output;
            switch(runScenarioItem.ItemType)
            {
                case RunScenarioItem.RunItemType.XmlScript:
                    if (!string.IsNullOrWhiteSpace(runScenarioItem.XmlFileInfo?.Name))
                    {
                        output = Path.GetFileNameWithoutExtension(runScenarioItem.XmlFileInfo.Name);
                        tabtitle = (output.Length > 10) ? output.Substring(0, 6) + "..." : output;
                    }
                    break;
                case RunScenarioItem.RunItemType.JmxScript:
                    if (!string.IsNullOrWhiteSpace(runScenarioItem.JmxfileInfo?.Name))
                    {
                        output = Path.GetFileNameWithoutExtension(runScenarioItem.JmxfileInfo.Name);
                        tabtitle = (output.Length > 10) ? output.Substring(0, 6) + "..." : output;
                    }
                    break;
            }            

            var stackPanelSummary = tabControl.FindName("stackPanelSummaryTab") as StackPanel;

            var tab = CreateOutputTabItem(runScenarioItem, tabtitle);
            var tabOutput = new RunScenarioScriptOutput();
            tab.Content = tabOutput;
            tab.ToolTip = output;
            tabControl.Items.Add( tab );

            // Subscribed to the item's own event before it starts; the handler removes itself once
            // it has handled a finished run, so repeated single runs do not stack subscriptions.
            runScenarioItem.ExecutionFinishedOk += CheckCollectLogFilesSingle;

            runScenarioItem.ExecuteAction( tabOutput, stackPanelSummary );
        }

        /// <summary>
        /// Builds a tab whose header carries a Close/Abort context menu; both menu items carry
        /// dataContext, which OutputTabCloseOrAbort uses to find the scenario item behind the tab,
        /// null for the pre-execution tab.
        /// </summary>
        private static TabItem CreateOutputTabItem(object dataContext, string content )
        {
            var closeMenuItem = new MenuItem { Header = velridex.Properties.Resources.Close, DataContext = dataContext };
            closeMenuItem.Click += OutputTab_Close;

            var abortMenuItem = new MenuItem { Header = velridex.Properties.Resources.Abort, DataContext = dataContext};
            abortMenuItem.Click += OutputTab_Abort;

            // The ContentControl header becomes the context menu's placement target, which is how
            // the click handler finds its way back to the TabItem.
            var header = new ContentControl { Content = content, ContextMenu = new ContextMenu { Items = { closeMenuItem, abortMenuItem } } };

            return new TabItem { Header = header };
        }

        public void AbortScenario()
        {
            // Every item is asked to abort, whether it is running or not.
            foreach(var scenarioitem in _runScenarioList)
            {
                scenarioitem.AbortAction();
            }
        }

        /// <summary>
        /// Validates the GUI settings, adds a shared tab and summary entry, then runs each item's
        /// pre-run step against them. All stops at the first item returning false, so later items'
        /// steps are skipped; an empty list gives true.
        /// </summary>
        private bool PreExecuteActions( ItemsControl tabControl )
        {
            string reason;
            if ( !GuiSettings.ValidateCurrentSettings(out reason ) )
            {
                // A blank reason falls back to the generic invalid-settings text.
                MessageOutput.OutputMessage( String.IsNullOrWhiteSpace( reason ) ? velridex.Properties.Resources.Invalid_settings : reason );
                return false;
            }

            // Null data context: Abort on this tab does nothing and Close just removes it.
            var tab = CreateOutputTabItem(null, velridex.Properties.Resources.PreExeActions);
            RunScenarioScriptOutput tabOutput = new RunScenarioScriptOutput();
            tab.Content = tabOutput;
            tabControl.Items.Add( tab );

            RunScenarioWPFSummary summary = new RunScenarioWPFSummary
            {
                summaryActionLabel = { Content = velridex.Properties.Resources.PreExeActions },
                summaryActionStatus = { Text = velridex.Properties.Resources.Init___ }
            };

            var stackPanelSummary = tabControl.FindName("stackPanelSummaryTab") as StackPanel;
            // The summary is only shown when the panel exists; the pre-run steps receive it either
            // way.
            stackPanelSummary?.Children.Add( summary );

            return _runScenarioList.All( item => item.PreRunActions( tabOutput, summary ) );
        }

#region ComboboxBindings

        /// <summary>
        /// Lists every RunItemType value with the display name from its
        /// LocalizedEnumDescriptionAttribute, or the enum name when it has none. Values flagged by
        /// IsRunItemTypeAdvanced are left out unless advancedUser is true. Order follows
        /// Enum.GetValues, which sorts by underlying value.
        /// </summary>
        public static IEnumerable<RunScenarioItemTypeListItem> GetRunItemTypeList(bool advancedUser)
        {
            return Enum.GetValues(typeof(RunScenarioItem.RunItemType)).Cast<object>().Select(type =>
                               new { type, attribute = Attribute.GetCustomAttribute(type.GetType().GetField(type.ToString()), typeof(LocalizedEnumDescriptionAttribute)) as LocalizedEnumDescriptionAttribute })
                                    .Select(a => new { a, itemName = a.attribute == null ? a.type.ToString() : a.attribute.Description })
                                    .Where(a => advancedUser || !RunScenarioItem.IsRunItemTypeAdvanced((RunScenarioItem.RunItemType)a.a.type))
                                    .Select(a => new RunScenarioItemTypeListItem((RunScenarioItem.RunItemType)a.a.type, a.itemName));
        }

#endregion

        /// <summary>
        /// Both menu handlers ignore senders that are not MenuItems and pass the matching abort
        /// flag on.
        /// </summary>
        private static void OutputTab_Close( object sender, EventArgs args )
        {
            MenuItem menuitem = sender as MenuItem;
            if ( menuitem == null )
                return;

            OutputTabCloseOrAbort( menuitem, false);
        }

        private static void OutputTab_Abort( object sender, EventArgs args )
        {
            MenuItem menuitem = sender as MenuItem;
            if ( menuitem == null )
                return;

            OutputTabCloseOrAbort( menuitem, true );
        }

        /// <summary>
        /// Walks from the clicked menu item to its ContextMenu, then from the menu's placement
        /// target, the tab header, to the TabItem and its TabControl, logging and stopping if any
        /// link is missing.
        /// </summary>
        private static void OutputTabCloseOrAbort( MenuItem menuitem, bool abort )
        {
            if (menuitem == null)
            {
                Logger.Log("RunScenario::OutputTabCloseOrAbort:FUBAR");
                return;
            }

            var contextMenu = menuitem.Parent as ContextMenu;
            if (contextMenu == null)
            {
                Logger.Log("RunScenario::OutputTabCloseOrAbort: Error - Could not find context menu" );
                return;
            }

            var targetTab = LogicalTreeHelper.GetParent(contextMenu.PlacementTarget) as TabItem;
            if ( targetTab == null )
            {
                Logger.Log( "RunScenario::OutputTabCloseOrAbort: TabItem not found!" );
                return;
            }

            var tabControl = targetTab.Parent as TabControl;
            if (tabControl == null)
            {
                Logger.Log("RunScenario::OutputTabCloseOrAbort: Error - Could not find TabControl" );
                return;
            }

            // This is the data context set in CreateOutputTabItem.
            RunScenarioItem item = menuitem.DataContext as RunScenarioItem;
            if ( item != null )
            {
                switch ( item.ItemType )
                {
                    case RunScenarioItem.RunItemType.XmlScript:
                    case RunScenarioItem.RunItemType.JmxScript:
                    {
                        var tabOutput = item.Output as RunScenarioScriptOutput;
                        // Only the item's current output tab gets the running and stop handling;
                        // an older tab from a previous run of the same item falls through below.
                        if ( tabOutput != null && item.Output == targetTab.Content )
                        {
                            // Close on a running process is refused with a message; Abort stops
                            // the process first.
                            if ( tabOutput.ProcessRunning )
                            {
                                if ( abort == false )
                                {
                                    MessageOutput.OutputMessage( velridex.Properties.Resources.Process_still_running_ );
                                    return;
                                }

                                tabOutput.Stop();
                            }

                            if ( abort == false )
                            {
                                tabControl.Items.Remove( targetTab );

                                // With Output cleared, later clicks on older tabs of this item
                                // take the plain-remove branch.
                                item.Output = null;
                            }
                            else
                            {
                                // Abort leaves the tab open and marks it as aborted, whether or
                                // not a process was running.
                                tabOutput.AddLine( velridex.Properties.Resources.Aborted___ );
                            }
                            return;
                        }
                        // An older tab is removed on Close; Abort on it does nothing.
                        if ( abort == false )
                        {
                            tabControl.Items.Remove( targetTab );
                        }
                        break;
                    }
                    // Other item types get neither action, so their tabs stay open.
                    default:
                        break;
                }
            }
            else
            {
                // Tabs without an item, such as the pre-execution tab, can only be closed.
                if ( abort == false )
                    tabControl.Items.Remove( targetTab );
            }
        }

        /// <summary>
        /// Compares full paths with ordinal, case-sensitive equality, so the same file spelled with
        /// different case does not match.
        /// </summary>
        public bool ScenarioContainsXMLScript( string filePath )
        {
            return _runScenarioList.Any( item => item.ItemType == RunScenarioItem.RunItemType.XmlScript && item.XmlFileInfo != null && item.XmlFileInfo.FullName.Equals( filePath ) );
        }

        private void CheckCollectLogFiles( object sender, EventArgs args )
        {
            // Missing settings default to collection enabled and popup disabled, so the prompt
            // only appears when the popup setting is switched on.
            var enableLogCollection = GuiSettings.GetSettingsValueAsBool("enableLogCollection") ?? true;
            bool enableLogCollectionPopup = GuiSettings.GetSettingsValueAsBool( "enableLogCollectionPopup" ) ?? false;
            // Returns while any item still runs, so in a full run only a completion that leaves no
            // item running goes on to the prompt.
            if ( !enableLogCollection || !enableLogCollectionPopup || IsRunning )
                return;

            // Must be set before the JMX files are read, because it bounds the log files' last
            // write time.
            ScenarioEndTime = DateTime.Now;

            Collection<FileInfo> jmeterLogFiles;
            Collection<string> servers;
            string garvovexViewVersion;
            GetInformationFromJmxFiles( out jmeterLogFiles, out servers, out garvovexViewVersion );

            bool doCollectLogs = false;
            // Invoke blocks until the modal dialog closes on the main dispatcher, so doCollectLogs
            // holds the answer afterwards; a dialog closed without a true result counts as no.
            ProgramManager.MainDispatcher.Invoke( DispatcherPriority.Normal, (Action)(() =>
            {
                var dialog = new RunScenarioCollectLogsPopup();
                doCollectLogs = dialog.ShowDialog().GetValueOrDefault();
            } ) );

            if ( !doCollectLogs )
                return;

            #region Start log collection

            // HACK: Threading
            var collectLogs = new System.Threading.Thread( () =>
            {
                // start window
                var logGetterWpfWindow = new LogGetterWPFWindow( servers, jmeterLogFiles, ScenarioStartTime, ScenarioEndTime.AddMinutes( 45 ) );
                // Version text starting with Version 12 selects Qv12; anything else, including the
                // empty string when no JMX gave a version, selects Qv11. The window's range runs
                // from the scenario start to 45 minutes after its end.
                logGetterWpfWindow.SetQvVersion( garvovexViewVersion.StartsWith("Version 12") ? LogGetter.QvVersionEnum.Qv12 : LogGetter.QvVersionEnum.Qv11 );
                logGetterWpfWindow.Show();
                logGetterWpfWindow.AutoChain();
                // Gives this thread its own message loop for the window; the loop keeps running
                // until that dispatcher is shut down.
                Dispatcher.Run();
            } );

            // WPF windows need an STA thread, and the apartment state has to be set before Start.
            collectLogs.SetApartmentState( System.Threading.ApartmentState.STA );
            collectLogs.IsBackground = true; // make sure it is killed when app terminates
            collectLogs.Start();

            #endregion
        }

        /// <summary>
        /// Single-run counterpart of CheckCollectLogFiles: it reads only this item's JMX file,
        /// ignores other items' running state and takes the version from the item's Info instead of
        /// the file.
        /// </summary>
        private void CheckCollectLogFilesSingle( object sender, ExecutionFinishedEventArgs e )
        {
            var enableLogCollection = GuiSettings.GetSettingsValueAsBool("enableLogCollection") ?? true;
            bool enableLogCollectionPopup = GuiSettings.GetSettingsValueAsBool( "enableLogCollectionPopup" ) ?? false;
            var runScenarioItem = sender as RunScenarioItem;
            if ( !enableLogCollection || !enableLogCollectionPopup )
            {
                // disconnect, as below, so no subscription is left for a later run
                if ( runScenarioItem != null ) runScenarioItem.ExecutionFinishedOk -= CheckCollectLogFilesSingle;
                return;
            }

            // While the item still runs, the handler stays attached and waits for a later
            // completion.
            if ( runScenarioItem == null || runScenarioItem.IsRunning )
            {
                return;
            }

            ScenarioEndTime = DateTime.Now;

            // disconnect
            runScenarioItem.ExecutionFinishedOk -= CheckCollectLogFilesSingle;

            FileInfo jmxFile = null;
            switch ( runScenarioItem.ItemType )
            {
                case RunScenarioItem.RunItemType.XmlScript:
                case RunScenarioItem.RunItemType.JmxScript:
                    // Both XmlScript and JmxScript items take their JMX file from JmxfileInfo;
                    // other types leave it null and nothing is collected.
                    jmxFile = runScenarioItem.JmxfileInfo;
                    break;
            }
            
            // The version read from the file is discarded here.
            if ( jmxFile == null || !GetInfoFromJmx( jmxFile, out var server, out IEnumerable<FileInfo> jmeterLogFiles, out _ ) )
            {
                return;
            }

            bool doConnectAndCollect = false;
            ProgramManager.MainDispatcher.Invoke( DispatcherPriority.Normal,
                                                  (Action)( () =>
                                                  {
                                                      var dialog = new RunScenarioCollectLogsPopup();
                                                      doConnectAndCollect = dialog.ShowDialog().GetValueOrDefault();
                                                  } ) );
            if ( !doConnectAndCollect )
            {
                return;
            }

            #region start collect log files

            // HACK: Threading
            var collectLogs = new System.Threading.Thread( () =>
            {
                var logGetterWpfWindow = 
                    new LogGetterWPFWindow( new Collection<string>{server},
                                            new Collection<FileInfo>(jmeterLogFiles.ToList()),
                                            ScenarioStartTime,
                                            ScenarioEndTime.AddMinutes(45) );
                logGetterWpfWindow.SetQvVersion(runScenarioItem.Info.QvVersion);
                logGetterWpfWindow.Show();
                logGetterWpfWindow.AutoChain();
                Dispatcher.Run();
            } );

            collectLogs.SetApartmentState( System.Threading.ApartmentState.STA );
            collectLogs.IsBackground = true; // make sure it is killed when app terminates
            collectLogs.Start();

            #endregion
        }

        /// <summary>
        /// Returns .txt files directly in Analyzer\JMeterExecutions under the parent of the startup
        /// folder whose last write time lies in [ScenarioStartTime, ScenarioEndTime], both ends
        /// included, or null when listing fails.
        /// </summary>
        private IEnumerable<FileInfo> GetJmeterExecutionLogs(string jmeterLogPath = "")
        {
            try
            {
                var garvovexViewEnterpricePath = new DirectoryInfo( System.Windows.Forms.Application.StartupPath ).Parent; // revision server path

                if(garvovexViewEnterpricePath == null)
                {
                    MessageOutput.OutputMessage( velridex.Properties.Resources.Failed_to_get_JMeter_Log_folder__Jmeter_logs_will_not_be_added_ );
                    Logger.Log( "RunScenario::GetJmeterExecutionLogs: Error finding JMeter log files" );
                    return null;
                }

                var jmeterLogsPath = garvovexViewEnterpricePath.FullName + "\\Analyzer\\JMeterExecutions";

                // Only the directory listing runs now; the time and prefix filters run when the
                // caller enumerates, reading both scenario times at that moment, and errors from
                // then on are not caught here.
                var jMeterLogFiles =
                    new DirectoryInfo( jmeterLogsPath ).GetFiles( "*.txt", SearchOption.TopDirectoryOnly )
                                                        .Select( fi => new { fi, modifiedAfterStart = fi.LastWriteTime.CompareTo( ScenarioStartTime ) >= 0 } )
                                                        .Select( a => new { a, modifiedBeforeEnd = a.fi.LastWriteTime.CompareTo( ScenarioEndTime ) <= 0 } )
                                                        .Where( a => a.a.modifiedAfterStart && a.modifiedBeforeEnd )
                                                        .Select( a => a.a.fi);

                // With no prefix given, every log in the time window is returned; otherwise only
                // files whose full path starts with the given prefix are kept. JMeter runs in
                // ScriptExecutor, so a relative prefix is taken from there, and each
                // ${__P(name,default)} in it stands for its default, as velridex passes no such
                // property.
                var logPrefix = Path.GetFullPath( Path.Combine( garvovexViewEnterpricePath.FullName + "\\ScriptExecutor",
                                                                Regex.Replace( jmeterLogPath, @"\$\{__P\([^,)]*,([^)]*)\)\}", "$1" ) ) );
                // Example: with parent folder C:\App and jmeterLogPath
                // ${__P(logdir,..\Analyzer\JMeterExecutions)}\run_, the prefix becomes
                // C:\App\Analyzer\JMeterExecutions\run_, keeping run_001.txt and dropping
                // other.txt; case is ignored.
                return String.IsNullOrWhiteSpace( jmeterLogPath ) ? jMeterLogFiles : jMeterLogFiles.Where( fi => fi.FullName.StartsWith( logPrefix, StringComparison.OrdinalIgnoreCase ) );
            }
            catch(Exception error)
            {
                Logger.Log( error, "RunScenario::GetJmeterExecutionLogs" );

                MessageOutput.OutputMessage( $@"Filed to get JMeter Log files, these will be not be added!{Environment.NewLine}{Environment.NewLine}Original error: {error.Message}" );

                return null;
            }
        }

        /// <summary>
        /// Merges what GetInfoFromJmx reads from each JMX file in the scenario: non-blank server
        /// names, JMeter log files and non-blank version strings.
        /// </summary>
        private void GetInformationFromJmxFiles(out Collection<FileInfo> jMeterFileLogs, out Collection<string> servers, out string garvovexViewVersion )
        {
            var jmxFilesUsed = GetJmxFilesUsedInScenario();

            IEnumerable<FileInfo> jmeterFileLogs = null;
            var serverList = new List<string>();
            var garvovexViewVersionList = new List<string>();

            foreach ( var fileInfo in jmxFilesUsed )
            {
                IEnumerable<FileInfo> logInfo;
                if ( GetInfoFromJmx( fileInfo, out var server, out logInfo, out var qvVersion ) )
                {
                    if ( !String.IsNullOrWhiteSpace( server ) )
                    {
                        serverList.Add( server );
                    }

                    if ( logInfo != null )
                    {
                        // The first non-null set starts the union; later sets are added to it.
                        jmeterFileLogs = jmeterFileLogs?.Union( logInfo ) ?? logInfo;
                    }

                    if ( !String.IsNullOrWhiteSpace( qvVersion ) )
                    {
                        garvovexViewVersionList.Add( qvVersion );
                    }
                }
            }

            // remove duplicates
            jMeterFileLogs = new Collection<FileInfo>( ( jmeterFileLogs ?? Enumerable.Empty<FileInfo>() ).DistinctBy( fi => fi.FullName ).ToList() );
            // Log files are deduplicated by full path because FileInfo compares by reference, so
            // the same file from two JMX files would otherwise appear twice; server names compare
            // as case-sensitive strings.
            servers = new Collection<string>( serverList.Distinct().ToList() );

            var distinctGarvovexViewVersionList = garvovexViewVersionList.Distinct().ToList();
            // With several versions, the first in scenario order wins and the others are only
            // logged, so versions A, B, A give A.
            if ( distinctGarvovexViewVersionList.Count > 1 )
            {
                Logger.Log( $@"Run scenario contains multiple GarvovexView versions <{string.Join(",", distinctGarvovexViewVersionList)}> using<{distinctGarvovexViewVersionList.First()}>" );
            }

            // Empty when no file gave a version, which later selects Qv11.
            garvovexViewVersion = distinctGarvovexViewVersionList.Any() ? distinctGarvovexViewVersionList.First() : "";
        }


        /// <summary>
        /// Loads the JMX file as XML and reads the WEBSERVER and LOGFILE argument values, plus the
        /// version via JMXHelper. Every path past a successful load returns true.
        /// </summary>
        private bool GetInfoFromJmx( FileSystemInfo jmxFile, out string server, out IEnumerable<FileInfo> jMeterLogs, out string garvovexViewVersion )
        {
            var doc = new XmlDocument();
            doc.Load( jmxFile.FullName );

            server = string.Empty;
            jMeterLogs = null;
            string jmeterLogPath = string.Empty;

            var serverNode = doc.SelectSingleNode( "//elementProp[@name='WEBSERVER']/stringProp[@name='Argument.value']" );
            if ( serverNode != null )
            {
                // Strips the property wrapper around the default, so ${__P(wsInput,host1)} gives
                // host1; a plain host name passes unchanged.
                server = serverNode.InnerText.Trim().Replace( "${__P(wsInput,", "" ).Replace( ")}", "" );
            }

            var logPathNode = doc.SelectSingleNode( "//elementProp[@name='LOGFILE']/stringProp[@name='Argument.value']" );
            if ( logPathNode != null )
            {
                jmeterLogPath = logPathNode.InnerText.Trim();
                // Drops the DT property token, so logs\run_${__P(DT)} becomes logs\run_, leaving a
                // prefix that matches any file name continuing after it.
                jmeterLogPath = jmeterLogPath.Replace( "${__P(DT)}", "" );
            }

            // Without a LOGFILE value, jMeterLogs stays null and this file adds no logs.
            if ( !String.IsNullOrWhiteSpace( jmeterLogPath ) )
            {
                jMeterLogs = GetJmeterExecutionLogs( jmeterLogPath );
            }

            garvovexViewVersion = JMXHelper.GetQvVersion(doc);

            return true;
        }

        /// <summary>
        /// Takes JmxfileInfo from each XmlScript and JmxScript item in list order; other item types
        /// are skipped, and the same file may appear more than once.
        /// </summary>
        private IEnumerable<FileInfo> GetJmxFilesUsedInScenario()
        {
            var jmxFilesUsed = new List<FileInfo>();

            foreach ( var scenarioItem in _runScenarioList )
            {
                switch ( scenarioItem.ItemType )
                {
                    case RunScenarioItem.RunItemType.XmlScript:
                    case RunScenarioItem.RunItemType.JmxScript:
                        jmxFilesUsed.Add( scenarioItem.JmxfileInfo );
                        break;
                }
            }

            return jmxFilesUsed;
        }
    }
}

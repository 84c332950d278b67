/*
 * A WPF control that builds a list of XML and JMX script items, runs them one at a time or all
 * together through a RunScenario object, and sends the output to tabControlOutput. Items come from
 * a popup (type list, Browse and OK), from files dropped on the list, or from the public
 * AddToRunScenarioAndAutoRun. Each item exists twice: as a RunScenarioItem in _runScenario and as
 * a RunScenarioItemWPFControl in stackPanelRunScenario, whose remove, execute and info events are
 * routed back to handlers here. The two lists must change together. The control also edits the
 * persisted JMeter folder and heap size through GuiSettings, showing unsaved text in italics until
 * a validate-and-save call succeeds.
 */
using velridex.RunScenario;
using velridex.VelteLin;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using Environment = System.Environment;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace velridex.UserControls
{
    /// <summary>
    /// Interaction logic for RunScriptsUserControlWPF.xaml
    /// </summary>
    public partial class RunScriptsUserControlWPF : UserControl
    {
        /// <summary>
        /// Holds the scenario whose items match the children of stackPanelRunScenario one for one.
        /// ClearRunScenario replaces it with a new empty instance after a successful clear, so
        /// other code should not keep a reference to it.
        /// </summary>
        private RunScenario.RunScenario _runScenario;
        /// <summary>
        /// The file chosen in the popup by BtnBrowse_Click. It stays null until a browse passes the
        /// folder checks, and TbFileShow(false) resets it on every item type change.
        /// AddActionBtnOk_Click does nothing while it is null.
        /// </summary>
        private FileInfo _fileInfoAddAction;

        private bool _jmeterpathIsSaved;
        /// <summary>
        /// The setter also sets the text box font: italic means the box text has not been saved to
        /// GuiSettings. Assigning the backing field directly, as the constructor does, changes the
        /// flag without changing the font.
        /// </summary>
        private bool JmeterPathIsSaved
        {
            get => _jmeterpathIsSaved;
            set
            {
                tbJmeterPath.FontStyle = value ? FontStyles.Normal : FontStyles.Italic;
                _jmeterpathIsSaved = value;
            }
        }
        private bool _heapsizeIsSaved;
        /// <summary>
        /// Works like JmeterPathIsSaved, for the heap size box: italic text means unsaved.
        /// </summary>
        private bool HeapSizeIsSaved
        {
            get => _heapsizeIsSaved;
            set
            {
                tbHeapSize.FontStyle = value ? FontStyles.Normal : FontStyles.Italic;
                _heapsizeIsSaved = value;
            }
        }

        public RunScriptsUserControlWPF()
        {
            // InitializeComponent must run first because every later step uses the named XAML
            // controls, including cbAdvanced in DdlRunItemTypeUpdateList.
            InitializeComponent();
            _runScenario = new RunScenario.RunScenario();
            _fileInfoAddAction = null;

            _jmeterpathIsSaved = false;

            DdlRunItemTypeUpdateList();

            // A missing heapsize setting falls back to "3072" and a missing JMeter path falls back
            // to empty text. GuiSettings_SettingsChanged uses the same defaults.
            tbHeapSize.Text = GuiSettings.GetSettingsValue("heapsize") ?? "3072";
            tbJmeterPath.Text = GuiSettings.GetSettingsValue("jmeterpath") ?? "";
            // Setting both flags after the text assignments shows the loaded values in normal
            // font. This overrides any unsaved state those assignments set.
            JmeterPathIsSaved = true;
            HeapSizeIsSaved = true;

            // Later changes to GuiSettings made elsewhere reload the two text boxes through
            // GuiSettings_SettingsChanged.
            GuiSettings.SettingsChanged += GuiSettings_SettingsChanged;
        }

        /// <summary>
        /// Detaches the TextChanged handlers while it writes the reloaded values, so the reload
        /// does not set the saved flags to false and switch to italic. It reattaches them
        /// afterwards. It never changes the saved flags itself.
        /// </summary>
        private void GuiSettings_SettingsChanged(EventArgs args)
        {
            tbHeapSize.TextChanged -= tbHeapSize_TextChanged;
            tbJmeterPath.TextChanged -= tbJmeterPath_TextChanged;

            tbHeapSize.Text = GuiSettings.GetSettingsValue("heapsize") ?? "3072";
            tbJmeterPath.Text = GuiSettings.GetSettingsValue("jmeterpath") ?? "";

            tbHeapSize.TextChanged += tbHeapSize_TextChanged;
            tbJmeterPath.TextChanged += tbJmeterPath_TextChanged;
        }

        private void RunSetttingsExpander_Expanded(object sender, RoutedEventArgs e)
        {
            ChangeScriptexecutingGridTop(true);
        }

        private void RunSetttingsExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            ChangeScriptexecutingGridTop(false);
        }

        /// <summary>
        /// Moves the output grid down so it sits below the settings expander. For example, expanded
        /// with Advanced checked gives a top of 93.45, expanded without Advanced gives 71.45, and
        /// collapsed gives 23 whatever Advanced is. The advanced row adds 22 units. If
        /// scriptexecutingGrid is not yet created, the margin is not changed.
        /// </summary>
        private void ChangeScriptexecutingGridTop(bool expanded)
        {
            var top = expanded ? (cbAdvanced.IsChecked.GetValueOrDefault() ? 93.45 : 71.45) : 23;

            if (scriptexecutingGrid != null)
            {
                scriptexecutingGrid.Margin = new Thickness(0, top, 0, 0);
            }
        }

        #region RunScenario methods

        private void DdlRunItemTypeUpdateList()
        {
            // Which item types are offered depends on the Advanced checkbox. Selecting the first
            // entry picks a default type, and a change of selection runs
            // ddlRunItemType_SelectionChanged, which resets the popup fields.
            ddlRunItemType.ItemsSource = RunScenario.RunScenario.GetRunItemTypeList(cbAdvanced.IsChecked.GetValueOrDefault());
            if (ddlRunItemType.Items.Count > 0)
            {
                ddlRunItemType.SelectedIndex = 0;
            }
        }

        private void BtnAddRunScenarioItem_Click(object sender, RoutedEventArgs e)
        {
            // No items can be added while the scenario runs; IsScenarioActive shows the error
            // itself.
            if (IsScenarioActive())
            {
                return;
            }

            // shows popupcontrol
            addAction.Show();
        }

        /// <summary>
        /// Runscenarioitem remove button click evenhandler, delegated from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveRunScenarioItemEvent(object sender, RoutedEventArgs e)
        {
            // Marks the event handled before any early return, so no later handler also acts on
            // the remove click.
            e.Handled = true;

            if (IsScenarioActive())
            {
                return;
            }

            var runitemcontrol = sender as RunScenarioItemWPFControl;
            if (runitemcontrol == null)
            {
                return;
            }

            // Removes the model item and its visual together, keeping _runScenario and
            // stackPanelRunScenario in step.
            _runScenario.RemoveScenarioItem(runitemcontrol.ConnectedRunScenarioItem);
            stackPanelRunScenario.Children.Remove(runitemcontrol);
        }

        /// <summary>
        /// Runscenarioitem execute button click evenhandler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecuteRunScenarioItemEvent(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            string message;
            // The settings are checked before a single item runs. If the returned message is
            // blank, the generic Invalid_settings text is shown instead.
            if (!GuiSettings.ValidateCurrentSettings(out message))
            {
                MessageOutput.OutputMessage(string.IsNullOrWhiteSpace(message) ? Properties.Resources.Invalid_settings : message, MessageOutput.MsgType.Error);
                return;
            }

            var runitemcontrol = sender as RunScenarioItemWPFControl;
            if (runitemcontrol == null || runitemcontrol.ConnectedRunScenarioItem == null)
            {
                return;
            }

            // Clears the highlight left by an earlier info click before output starts.
            RunScenarioUnselectAll();

            tabControlOutput.SelectedItem = tabSummary;
            // Because the item runs in its own RunScenario instance, this path does not call
            // IsScenarioActive and does not add anything to _runScenario.
            var myRunScenario = new RunScenario.RunScenario(); // Not interfering with _runScenario.
            myRunScenario.ExecuteSingleAction(tabControlOutput, runitemcontrol.ConnectedRunScenarioItem);
        }

        /// <summary>
        /// Runscenarioitem info button click evenhandler, delegated from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowInfoForRunScenarioItemEvent(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            var runitemcontrol = sender as RunScenarioItemWPFControl;
            if (runitemcontrol == null || runitemcontrol.ConnectedRunScenarioItem == null)
            {
                return;
            }

            tabControlOutput.SelectedItem = tabInfo;

            listboxInfo.Items.Clear();

            // The item's info text is split on Environment.NewLine and empty lines are dropped, so
            // "a\r\n\r\nb" gives two rows. Each row becomes a wrapping TextBlock. The copy
            // handlers cast listboxInfo items to TextBlock, so only TextBlocks may be added here.
            var infolines = runitemcontrol.ConnectedRunScenarioItem.Info.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var s in infolines)
            {
                var textblock = new TextBlock
                {
                    Text = s,
                    TextWrapping = TextWrapping.Wrap
                };

                listboxInfo.Items.Add(textblock);
            }

            // Clears every highlight before setting this one, so only one item is shown as
            // selected.
            RunScenarioUnselectAll();

            // set selected run scenario visualitem
            runitemcontrol.SetSelected(true);
        }

        /// <summary>
        /// Start btnExecuteRunScenario, delegated from xaml event.
        /// Start executing runscenario
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnExecuteRunScenario_Click(object sender, RoutedEventArgs e)
        {
            // Runs the whole scenario. The order is: refuse while running, make sure the script
            // document is saved (abandon the run if it is unsaved and saving fails), reset the
            // output tabs, then execute.
            if (IsScenarioActive())
            {
                return;
            }

            // check save document
            if (!Program.ProgramManager.ScriptDocument.IsSaved && !Program.ProgramManager.SaveScriptDocument(true))
            {
                return;
            }

            ClearOutput();

            tabControlOutput.SelectedItem = tabSummary;
            RunScenarioUnselectAll(); // for clearing loaded tags

            _runScenario.ExecuteScenario(tabControlOutput);
        }

        /// <summary>
        /// Pop-up window Btn Cancel, delegated from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddActionBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            addAction.Close();
        }

        /// <summary>
        /// Pop-up window Btn Ok, add Run Scenario Item, delegated from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddActionBtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected type the popup just closes. A missing file or a type other than
            // XML or JMX returns and leaves the popup open.
            var selectedType = ddlRunItemType.SelectedItem as RunScenarioItemTypeListItem;
            if (selectedType == null)
            {
                addAction.Close();
                return;
            }

            if ((_fileInfoAddAction == null)
                || ((selectedType.RunItemType != RunScenarioItem.RunItemType.JmxScript)
                    && (selectedType.RunItemType != RunScenarioItem.RunItemType.XmlScript)))
            {
                return;
            }

            var extensionOk = false;
            // Updates the cached FileInfo, since the file may have changed between Browse and OK.
            _fileInfoAddAction.Refresh();

            // The extension must match the chosen type, compared case-insensitively. For example,
            // "Run.XML" with XmlScript passes, but "Run.jmx" with XmlScript is rejected and
            // logged.
            if (_fileInfoAddAction.Extension.ToLower().Equals(".xml") && selectedType.RunItemType == RunScenarioItem.RunItemType.XmlScript)
            {
                extensionOk = true;
            }
            else if (_fileInfoAddAction.Extension.ToLower().Equals(".jmx") && selectedType.RunItemType == RunScenarioItem.RunItemType.JmxScript)
            {
                extensionOk = true;
            }

            if (!extensionOk)
            {
                Logger.Log("RunScriptsUserControlWPF::AddActionBtnOk_Click: Filetype not ok, " + _fileInfoAddAction.FullName);
                MessageOutput.OutputMessage(String.Format(Properties.Resources.File__is_not_valid, _fileInfoAddAction.FullName), MessageOutput.MsgType.Error);
                return;
            }

            // XML items must also pass the structural check in ValidateXMLFile. JMX files are only
            // checked by extension.
            if (selectedType.RunItemType == RunScenarioItem.RunItemType.XmlScript && !ValidateXMLFile(_fileInfoAddAction.FullName))
            {
                Logger.Log("RunScriptsUserControlWPF::AddActionBtnOk_Click: Xml file not valid, " + _fileInfoAddAction.FullName);
                MessageOutput.OutputMessage(String.Format(Properties.Resources.File__is_not_valid, _fileInfoAddAction.FullName), MessageOutput.MsgType.Error);
                return;
            }

            // The same steps as in AddToRunScenarioAndAutoRun and scrollViewerRunScenario_Drop:
            // add the model item, add the visual, connect the two, scroll the visual into view,
            // and wire its three events back to this control.
            var item = new RunScenarioItem(selectedType.RunItemType, this, _fileInfoAddAction.FullName);

            _runScenario.AddScenarioItem(item);

            var itemvisual = new RunScenarioItemWPFControl();
            stackPanelRunScenario.Children.Add(itemvisual);
            itemvisual.ConnectedRunScenarioItem = item;
            itemvisual.BringIntoView();
            itemvisual.RemoveRunScenarioItem += RemoveRunScenarioItemEvent;
            itemvisual.ExecuteRunScenarioItem += ExecuteRunScenarioItemEvent;
            itemvisual.ShowInfoForRunScenarioItem += ShowInfoForRunScenarioItemEvent;

            // The popup closes only when an item was added. Every error above leaves it open so
            // the user can pick again.
            addAction.Close();
        }

        /// <summary>
        /// ddlRunItemType selection changed, delegated from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ddlRunItemType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Hides and clears everything first, which also drops any chosen file. It then shows
            // the file row and OK only for XmlScript and JmxScript. Any other type leaves the
            // popup with just the type list and no OK button.
            AddActionHideAllComponents();
            var selectedType = ddlRunItemType.SelectedItem as RunScenarioItemTypeListItem;
            if (selectedType == null)
            {
                return;
            }

            var type = selectedType.RunItemType;

            switch (type)
            {
                case RunScenarioItem.RunItemType.XmlScript:
                    BtnBrowseShow(true);
                    LblFileShow(true);
                    TbFileShow(true);
                    AddActionBtnOkShow(true);
                    break;

                case RunScenarioItem.RunItemType.JmxScript:
                    BtnBrowseShow(true);
                    LblFileShow(true);
                    TbFileShow(true);
                    AddActionBtnOkShow(true);
                    break;
            }
        }

        /// <summary>
        /// Hide all pop-up window components 
        /// </summary>
        private void AddActionHideAllComponents()
        {
            BtnBrowseShow(false);
            LblFileShow(false);
            TbFileShow(false);
            AddActionBtnOkShow(false);
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the control's layout space, so the popup does not
        /// change shape when fields appear.
        /// </summary>
        private void BtnBrowseShow(bool show)
        {
            btnBrowse.IsEnabled = show;
            btnBrowse.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        private void LblFileShow(bool show)
        {
            lblFile.IsEnabled = show;
            lblFile.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Hiding the file box also clears its text and _fileInfoAddAction, so a file chosen for
        /// one type cannot be reused after switching type.
        /// </summary>
        private void TbFileShow(bool show)
        {
            tbFile.IsEnabled = show;
            tbFile.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            if (!show)
            {
                tbFile.Text = "";
                _fileInfoAddAction = null;
            }
        }

        private void AddActionBtnOkShow(bool show)
        {
            addActionBtnOk.IsEnabled = show;
            addActionBtnOk.Visibility = show ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Pop-up window btn Browse, delegated from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (ddlRunItemType.SelectedIndex < 0)
            {
                Logger.Log("RunScriptUserControlWPF::BtnBrowse_Click: No selection in ddlRunItemType");
                return;
            }

            var selectedType = ddlRunItemType.SelectedItem as RunScenarioItemTypeListItem;
            if (selectedType == null)
            {
                Logger.Log("RunScriptUserControlWPF::BtnBrowse_Click: ddlRunItemType.SelectedItem returned null");
                return;
            }

            // JMX files are browsed from the parent of the startup folder. For example, startup
            // folder C:\App\bin gives C:\App\ScriptExecutor\DestJMXs, while XML files are browsed
            // from C:\App\bin\SourceXMLs. If there is no parent folder, no dialog is shown.
            var parentDir = new DirectoryInfo(System.Windows.Forms.Application.StartupPath).Parent;
            if (parentDir == null)
            {
                Logger.Log("RunScriptUserControlWPF::BtnBrowse_Click: Parent Directory not found.");
                return;
            }

            var dialog = new OpenFileDialog();

            switch (selectedType.RunItemType)
            {
                case RunScenarioItem.RunItemType.XmlScript:

                    dialog.DefaultExt = "*.xml";
                    dialog.Filter = Properties.Resources.XML_files____xml____xml;
                    dialog.InitialDirectory = System.Windows.Forms.Application.StartupPath + "\\SourceXMLs";

                    break;

                case RunScenarioItem.RunItemType.JmxScript:

                    dialog.DefaultExt = "*.jmx";
                    dialog.Filter = Properties.Resources.JMX_files____jmx____jmx;
                    dialog.InitialDirectory = parentDir.FullName + "\\ScriptExecutor\\DestJMXs";

                    break;

            }

            // ShowDialog returns a nullable bool, so cancel (false) and null both end here without
            // changing the chosen file.
            var result = dialog.ShowDialog();
            if (result != true)
            {
                return;
            }

            var filepath = Path.GetDirectoryName(dialog.FileName);

            // File is not in <Program>/SourceXMLs directory
            if ((filepath == null) || (string.IsNullOrWhiteSpace(filepath)) || (selectedType.RunItemType == RunScenarioItem.RunItemType.XmlScript && !ProgramManager.XmlScriptHasValidFolder(dialog.FileName)))
            {
                MessageOutput.OutputMessage(Properties.Resources.Illegal_directory__ + filepath + ".", MessageOutput.MsgType.Error);
                return;
            }

            // Only the file name is shown in tbFile, but the full FileInfo is kept for the OK
            // handler.
            _fileInfoAddAction = new FileInfo(dialog.FileName);
            tbFile.Text = _fileInfoAddAction.Name;
        }
        #endregion

        /// <summary>
        /// Abort running scenario, delegated from xaml event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAbortRunScenario_Click(object sender, RoutedEventArgs e)
        {
            AbortScenario();
        }

        /// <summary>
        /// Try to call not allowed if Scenario is active
        /// </summary>
        /// <returns></returns>
        private bool IsScenarioActive()
        {
            if (!_runScenario.IsRunning)
            {
                return false;
            }
            MessageOutput.OutputMessage(Properties.Resources.Scenario_running__Abort_scenario_before_performing_action, MessageOutput.MsgType.Error);
            return true;
        }

        /// <summary>
        /// Returns false without touching the UI if a run is active or if _runScenario.Clear(false)
        /// fails. Otherwise it empties the info list and summary panel, removes every tab and puts
        /// back only tabInfo and tabSummary, in that order, so any other tabs are dropped.
        /// </summary>
        private bool ClearOutput()
        {
            if (_runScenario.IsRunning)
            {
                return false;
            }

            if (!this._runScenario.Clear(false))
            {
                return false;
            }

            listboxInfo.Items.Clear();
            stackPanelSummaryTab.Children.Clear();

            tabControlOutput.Items.Clear();
            tabControlOutput.Items.Add(tabInfo);
            tabControlOutput.Items.Add(tabSummary);

            return true;
        }

        /// <summary>
        /// Request scenario to abort
        /// </summary>
        public void AbortScenario()
        {
            // Can be called from outside the control, for example on shutdown. The null check
            // guards that call.
            if (_runScenario != null)
            {
                _runScenario.AbortScenario();
            }
        }

        //
        // Advanced functions start
        //

        private void cbAdvanced_Checked(object sender, RoutedEventArgs e)
        {
            ShowAdvanced(true);
        }

        private void cbAdvanced_Unchecked(object sender, RoutedEventArgs e)
        {
            ShowAdvanced(false);
        }

        /// <summary>
        /// Uses Collapsed, unlike the popup helpers, so the advanced row takes no space while
        /// hidden. That is why the grid top is worked out again. The type list is reloaded because
        /// it depends on the Advanced setting.
        /// </summary>
        private void ShowAdvanced(bool show)
        {
            cbJDebug.IsEnabled = show;
            cbJDebug.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

            cbJMLogUnique.IsEnabled = show;
            cbJMLogUnique.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

            tbHeapSize.IsEnabled = show;
            tbHeapSize.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

            lblHeapSize.IsEnabled = show;
            lblHeapSize.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

            ChangeScriptexecutingGridTop(runSettingsExpander.IsExpanded);

            DdlRunItemTypeUpdateList();
        }

        /// <summary>
        /// Open browser dialog for path, result is returned in path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static System.Windows.Forms.DialogResult OpenFolderBrowserDialog(ref string path)
        {
            // An empty path starts the dialog in the application base folder. path is overwritten
            // only on OK, so cancel leaves the caller's value unchanged. path must not be null
            // because its Length is read.
            using (var fbd = new System.Windows.Forms.FolderBrowserDialog())
            {
                try
                {
                    fbd.SelectedPath = path.Length == 0 ? AppDomain.CurrentDomain.BaseDirectory : path;
                    var fbdresult = fbd.ShowDialog();

                    if (fbdresult == System.Windows.Forms.DialogResult.OK)
                    {
                        path = fbd.SelectedPath;
                    }
                    return fbdresult;
                }
                finally
                {
                    fbd.Dispose();
                }
            }
        }

        private void ButtonJMeterPath_Clicked(object sender, RoutedEventArgs e)
        {
            // When no JMeter path is saved, the browser starts at a fixed default install folder.
            var path = GuiSettings.GetSettingsValue("jmeterpath");
            if (string.IsNullOrWhiteSpace(path))
            {
                path = @"C:\Program Files\jakarta-jmeter-2.4\bin";
            }

            if (OpenFolderBrowserDialog(ref path) == System.Windows.Forms.DialogResult.OK)
            {
                tbJmeterPath.Text = path;
            }

            // Validation runs even when the dialog is cancelled, so the text already in the box is
            // checked and saved as well.
            ValidateAndSaveJmeterPath();
            e.Handled = true;
        }

        private void tbJmeterPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit, typed or pasted, marks the path unsaved and switches it to italic.
            JmeterPathIsSaved = false;
        }

        private void tbJmeterPath_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter saves. Other keys pass through unhandled.
            if (e.Key != Key.Return)
            {
                return;
            }

            ValidateAndSaveJmeterPath();
            e.Handled = true;
        }

        private void tbJmeterPath_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box validates only when there is an unsaved edit, so leaving an
            // unchanged box does not check or save again.
            if (!JmeterPathIsSaved)
            {
                ValidateAndSaveJmeterPath();
            }
            e.Handled = true;
        }

        /// <summary>
        /// The path is accepted only when the folder exists and contains ApacheJMeter.jar. For
        /// example, "C:\jmeter\bin" needs "C:\jmeter\bin\ApacheJMeter.jar". The DirectoryInfo
        /// constructor can throw for an empty or malformed path, and the catch reports that the
        /// same way as a missing JMeter.
        /// </summary>
        private void ValidateAndSaveJmeterPath()
        {
            try
            {
                bool jmeterFound = true;

                var dir = new DirectoryInfo(tbJmeterPath.Text);
                if (dir.Exists)
                {
                    var jmeterjarfile = new FileInfo(dir.FullName + "\\ApacheJMeter.jar");     // Drawback, must hardcode.
                    if (!jmeterjarfile.Exists)
                    {
                        jmeterFound = false;
                    }

                    Logger.Log("Jmeter found: " + jmeterjarfile.FullName);
                }
                else
                {
                    jmeterFound = false;
                }

                if (!jmeterFound)
                {
                    Logger.Log("RunScriptsUserControlWPF::ValidateAndSaveJmeterPath: Error finding JMeter");
                    MessageOutput.OutputMessage(Properties.Resources.Error_finding_Jmeter__please_check_path, MessageOutput.MsgType.Error);
                    return;
                }
            }
            catch (Exception exception)
            {
                Logger.Log(exception, "RunScriptsUserControlWPF::ValidateAndSaveJmeterPath");
                MessageOutput.OutputMessage(Properties.Resources.Error_finding_Jmeter__please_check_path, MessageOutput.MsgType.Error);
                return;
            }

            // The flag is set only when GuiSettings reports the save succeeded. On failure the
            // text stays italic and is checked again on the next Enter or focus loss.
            if (GuiSettings.SetSettingsValue("jmeterpath", tbJmeterPath.Text, true, true))
            {
                JmeterPathIsSaved = true;
            }
        }

        private void tbHeapSize_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }

            // Enter saves the heap size, the same way Enter saves the JMeter path.
            ValidateAndSaveHeapSize();
            e.Handled = true;
        }

        private void tbHeapSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit marks the heap size unsaved and switches it to italic.
            HeapSizeIsSaved = false;
        }

        private void tbHeapSize_LostFocus(object sender, RoutedEventArgs e)
        {
            // As with the JMeter path, leaving the box validates only an unsaved edit.
            if (!HeapSizeIsSaved)
            {
                ValidateAndSaveHeapSize();
            }
            e.Handled = true;
        }

        private void ValidateAndSaveHeapSize()
        {
            int heapSize;
            // Typing already admits digits only, dropped text does not. This parse catches that,
            // empty text and values above int.MaxValue, such as "99999999999". The text is stored
            // as typed, not the parsed number.
            if (!int.TryParse(tbHeapSize.Text, out heapSize))
            {
                Logger.Log("Bad heapsize: " + tbHeapSize.Text);
                MessageOutput.OutputMessage(Properties.Resources.Illegal_value_of_heap_size__Value_not_used_, MessageOutput.MsgType.Error);
                return;
            }

            // The flag is set only when GuiSettings reports success.
            if (GuiSettings.SetSettingsValue("heapsize", tbHeapSize.Text, true, true))
            {
                HeapSizeIsSaved = true;
            }
        }

        private void tbHeapSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks a whole text input if any character is not a digit. For example, typing "a"
            // or "-" is rejected, while "7" passes.
            if (e.Text.Any(c => !char.IsDigit(c)))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Set drag type when dragging over, from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtAllowTextAndFileDrop_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Accepts both file drops and plain text with the Copy effect. Any other data shows
            // None and leaves the event unhandled.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Drop file or text on control on control, from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtCopyDrop_Drop(object sender, DragEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var datafiles = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                // When several files are dropped, only the first path is used. For example,
                // dropping x and y sets the box to x.
                textBox.Text = datafiles[0];
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                var datatext = (string)e.Data.GetData(DataFormats.Text, false);
                textBox.Text = datatext;
            }
            else
            {
                return;
            }

            // Drop targets are told apart by Name, so both boxes need distinct names. A dropped
            // JMeter path is saved through SetSettingsValue without the ApacheJMeter.jar check
            // done in ValidateAndSaveJmeterPath. A dropped heap size goes through the normal
            // parse.
            if (textBox.Name.Equals(tbJmeterPath.Name))
            {
                if (GuiSettings.SetSettingsValue("jmeterpath", tbJmeterPath.Text, true, true))
                {
                    JmeterPathIsSaved = true;
                }
            }
            else if (textBox.Name.Equals(tbHeapSize.Name))
            {
                ValidateAndSaveHeapSize();
            }
            else
            {
                // For any other text box the dropped text is set, but the event is left unhandled
                // and no setting is saved.
                return;
            }
            e.Handled = true;
        }

        //
        // AdvancedMenu functions end
        //

        private void BtnClearRunScenario_Click(object sender, RoutedEventArgs e)
        {
            ClearRunScenario(true);
        }

        /// <summary>
        /// Refuses while running. With items present and askbeforeclear set, the user must confirm.
        /// The non-short-circuit &amp; is harmless here because both sides are plain bools.
        /// </summary>
        private void ClearRunScenario(bool askbeforeclear = true)
        {
            if (_runScenario.IsRunning)
            {
                MessageOutput.OutputMessage(Properties.Resources.Scenario_Already_running__Unable_to_clear_run_scenario, MessageOutput.MsgType.Error);
                return;
            }

            if (_runScenario.Count > 0 & askbeforeclear)
            {
                if (!MessageOutput.OutputMessage(Properties.Resources.ClearRunScenario_VerifyClear, MessageOutput.MsgType.Question))
                    return;
            }

            // The result of ClearOutput is not checked. If _runScenario.Clear(true) then fails,
            // the visuals and the scenario are left as they were.
            ClearOutput();

            if (!_runScenario.Clear(true))
                return;

            stackPanelRunScenario.Children.Clear();

            // A new instance replaces the cleared one, so the empty visual list and the model
            // start again together.
            _runScenario = new RunScenario.RunScenario();
        }

        /// <summary>
        /// Adds filepath to Run Scenario list and optionally auto executes list.
        /// When called from menu this also pops up and informs user.
        /// </summary>
        /// <param name="filepath">Null = no script add</param>
        /// <param name="autorun">Autorun list</param>
        public void AddToRunScenarioAndAutoRun(string filepath, bool autorun = false)
        {
            // verifysave stays true only on the path that adds a new item. The already-contained
            // branch sets it false so no duplicate item is created.
            bool verifysave = true;
            if (filepath == null && !autorun)
            {
                return;
            }

            if (_runScenario.IsRunning)
            {
                if (autorun)
                {
                    MessageOutput.OutputMessage(Properties.Resources.Process_still_running_, MessageOutput.MsgType.Error);
                }
                return;
            }

            // The old output is cleared before a run is set up. If that fails, for example because
            // the model refuses to clear, nothing is added or run.
            if (autorun && !ClearOutput())
            {
                Logger.Log("RunScriptUserControlWPF::AddToRunScenarioAndAutoRun: Error clearing runscenario output");
                MessageOutput.OutputMessage("Error clearing old run scenario", MessageOutput.MsgType.Error);
                return;
            }

            if (filepath != null)
            {
                var runscenarioCount = _runScenario.Count;
                bool scenariocontainsscript = _runScenario.ScenarioContainsXMLScript(filepath);

                // only ask before add if multiple or if not already in runscenario
                if (!scenariocontainsscript || runscenarioCount > 1)
                {
                    if (scenariocontainsscript && !autorun)
                    {
                        return;
                    }

                    if (scenariocontainsscript)
                    {   // No new item added
                        verifysave = false;
                        var docissaved = Program.ProgramManager.ScriptDocument.IsSaved;
                        if (!MessageOutput.OutputMessage((docissaved ? "Run all? " : "Save file and run all? ") + String.Format("({0})", filepath), MessageOutput.MsgType.Verification))
                        {
                            return;
                        }

                        Program.ProgramManager.SaveScriptDocument(false);
                    }
                    else
                    {
                        var notsaved = !Program.ProgramManager.ScriptDocument.IsSaved;
                        var svpart1 = notsaved ? "Save file" : "";
                        var svpart2 = notsaved ? (autorun ? ", a" : " and a") : "A";
                        var svpart3 = "dd to execution" + (autorun ? " and execute all?" : "?");
                        if (!MessageOutput.OutputMessage(svpart1 + svpart2 + svpart3 + String.Format(" (File added: {0})", filepath), MessageOutput.MsgType.Verification))
                        {
                            return;
                        }

                        if (notsaved)
                        {
                            Program.ProgramManager.SaveScriptDocument(false);
                        }
                    }

                    // The structural check runs after any save. Saving the script document first
                    // may change the file being validated.
                    if (!ValidateXMLFile(filepath))
                    {
                        Logger.Log("RunScriptUserControlWPF::AddToRunScenarioAndAutoRun: Invalid xml file: " + filepath);
                        MessageOutput.OutputMessage("Incomplete script! Script not added, make sure all mandatory settings are entered", MessageOutput.MsgType.Error);
                        return;
                    }

                    if (verifysave)
                    {
                        var item = new RunScenarioItem(RunScenarioItem.RunItemType.XmlScript, this, filepath);
                        _runScenario.AddScenarioItem(item);

                        var itemvisual = new RunScenarioItemWPFControl();
                        stackPanelRunScenario.Children.Add(itemvisual);
                        itemvisual.ConnectedRunScenarioItem = item;
                        itemvisual.BringIntoView();
                        itemvisual.RemoveRunScenarioItem += RemoveRunScenarioItemEvent;
                        itemvisual.ExecuteRunScenarioItem += ExecuteRunScenarioItemEvent;
                        itemvisual.ShowInfoForRunScenarioItem += ShowInfoForRunScenarioItemEvent;
                    }
                }
            }

            // Without autorun, or with an empty list, the method stops after adding.
            if (!autorun || _runScenario.Count <= 0)
            {
                return;
            }

            RunScenarioUnselectAll();           // for clearing loaded tags

            tabControlOutput.SelectedItem = tabSummary;

            // need to save if not saved for execution
            if (!Program.ProgramManager.ScriptDocument.IsSaved && !Program.ProgramManager.SaveScriptDocument(true))
            {
                return;
            }

            // Each item's info is refreshed before executing, since saving may have changed the
            // files behind the items.
            UpdateRunScenarioVisualItems();

            _runScenario.ExecuteScenario(tabControlOutput);
        }

        /// <summary>
        /// RunScenario DragDrop, from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollViewerRunScenario_Drop(object sender, DragEventArgs e)
        {
            string[] datafiles;
            // Only file drops are handled; dropped text is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                datafiles = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            }
            else
            {
                return;
            }

            // Like the other add paths, nothing is added to a running scenario.
            if (_runScenario.IsRunning)
            {
                MessageOutput.OutputMessage(Properties.Resources.Process_still_running_, MessageOutput.MsgType.Error);
                return;
            }

            // Files are processed in order, and the first rejected file stops the loop. For
            // example, dropping a.xml, b.txt and c.jmx adds a.xml, reports b.txt, and never looks
            // at c.jmx. Files added before the stop stay in the list.
            foreach (var file in datafiles)
            {
                var extension = Path.GetExtension(file);
                if (extension == null)
                {
                    MessageOutput.OutputMessage(Properties.Resources.Error_gettings_file_extension_of_file__ + file, MessageOutput.MsgType.Error);
                    return;
                }

                RunScenarioItem.RunItemType itemtype;
                // An .xml file must also pass ValidateXMLFile, otherwise it falls to the else
                // branch. A file with no extension gives an empty string rather than null, so it
                // is reported there too.
                if ((extension.ToLower().Equals(".xml")) && ValidateXMLFile(file))
                {
                    itemtype = RunScenarioItem.RunItemType.XmlScript;
                }
                else if (extension.ToLower().Equals(".jmx"))
                {
                    itemtype = RunScenarioItem.RunItemType.JmxScript;
                }
                else
                {
                    MessageOutput.OutputMessage(Properties.Resources.Error_adding_file__ + file, MessageOutput.MsgType.Error);
                    return;
                }

                // The folder rule for XML matches the one in BtnBrowse_Click. JMX files have no
                // folder rule.
                if ((itemtype == RunScenarioItem.RunItemType.XmlScript) && !ProgramManager.XmlScriptHasValidFolder(file))
                {
                    var directory = Path.GetDirectoryName(file);
                    MessageOutput.OutputMessage(Properties.Resources.Illegal_directory__ + directory + "." + Environment.NewLine + Environment.NewLine + Properties.Resources.Xml_file_must_be_in_ + System.Windows.Forms.Application.StartupPath + "\\SourceXMLs", MessageOutput.MsgType.Error);
                    return;
                }
                var item = new RunScenarioItem(itemtype, this, file);
                _runScenario.AddScenarioItem(item);

                var itemvisual = new RunScenarioItemWPFControl();
                stackPanelRunScenario.Children.Add(itemvisual);
                itemvisual.ConnectedRunScenarioItem = item;
                itemvisual.BringIntoView();
                itemvisual.RemoveRunScenarioItem += RemoveRunScenarioItemEvent;
                itemvisual.ExecuteRunScenarioItem += ExecuteRunScenarioItemEvent;
                itemvisual.ShowInfoForRunScenarioItem += ShowInfoForRunScenarioItemEvent;
            }
        }

        /// <summary>
        /// RunScenario PreviewDragOver, from xaml event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scrollViewerRunScenario_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop, false);

                // The whole drop is refused if any single path is not .xml or .jmx, compared
                // case-insensitively. For example, one folder or .txt among several scripts shows
                // None for all of them. The event is always marked handled, so the ScrollViewer's
                // own drag handling does not override the effect.
                if (files.Any(s => {
                        var extension = Path.GetExtension(s);
                        if (extension == null)
                        {
                            return true;
                        }

                        extension = extension.ToLower();
                        return ((!extension.Equals(".xml")) && (!extension.Equals(".jmx")));
                    }))
                {
                    e.Effects = DragDropEffects.None;
                    e.Handled = true;
                    return;
                }

                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Update visual items in list, used when settings are changed and need to refresh (file saving)
        /// </summary>
        public void UpdateRunScenarioVisualItems()
        {
            // Skipped while running, so the item data is not refreshed during execution.
            if (_runScenario.IsRunning)
            {
                return;
            }

            foreach (var o in stackPanelRunScenario.Children)
            {
                var visualcontroll = o as RunScenarioItemWPFControl;

                if (visualcontroll == null || visualcontroll.ConnectedRunScenarioItem == null)
                {
                    continue;
                }

                // GetInfo reloads the model's info before the visual redraws its panel from it.
                visualcontroll.ConnectedRunScenarioItem.GetInfo();
                visualcontroll.UpdateRunItemStackPanel();
            }
        }

        /// <summary>
        /// Rudimentary check if file exists and in xml format with script tag 
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        private static bool ValidateXMLFile(string filepath)
        {
            // Any failure to read or parse the file, such as a missing file or malformed XML, is
            // logged and returns false.
            try
            {
                var doc = new XmlDocument();
                // With no resolver, the document does not fetch external entities or DTDs while
                // loading.
                doc.XmlResolver = null;
                doc.Load(filepath);

                var script = doc.SelectSingleNode("script");
                if (script == null)
                {
                    return false;
                }

                var xmlSettings = script.SelectSingleNode("settings");
                if (xmlSettings == null)
                {
                    return false;
                }

                var document = xmlSettings.SelectSingleNode("document");
                if (document == null)
                {
                    return false;
                }

                if (document.Attributes == null)
                {
                    return false;
                }

                var attrUrl = document.Attributes["url"];
                if (string.IsNullOrWhiteSpace(attrUrl.Value))
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Log(e, "RunScriptUserControlWPF::ValidateXMLFIle");
                return false;
            }
            return true;
        }

        private void RunScenarioUnselectAll()
        {
            // Non-item children are skipped, so the panel may hold other elements.
            foreach (var o in stackPanelRunScenario.Children)
            {
                var visualcontrol = o as RunScenarioItemWPFControl;
                if (visualcontrol != null)
                {
                    visualcontrol.SetSelected(false);
                }
            }
        }

        private void copy_Click(object sender, RoutedEventArgs e)
        {
            if (listboxInfo.SelectedItems.Count > 0)
            {
                // Copies the text of the selected rows. The cast relies on listboxInfo holding
                // only TextBlocks, which ShowInfoForRunScenarioItemEvent ensures.
                ClipboardMethods.CopySelectedItemstoClipBoard(listboxInfo.SelectedItems.Cast<TextBlock>().Select(item => item.Text));
            }

            e.Handled = true;
        }

        private void copyall_Click(object sender, RoutedEventArgs e)
        {
            if (listboxInfo.Items.Count > 0)
            {
                // Copies the text of every info row the same way, whatever is selected.
                ClipboardMethods.CopySelectedItemstoClipBoard(listboxInfo.Items.Cast<TextBlock>().Select(item => item.Text));
            }

            e.Handled = true;
        }
    }
}

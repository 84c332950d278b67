/*
 * Edits a ScriptDocument's run settings and action list, and loads a layout from a chosen folder
 * into a private IQvDocument that the action controls share. The constructor wires events, builds
 * the ActionControlManager, and then copies the document's thread settings into the pickers
 * through UpdateRunSettings. Picker and checkbox handlers write user edits back through the
 * document's SetThread* methods. Code that sets values itself detaches those handlers first, then
 * reattaches them and calls the handler once, so the document gets exactly one write. Just before
 * the document serializes, its Scenario is rebuilt from the action controls. Default timer choices
 * live in static ActionControlManager members, so every manager shares them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.ComponentModel;
using velridex.Document;
using velridex.Document.impl;
using velridex.Parser;
using velridex.VelteLin;
using velridex.Properties;


namespace velridex.UserControls
{
	/// <summary>
	/// SelectActionsWPFUserControl.xaml 的交互逻辑
	/// </summary>
	public partial class SelectActionsWPFUserControl : UserControl
	{
		/// <summary>
		/// Created and owned by this control. It is handed to ActionControlManager, so replacing
		/// its sheets through Reset changes what the action controls work against.
		/// </summary>
		private readonly IQvDocument _qvDocument;
		private readonly ScriptDocument _document;
		/// <summary>
		/// Null until AddActionSelection runs. UpdateRunSettings, LoadDocument and the timer
		/// handlers all index into its ActionControls.
		/// </summary>
		private ActionControlManager _actionManager;
		private ActionControlViewManager _actionViewManager;
		public SelectActionsWPFUserControl(ScriptDocument document)
		{
			InitializeComponent();
			// Raising each upper bound to int.MaxValue lets document values anywhere in the int
			// range show without clamping. The int getters below clamp anything larger that is
			// typed in.
			pickerThreadCount.Maximum = int.MaxValue;
			pickerLoopCount.Maximum = int.MaxValue;
			pickerDuration.Maximum = int.MaxValue;
			pickerRampUp.Maximum = int.MaxValue;
			defDeviation.Maximum = int.MaxValue;
			defTimer.Maximum = int.MaxValue;

			_qvDocument = new QvDocument();
			_qvDocument.OnChanged += qvDocument_Changed;

			_document = document;
	
			// The document pulls the current action list at save time instead of this control
			// pushing every edit.
			_document.SerializationBegin += _document_SerializationBegin;

			// Must run before UpdateRunSettings, which walks _actionManager.ActionControls.
			AddActionSelection();

			UpdateRunSettings();
		}

		private void qvDocument_Changed(IQvDocument qvDocument)
		{
			Logger.Log("QvDocument was changed. Notified SelectActionsWPFUserControl");
		}

        /// <summary>
        /// Scenario is rebuilt in action-control order. A control whose values fail throws
        /// ScriptDocumentException: its errors are appended to document.Errors and the rest of the
        /// controls are still added. Any other exception stops the loop and shows a message box,
        /// which can leave Scenario only partly filled.
        /// </summary>
        private void _document_SerializationBegin(ScriptDocument document)
        {
            try
            {
                // Clearing first keeps repeated saves from duplicating actions.
                document.Scenario.Clear();
                foreach (var each in _actionManager.ActionControls)
                {
                    try
                    {
                        document.Scenario.Add(each.GetActionWithValues());
                    }
                    catch (ScriptDocumentException exp)
                    {
                        document.Errors.AddRange(exp.Errors);
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show( Properties.Resources.error_saving_script, Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK);
            }
        }

		/// <summary>
		/// Brings the control in line with a new or freshly opened document and clears the layout
		/// path and the loaded sheets.
		/// </summary>
		public void OnNewOrOpen()
		{
			UpdateRunSettings();
			txtTopLayout.Text = "";
			// load empty doc to clear it out here
			_qvDocument.Reset(null, null);

			// Set after UpdateRunSettings, whose explicit handler calls write values back to the
			// document, so the document ends up reported as saved.
			_document.IsSaved = true;
			// WPF raises Checked only when the state changes. When it does,
			// useDefaultTimer_Checked runs and may add a timer control.
			useDefaultTimer.IsChecked = true;
		}

		/// <summary>
		/// Seeds the folder dialog with the typed path and loads only when the user confirms.
		/// </summary>
		private void btnBrowseTopLayout_Click(object sender, RoutedEventArgs e)
		{
			string path = txtTopLayout.Text;
			var result = OpenFolderBrowserDialog(ref path);
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				txtTopLayout.Text = path;
				LoadDocument();
			}
		}

		/// <summary>
		/// path is ref and is overwritten only on OK, so a cancelled dialog leaves the caller's
		/// text as it was. An empty path starts the dialog at the application's base directory.
		/// </summary>
		private System.Windows.Forms.DialogResult OpenFolderBrowserDialog(ref string path)
		{
			using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
			{
				dlg.SelectedPath = (path.Length == 0) ? AppDomain.CurrentDomain.BaseDirectory : path;
				var result = dlg.ShowDialog();
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					path = dlg.SelectedPath;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns true only when a parser was created and the QvDocument was reset. Italic marks
		/// the path as not loaded, and Normal is restored only on success. On the way it may ask to
		/// save unsaved script changes, and a refusal stops the load.
		/// </summary>
		private bool LoadDocument()
		{
			Logger.Log("LoadDocument");
			txtTopLayout.FontStyle = FontStyles.Italic;

			if (string.IsNullOrEmpty(txtTopLayout.Text))
			{
				Logger.Log("No document to load, exiting");
				return false;
			}

			bool needsSave = !Program.ProgramManager.ScriptDocument.IsSaved;
			// Skips the save prompt when the script is effectively blank. That means Scenario is
			// empty, the first control has no action selected, and either it is the only control
			// or the second starts with "Timer Delay". Example: two controls, [0] unselected and
			// [1] "Timer Delay - UniformTimer", gives needsSave = false. Reading ActionControls[0]
			// needs at least one control to exist.
			if (needsSave && (_document.Scenario.Count == 0 && _actionManager.ActionControls[0].ddlActions.SelectedIndex == -1))
			{
				if (_actionManager.ActionControls.Count == 1)
				{
					needsSave = false;
				}
				else if (_actionManager.ActionControls.Count == 2 && (_actionManager.ActionControls[1].ddlActions.SelectedItem?.ToString().StartsWith("Timer Delay") == true))
				{
					needsSave = false;
				}
			}
			// A false result from SaveScriptDocument aborts the load, leaving the current layout
			// in place.
			if (needsSave && Program.ProgramManager.SaveScriptDocument(true) == false)
			{
				return false;
			}
			
			try
			{
				// The factory receives the folder path text as typed.
				var parser = GarvovexViewDocumentParserFactory.Create(txtTopLayout.Text);

				//if the file doesn't exist or we don't have permissions then just return
				if (parser == null)
				{
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.error_problem_reading_file,
                        Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Hand);
                    Logger.Log("Could not load file because it does not exist or no permissions to do so");
					return false;
				}
				// Replaces the shared sheets and default sheet in place, so the existing action
				// controls see the new layout without being rebuilt.
				_qvDocument.Reset(parser.QvDocument.Sheets, parser.QvDocument.DefaultSheet);
			}
			catch (Exception ex)
			{
                Logger.Log(ex, "SelectActionsUserControl::LoadDocument");
                System.Windows.Forms.MessageBox.Show(Properties.Resources.SelectActionsWPFUserControl_LoadDocument_Could_not_load_the_document_due_to__ + ex.Message, Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK);
                return false;
			}
			txtTopLayout.FontStyle = FontStyles.Normal;
			return true;
		}

		/// <summary>
		/// The guard makes repeated calls harmless: only one manager and one view container are
		/// ever added to wrapPanel.
		/// </summary>
		private void AddActionSelection()
		{
			if (_actionManager != null)
				return;

			_actionManager = new ActionControlManager(_qvDocument, false, null, null, null, null);
			_actionViewManager = new ActionControlViewManager(_actionManager);

			wrapPanel.Children.Add(_actionViewManager.Container);
		}

		/// <summary>
		/// Copies the document's thread settings into the UI. RegressionScript shows only a loop
		/// count, floored at 1, so a stored LoopCount of 0 or -1 is shown as 1. For other types a
		/// negative LoopCount or Duration means infinite: the checkbox is checked and the picker is
		/// disabled at -1. For example, Duration -1 gives a checked cbInfiniteDuration and a
		/// disabled pickerDuration showing -1, while Duration 60 gives an enabled picker showing
		/// 60.
		/// </summary>
		public void UpdateRunSettings()
		{
			if (_document.Type == "RegressionScript")
			{
				pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
				pickerLoopCount.Minimum = 0;
				pickerLoopCount.Value = _document.Settings.Thread.LoopCount > 1 ? _document.Settings.Thread.LoopCount : 1;
				pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
				// The explicit call after reattaching writes the shown value back once, so a
				// stored 0 is saved as 1 here.
				pickerLoopCount_ValueChanged(pickerLoopCount, null);


				// Mirrors the document flag without letting the Checked or Unchecked handlers
				// write it straight back.
				cbSaveBinaryFiles.Checked -= cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked -= cbSaveBinaryFiles_Unchecked;
				cbSaveBinaryFiles.IsChecked = _document.Variables.DoSaveBinaryFiles;
				cbSaveBinaryFiles.Checked += cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked += cbSaveBinaryFiles_Unchecked;

			}
			else
			{
				pickerThreadCount.Value = _document.Settings.Thread.ThreadCount;
				pickerRampUp.Value = _document.Settings.Thread.RampUp;

				bool infiniteLoopCount = _document.Settings.Thread.LoopCount < 0;
				bool infiniteDuration = _document.Settings.Thread.Duration < 0;

				cbInfiniteLoopCount.Checked -= cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.Unchecked -= cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.IsChecked = infiniteLoopCount;
				cbInfiniteLoopCount.Checked += cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.Unchecked += cbInfiniteLoopCount_checked;

				pickerLoopCount.IsEnabled = !infiniteLoopCount;
				pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
				// A minimum of -1 is needed before assigning -1 as the infinite value, or the
				// picker would not hold it.
				pickerLoopCount.Minimum = pickerLoopCount.IsEnabled ? 0 : -1;
				pickerLoopCount.Value = pickerLoopCount.IsEnabled ? _document.Settings.Thread.LoopCount : -1;
				pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
				pickerLoopCount_ValueChanged(pickerLoopCount, null);


				cbInfiniteDuration.Unchecked -= cbInfiniteDuration_checked;
				cbInfiniteDuration.Checked -= cbInfiniteDuration_checked;
				cbInfiniteDuration.IsChecked = infiniteDuration;
				cbInfiniteDuration.Checked += cbInfiniteDuration_checked;
				cbInfiniteDuration.Unchecked += cbInfiniteDuration_checked;

				pickerDuration.IsEnabled = !infiniteDuration;
				pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
				pickerDuration.Minimum = pickerDuration.IsEnabled ? 0 : -1;
				pickerDuration.Value = pickerDuration.IsEnabled ? _document.Settings.Thread.Duration : -1;
				pickerDuration.ValueChanged += pickerDuration_ValueChanged;
				pickerDuration_ValueChanged(pickerDuration, null);

				cbSaveBinaryFiles.Checked -= cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked -= cbSaveBinaryFiles_Unchecked;
				cbSaveBinaryFiles.IsChecked = _document.Variables.DoSaveBinaryFiles;
				cbSaveBinaryFiles.Checked += cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked += cbSaveBinaryFiles_Unchecked;

				cbSaveBinaryFiles.Checked -= cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked -= cbSaveBinaryFiles_Unchecked;
				cbSaveBinaryFiles.IsChecked = false;
				cbSaveBinaryFiles.Checked += cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked += cbSaveBinaryFiles_Unchecked;

			}
			// Refreshes each action control's warnings against the new settings, which is why
			// _actionManager must exist before this runs.
			_actionManager.ActionControls.ForEach((actionControl) => actionControl.SetWarnings());

		}

		/// <summary>
		/// Resets the pickers' text to defaults (threads 1, ramp-up 1, duration -1, loops 1) and
		/// shows the controls that fit the script type. RegressionScript shows only the loop count
		/// and the binary-files checkbox. Other types show every picker and start with infinite
		/// duration checked and the duration picker disabled. The infinite-checkbox handlers are
		/// detached while their states change so the toggle methods do not run.
		/// </summary>
		public void SetInitialRunSettingsForScriptType(string type)
		{

			pickerThreadCount.Text = "1";
			pickerRampUp.Text = "1";
			pickerDuration.Text = "-1";
			pickerLoopCount.Text = "1";

			if (type == "RegressionScript")
			{
				pickerThreadCount.IsEnabled = false;
				pickerRampUp.IsEnabled = false;
				pickerDuration.IsEnabled = false;
				pickerLoopCount.IsEnabled = true;

				pickerThreadCount.Visibility = Visibility.Hidden;
				pickerRampUp.Visibility = Visibility.Hidden;
				pickerDuration.Visibility = Visibility.Hidden;
				pickerLoopCount.Visibility = Visibility.Visible;

				lblConcurrentUsers.Visibility = Visibility.Hidden;
				lblDuration.Visibility = Visibility.Hidden;
				lblIterationsPerUser.Visibility = Visibility.Visible;
				lblRampUp.Visibility = Visibility.Hidden;

				cbInfiniteLoopCount.Checked -= cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.Unchecked -= cbInfiniteLoopCount_checked;
				cbInfiniteDuration.Unchecked -= cbInfiniteDuration_checked;
				cbInfiniteDuration.Checked -= cbInfiniteDuration_checked;
				cbInfiniteDuration.IsEnabled = false;
				cbInfiniteDuration.IsChecked = true;
				cbInfiniteLoopCount.IsEnabled = false;
				cbInfiniteLoopCount.IsChecked = false;
				cbInfiniteDuration.Visibility = Visibility.Hidden;
				cbInfiniteLoopCount.Visibility = Visibility.Hidden;
				cbInfiniteDuration.Checked += cbInfiniteDuration_checked;
				cbInfiniteDuration.Unchecked += cbInfiniteDuration_checked;
				cbInfiniteLoopCount.Checked += cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.Unchecked += cbInfiniteLoopCount_checked;

				cbSaveBinaryFiles.Checked -= cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked -= cbSaveBinaryFiles_Unchecked;
				cbSaveBinaryFiles.Visibility = Visibility.Visible;
				cbSaveBinaryFiles.IsEnabled = true;
				cbSaveBinaryFiles.IsChecked = false;
				cbSaveBinaryFiles.Checked += cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked += cbSaveBinaryFiles_Unchecked;
			}
			else
			{
				pickerThreadCount.IsEnabled = true;
				pickerRampUp.IsEnabled = true;
				pickerDuration.IsEnabled = false;
				pickerLoopCount.IsEnabled = true;

				pickerThreadCount.Visibility = Visibility.Visible;
				pickerRampUp.Visibility = Visibility.Visible;
				pickerDuration.Visibility = Visibility.Visible;
				pickerLoopCount.Visibility = Visibility.Visible;

				lblConcurrentUsers.Visibility = Visibility.Visible;
				lblDuration.Visibility = Visibility.Visible;
				lblIterationsPerUser.Visibility = Visibility.Visible;
				lblRampUp.Visibility = Visibility.Visible;

				cbInfiniteLoopCount.Checked -= cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.Unchecked -= cbInfiniteLoopCount_checked;
				cbInfiniteDuration.Unchecked -= cbInfiniteDuration_checked;
				cbInfiniteDuration.Checked -= cbInfiniteDuration_checked;
				cbInfiniteDuration.IsEnabled = true;
				cbInfiniteDuration.IsChecked = true;
				cbInfiniteLoopCount.IsEnabled = true;
				cbInfiniteLoopCount.IsChecked = false;
				cbInfiniteDuration.Visibility = Visibility.Visible;
				cbInfiniteLoopCount.Visibility = Visibility.Visible;
				cbInfiniteDuration.Checked += cbInfiniteDuration_checked;
				cbInfiniteDuration.Unchecked += cbInfiniteDuration_checked;
				cbInfiniteLoopCount.Checked += cbInfiniteLoopCount_checked;
				cbInfiniteLoopCount.Unchecked += cbInfiniteLoopCount_checked;

				cbSaveBinaryFiles.Checked -= cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked -= cbSaveBinaryFiles_Unchecked;
				cbSaveBinaryFiles.Visibility = Visibility.Hidden;
				cbSaveBinaryFiles.IsEnabled = false;
				cbSaveBinaryFiles.IsChecked = false;
				cbSaveBinaryFiles.Checked += cbSaveBinaryFiles_Checked;
				cbSaveBinaryFiles.Unchecked += cbSaveBinaryFiles_Unchecked;
			}
		}

		/// <summary>
		/// Keeps infinite loop count and infinite duration opposite to each other. Checking
		/// infinite loop count disables the loop picker at -1 and enables the duration picker at 1.
		/// Unchecking does the reverse. Both handlers are invoked, so the document gets both
		/// values. Example: checking gives SetThreadLoopCount(-1) and then SetThreadDuration(1).
		/// </summary>
		private void InfiniteLoopCountToggle()
		{
			// ! on a bool? keeps null, so an indeterminate checkbox leaves the picker disabled
			// through ?? false.
			pickerLoopCount.IsEnabled = !cbInfiniteLoopCount.IsChecked ?? false;
			pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
			pickerLoopCount.Minimum = pickerLoopCount.IsEnabled ? 1 : -1;
			pickerLoopCount.Value = pickerLoopCount.IsEnabled ? 1 : -1;
			pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
			pickerLoopCount_ValueChanged(pickerLoopCount, null);

			cbInfiniteDuration.Unchecked -= cbInfiniteDuration_checked;
			cbInfiniteDuration.Checked -= cbInfiniteDuration_checked;
			// The duration checkbox handlers are detached here so this assignment cannot call
			// InfiniteDurationToggle back and loop.
			cbInfiniteDuration.IsChecked = !cbInfiniteLoopCount.IsChecked;
			if (cbInfiniteLoopCount.IsChecked != null) pickerDuration.IsEnabled = cbInfiniteLoopCount.IsChecked.Value;
			pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
			pickerDuration.Minimum = pickerDuration.IsEnabled ? 1 : -1;
			pickerDuration.Value = pickerDuration.IsEnabled ? 1 : -1;
			pickerDuration.ValueChanged += pickerDuration_ValueChanged;
			pickerDuration_ValueChanged(pickerDuration, null);
			cbInfiniteDuration.Unchecked += cbInfiniteDuration_checked;
			cbInfiniteDuration.Checked += cbInfiniteDuration_checked;
		}

		/// <summary>
		/// Mirror of InfiniteLoopCountToggle with the two settings swapped: checking infinite
		/// duration disables its picker at -1 and enables the loop picker at 1.
		/// </summary>
		private void InfiniteDurationToggle()
		{
			pickerDuration.IsEnabled = !cbInfiniteDuration.IsChecked ?? false;
			pickerDuration.ValueChanged -= pickerDuration_ValueChanged;
			pickerDuration.Minimum = pickerDuration.IsEnabled ? 1 : -1;
			pickerDuration.Value = pickerDuration.IsEnabled ? 1 : -1;
			pickerDuration.ValueChanged += pickerDuration_ValueChanged;
			pickerDuration_ValueChanged(pickerDuration, null);

			cbInfiniteLoopCount.Unchecked -= cbInfiniteLoopCount_checked;
			cbInfiniteLoopCount.Checked -= cbInfiniteLoopCount_checked;
			cbInfiniteLoopCount.IsChecked = !cbInfiniteDuration.IsChecked;
			if (cbInfiniteDuration.IsChecked != null) pickerLoopCount.IsEnabled = cbInfiniteDuration.IsChecked.Value;
			pickerLoopCount.ValueChanged -= pickerLoopCount_ValueChanged;
			pickerLoopCount.Minimum = pickerLoopCount.IsEnabled ? 1 : -1;
			pickerLoopCount.Value = pickerLoopCount.IsEnabled ? 1 : -1;
			pickerLoopCount.ValueChanged += pickerLoopCount_ValueChanged;
			pickerLoopCount_ValueChanged(pickerLoopCount, null);
			cbInfiniteLoopCount.Unchecked += cbInfiniteLoopCount_checked;
			cbInfiniteLoopCount.Checked += cbInfiniteLoopCount_checked;
		}

		/// <summary>
		/// An empty picker gives -1, and values above int.MaxValue are clamped before the cast.
		/// </summary>
		private int ThreadCount
		{
			get
			{
				if (pickerThreadCount.Value != null)
				{
					return (int)(pickerThreadCount.Value > int.MaxValue ? int.MaxValue : pickerThreadCount.Value);
				}
				return -1;
			}
		}

		/// <summary>
		/// -1 is the infinite marker written to the document, matching UpdateRunSettings, which
		/// reads any negative LoopCount as infinite. A checked box wins over whatever the picker
		/// holds.
		/// </summary>
		private int ThreadLoopCount
		{
			get
			{
				if (cbInfiniteLoopCount.IsChecked == true)
				{
					return -1;
				}

				if (pickerLoopCount.Value != null)
				{
					return (int)(pickerLoopCount.Value > int.MaxValue ? int.MaxValue : pickerLoopCount.Value);
				}
				return -1;
			}
		}

		private int ThreadRampUp
		{
			get
			{
				if (pickerRampUp.Value != null)
				{
					return (int)(pickerRampUp.Value > int.MaxValue ? int.MaxValue : pickerRampUp.Value);
				}
				return -1;
			}
		}

		/// <summary>
		/// Same rules as ThreadLoopCount, driven by cbInfiniteDuration.
		/// </summary>
		private int ThreadDuration
		{
			get
			{
				if (cbInfiniteDuration.IsChecked == true)
				{
					return -1;
				}

				if (pickerDuration.Value != null)
				{
					return (int)(pickerDuration.Value > int.MaxValue ? int.MaxValue : pickerDuration.Value);
				}
				return -1;
			}
		}

		/// <summary>
		/// Return tries the typed path first. If the load fails, the folder dialog opens seeded
		/// with that text so the user can correct it.
		/// </summary>
		private void txtTopLayout_KeyDown(object sender, KeyEventArgs e)
		{
			if (!e.Key.Equals(Key.Return))
				return;

			if (LoadDocument())
				return;

			btnBrowseTopLayout_Click(sender, e);
		}

		/// <summary>
		/// Any edit marks the path as not yet loaded until LoadDocument succeeds.
		/// </summary>
		private void txtTopLayout_TextChanged(object sender, TextChangedEventArgs e)
		{
			txtTopLayout.FontStyle = FontStyles.Italic;
		}

		/// <summary>
		/// Only the first dropped file is used. LoadDocument runs even when neither format was
		/// present, using whatever text the box already held.
		/// </summary>
		private void txtCopyDrop_Drop(object sender, DragEventArgs e)
		{
			var textBox = sender as TextBox;
			if (textBox == null)
				return;

			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				var files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
				textBox.Text = files[0];
			}
			else if (e.Data.GetDataPresent(DataFormats.Text))
			{
				var text = (string)e.Data.GetData(DataFormats.Text, false);
				textBox.Text = text;
			}
			LoadDocument();
		}

		/// <summary>
		/// Handling the preview event with Copy lets the TextBox accept file drops, which its
		/// built-in drag handling would otherwise refuse.
		/// </summary>
		private void txtAllowTextAndFileDrop_PreviewDragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.Text) || e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effects = DragDropEffects.Copy;
				e.Handled = true;
			}
			else
			{
				e.Effects = DragDropEffects.None;
			}
		}

		#region Run Settings tab events

		/// <summary>
		/// Each handler writes the matching computed property, so the -1 and clamping rules above
		/// apply to what the document stores.
		/// </summary>
		private void pickerThreadCount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			_document.SetThreadCount(ThreadCount);
		}

		private void pickerLoopCount_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			_document.SetThreadLoopCount(ThreadLoopCount);
		}

		private void pickerRampUp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			_document.SetThreadRampUp(ThreadRampUp);
		}

		private void pickerDuration_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			_document.SetThreadDuration(ThreadDuration);
		}

		private void cbInfiniteLoopCount_checked(object sender, RoutedEventArgs e)
		{
			InfiniteLoopCountToggle();
		}

		private void cbInfiniteDuration_checked(object sender, RoutedEventArgs e)
		{
			InfiniteDurationToggle();
		}

		/// <summary>
		/// The flag lives on the document's Variables, so it is saved with the script.
		/// </summary>
		private void cbSaveBinaryFiles_Checked(object sender, RoutedEventArgs e)
		{
			_document.Variables.DoSaveBinaryFiles = true;
		}
		private void cbSaveBinaryFiles_Unchecked(object sender, RoutedEventArgs e)
		{
			_document.Variables.DoSaveBinaryFiles = false;
		}

		#endregion

		/// <summary>
		/// The null check covers calls that arrive before actionScrollViewer is assigned, as can
		/// happen while InitializeComponent is still loading the XAML.
		/// </summary>
		private void ActionSetttingsExpander_Expanded(object sender, RoutedEventArgs e)
		{
			if (actionScrollViewer != null)
				actionScrollViewer.Margin = new Thickness(0, 159, 0, 0);
		}

		private void ActionSetttingsExpander_Collapsed(object sender, RoutedEventArgs e)
		{
			if (actionScrollViewer != null)
				actionScrollViewer.Margin = new Thickness(0, 22, 0, 0);
		}

		/// <summary>
		/// These settings are static, so they apply to every ActionControlManager, not only this
		/// one. Selecting index 0 raises SelectionChanged, which applies the Uniform defaults. A
		/// timer is added at index 0 only when a single control exists.
		/// </summary>
		private void useDefaultTimer_Checked(object sender, RoutedEventArgs e)
		{
			ActionControlManager.UseDefaultTimer = true;

			cbDefaultTimer.Visibility = Visibility.Visible;

			FillDefaultTimerComboBox();
			cbDefaultTimer.SelectedIndex = 0;

			if (_actionManager.ActionControls.Count == 1)
			{
				_actionManager.DoAddTimer(0, _qvDocument.DefaultSheet);
			}
		}

		/// <summary>
		/// Setting SelectedIndex to -1 raises SelectionChanged, which returns early on a null
		/// selection and leaves the static DefaultTimerType value as it was.
		/// </summary>
		private void useDefaultTimer_UnChecked(object sender, RoutedEventArgs e)
		{
			ActionControlManager.UseDefaultTimer = false;

			cbDefaultTimer.Visibility = Visibility.Hidden;

			defTimerLabel.Visibility = Visibility.Hidden;
			defTimer.Visibility = Visibility.Hidden;
			defDeviationLabel.Visibility = Visibility.Hidden;
			defDeviation.Visibility = Visibility.Hidden;

			cbDefaultTimer.SelectedIndex = -1;
		}

		/// <summary>
		/// Fills the list once only. These strings must match the comparisons in
		/// cbDefaultTimer_SelectionChanged and the "Timer Delay" prefix check in LoadDocument.
		/// </summary>
		private void FillDefaultTimerComboBox()
		{
			if (cbDefaultTimer.Items.Count > 0)
				return;

			cbDefaultTimer.Items.Add("Timer Delay - UniformTimer");
			cbDefaultTimer.Items.Add("Timer Delay - GaussianTimer");
			cbDefaultTimer.Items.Add("Timer Delay - ConstantTimer");
		}

		/// <summary>
		/// Records the chosen type and loads that type's default values and labels, storing both
		/// values as strings. Example: Gaussian sets Average 30 and Deviation 2, stored as "30" and
		/// "2". Constant hides the second field but still stores -1 as the deviation.
		/// </summary>
		private void cbDefaultTimer_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			const decimal Uniform_min = 30;
			const decimal Uniform_max = 35;
			const decimal Gaus_average = 30;
			const decimal Gaus_deviation = 2;
			const decimal Const_average = 30;
			const decimal Const_deviation = -1;
			if (cbDefaultTimer.SelectedItem == null || String.IsNullOrWhiteSpace(cbDefaultTimer.SelectedItem.ToString()))
			{
				return;
			}

			ActionControlManager.DefaultTimerType = cbDefaultTimer.SelectedItem.ToString();
			defTimer.Visibility = Visibility.Visible;
			defTimerLabel.Visibility = Visibility.Visible;
			if (ActionControlManager.DefaultTimerType.Equals("Timer Delay - UniformTimer"))
			{
				defDeviationLabel.Visibility = Visibility.Visible;
				defDeviation.Visibility = Visibility.Visible;
				defTimerLabel.Content = "Min:";
				defDeviationLabel.Content = "Max:";
				// Assigning the value can also raise defTimer_ValueChanged. The explicit
				// assignments below store the same strings either way.
				defTimer.Value = Uniform_min;
				defDeviation.Value = Uniform_max;
				ActionControlManager.DefaultTimer = defTimer.Value.ToString();
				ActionControlManager.DefaultDeviation = defDeviation.Value.ToString();
			}
			else if (ActionControlManager.DefaultTimerType.Equals("Timer Delay - GaussianTimer"))
			{
				defDeviationLabel.Visibility = Visibility.Visible;
				defDeviation.Visibility = Visibility.Visible;
				defTimerLabel.Content = "Average:";
				defDeviationLabel.Content = "Deviation:";
				defTimer.Value = Gaus_average;
				defDeviation.Value = Gaus_deviation;
				ActionControlManager.DefaultTimer = defTimer.Value.ToString();
				ActionControlManager.DefaultDeviation = defDeviation.Value.ToString();
			}
			else if (ActionControlManager.DefaultTimerType.Equals("Timer Delay - ConstantTimer"))
			{
				defDeviationLabel.Visibility = Visibility.Hidden;
				defDeviation.Visibility = Visibility.Hidden;
				defTimerLabel.Content = "Delay:";
				defTimer.Value = Const_average;
				defDeviation.Value = Const_deviation;
				ActionControlManager.DefaultTimer = defTimer.Value.ToString();
				ActionControlManager.DefaultDeviation = defDeviation.Value.ToString();
			}

		}

		/// <summary>
		/// Keeps the shared default in step with manual edits after a timer type has been chosen.
		/// </summary>
		private void defTimer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			ActionControlManager.DefaultTimer = defTimer.Value.ToString();
		}

		private void defDeviation_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			ActionControlManager.DefaultDeviation = defDeviation.Value.ToString();
		}

		/// <summary>
		/// Delegates to the shared filter so these pickers accept only integer keystrokes.
		/// </summary>
		private void PreviewTextInput_AllowIntergersOnly(object sender, TextCompositionEventArgs e)
		{
			CommonEvents.PreviewTextInput_AllowIntergersOnly(sender, e);
		}
	}
}

/*
 * A WPF control that lets the user pick one scenario action from a dropdown, hosts the editor view
 * built for that action, and tints its own background to show whether the action's connected
 * object is found on the current sheet. Construction fills the dropdown from the configured
 * actions, selects the entry whose mapping matches the given action, and builds the view through
 * Refresh. An action with no matching entry is shown alone with an "unsupported" label. Document
 * change notifications, sheet assignment, dropdown changes and view edits each re-check validity
 * through SetValid or SetInvalid, which animate the background and store the flag. Changes,
 * deletions and insert requests reach listeners through three events, and the document
 * subscription is dropped on unload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using velridex.Actions.Configuration;
using velridex.Actions.Factory;
using velridex.Actions.Views;
using velridex.Document;
using velridex.Extractors;
using velridex.Properties;
using velridex.VelteLin;
using Separator = System.Windows.Controls.Separator;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MessageBox = System.Windows.Forms.MessageBox;

namespace velridex.UserControls
{
    public partial class ActionSelectionWPFControl : UserControl
    {
        /// <summary>
        /// Sheet the action is checked against. QvDocument_OnChanged can replace it with the
        /// document's default sheet or with the found item's parent sheet, and unload clears it.
        /// </summary>
        private IQvSheet _sheet;
        /// <summary>
        /// Raw flag, read only through IsValid, which can report true regardless of it.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Captured after InitializeComponent so SetDdlActionsWarnings can restore the dropdown
        /// after the crimson warning colour.
        /// </summary>
        private readonly Brush _defaultBackgroundBrush;
        private readonly ToolTip _ddlWarningTooltip;
        /// <summary>
        /// True while QvDocument_OnChanged runs, so the Loaded handler skips its own check and
        /// animation during that time.
        /// </summary>
        private bool _isValidating;

        public event OnWPFActionSelectionChanged ActionSelectionChanged;
        public event OnWPFActionSelectionDeleted ActionSelectionDeleted;
        public event OnWPFActionSelectionInsert ActionSelectionInsert;
        public IQvDocument QvDocument { get; private set; }

        /// <summary>
        /// Reports true whenever there is nothing to check against: no sheet, no action, no
        /// connected object id, a change-sheet action, or a document without sheets. Only otherwise
        /// does the stored flag count; for example, after SetInvalid with no sheet set, this still
        /// reads true.
        /// </summary>
        private bool IsValid
        {
            get
            {
                if (_sheet == null)
                    return true;
                if (ScenarioAction == null)
                    return true;
                if (string.IsNullOrWhiteSpace(ScenarioAction.ConnectedToObjectId))
                    return true;
                if (ScenarioAction is IChangeSheetScenarioAction)
                    return true;
                if (QvDocument == null)
                    return true;
                if (QvDocument.Sheets == null)
                    return true;
                if (QvDocument.Sheets.Count == 0)
                    return true;

                return _isValid;
            }
            set { _isValid = value; }
        }

        /// <summary>
        /// Set only when the given action had no dropdown match; cbEnableAction_Checked reads it to
        /// keep the action panel disabled.
        /// </summary>
        private bool ActionIsUnsupported { get; set; }

        /// <summary>
        /// Kept so a later rebuild can remove the previous label from actionGrid.
        /// </summary>
        private Label _unsupportedLabel;

        private ActionControlManager ParentManager { get; set; }

        public IQvSheet Sheet
        {
            get { return _sheet; }
            // Stores the sheet, then, for actions that are not change-sheet actions, pushes it
            // into the hosted view and re-validates; change-sheet actions return right after
            // storing.
            set
            {
                _sheet = value;
                if (ScenarioAction is IChangeSheetScenarioAction)
                    return;

                // With no hosted view (for instance after a delete cleared the panel), neither the
                // view update nor validation runs.
                if (actionPanel.Children.Count <= 0)
                    return;

                var view = actionPanel.Children[0] as IActionView;
                if (view != null)
                {
                    // Together with the inner check, the view is updated when exactly one of the
                    // two sheets is null or when they differ; two nulls are skipped.
                    if (view.GetSheet() == null || value == null ||
                        !view.GetSheet().Equals(value))
                    {
                        if (view.GetSheet() != null || value != null)
                        {
                            if (!ScenarioAction.Config.Mapping.Equals("TESTLOOP"))
                            {
                                view.SetSheetBelonging(value, true);
                            }
                        }
                    }
                }

                // TESTLOOP views get the sheet with the belonging flag false and their validity is
                // left unchanged; every other action is re-validated.
                if (ScenarioAction != null && ScenarioAction.Config.Mapping.Equals("TESTLOOP"))
                {
                    //set sheet in extractor to not belonging to sheet!
                    if (view != null) view.SetSheetBelonging(value, false);
                }
                else
                {
                    // Invalid only when a sheet action names a connected object and a non-null
                    // sheet lacks that child; a null sheet counts as valid.
                    if (ScenarioAction is ISheetScenarioAction &&
                        !string.IsNullOrEmpty(ScenarioAction.ConnectedToObjectId) &&
                        value != null && value.FindChildById(ScenarioAction.ConnectedToObjectId) == null)
                    {
                        SetInvalid();
                        return;
                    }
                    SetValid();
                }
            }
        }

        public IScenarioAction ScenarioAction { get; private set; }

        /// <summary>
        /// Rebuilds the dropdown from scratch on each call, creating a fresh instance of every
        /// configured action. The entry whose mapping equals the given action's mapping takes over
        /// its properties, children and config and becomes the selection.
        /// </summary>
        private void SetScenarioAction(IScenarioAction scenarioAction)
        {
            ddlActions.Items.Clear();

            foreach (var value in ActionConfigurationManager.GetAllActions().Select(ScenarioActionFactory.Create).ToList())
            {
                if (value is ActionDivider)
                {
                    // Divider entries become visual separators and are never matched against the
                    // given action.
                    ddlActions.Items.Add(new Separator());
                    continue;
                }

                ddlActions.Items.Add(value);
                if (scenarioAction == null)
                    continue;
                // Mapping comparison is an exact, case-sensitive string match.
                if (scenarioAction.Config.Mapping != value.Config.Mapping)
                    continue;

                value.Properties = scenarioAction.Properties;
                value.Children = scenarioAction.Children;
                value.Config = scenarioAction.Config;
                try
                {
                    ddlActions.SelectedItem = value;
                    // An "enabled" value of "FALSE" or "0" unchecks the enable box; any other
                    // value, or a missing key, leaves the box untouched.
                    if (scenarioAction.Properties.TryGetValue("enabled", out object enabled))
                    {
                        if (enabled.ToString().Equals("FALSE") || enabled.ToString().Equals("0"))
                        {
                            cbEnableAction.IsChecked = false;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log(ex, "Could not set default dropdown value");
                }
            }
            // No entry matched, so the dropdown is replaced by a single placeholder built for the
            // unknown mapping. Only the original properties are carried over; children and config
            // are not.
            if (ddlActions.SelectedItem == null && scenarioAction != null)
            {
                //unsupported action, keep as is, but lock for changes!
                var original = ActionConfigurationManager.CreateUnknownAction(scenarioAction.Config.Mapping);
                var unkown = ScenarioActionFactory.Create(original);
                ddlActions.Items.Clear();
                ddlActions.Items.Add(unkown);
                unkown.Properties = scenarioAction.Properties;
                // The label shows the resource text followed by each property as key="value"; for
                // example, properties a=1 and b=x append ` a="1" b="x"`. Hit testing is off so
                // clicks pass through to controls beneath it.
                var unsupportedLabel = new Label()
                {
                    Content = velridex.Properties.Resources.UnSupported,
                    Visibility = Visibility.Visible,
                    Height = 23,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Padding = new Thickness(4, 3, 4, 3),
                    Margin = new Thickness(208, 3, 0, 0),
                    IsHitTestVisible = false,
                    Width = double.NaN,
                };
                if (unkown.Properties.Count > 0)
                {
                    foreach (var val in unkown.Properties)
                    {
                        unsupportedLabel.Content += $" {val.Key}=\"{val.Value}\"";
                    }
                }
                // A rebuild replaces the label of the one before.
                if (_unsupportedLabel != null) actionGrid.Children.Remove(_unsupportedLabel);
                _unsupportedLabel = unsupportedLabel;
                actionGrid.Children.Add(unsupportedLabel);
                ActionIsUnsupported = true;
                try
                {
                    ddlActions.SelectedItem = unkown;
                    if (scenarioAction.Properties.TryGetValue("enabled", out object enabled))
                    {
                        if (enabled.ToString().Equals("FALSE") || enabled.ToString().Equals("0"))
                        {
                            cbEnableAction.IsChecked = false;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Log(ex, "Could not set default dropdown value");
                }
            }

            // The view is built from the action passed in, which also becomes ScenarioAction;
            // passing null leaves the panel untouched.
            Refresh(scenarioAction);
        }

        /// <summary>
        /// The document must be non-null because its OnChanged event is subscribed directly.
        /// InitializeComponent has to run first so the dropdown's default background can be
        /// captured.
        /// </summary>
        public ActionSelectionWPFControl(IQvDocument document, IQvSheet sheet, IScenarioAction scenarioAction, ActionControlManager pmgr = null)
        {
            ActionIsUnsupported = false;
            InitializeComponent();
            _defaultBackgroundBrush = ddlActions.Background;
            _ddlWarningTooltip = new ToolTip
            {
                Content = velridex.Properties.Resources.Tooltip_IllegalAction
            };
            ParentManager = pmgr;
            QvDocument = document;
            QvDocument.OnChanged += QvDocument_OnChanged;
            _sheet = sheet;
            SetScenarioAction(scenarioAction);
            Loaded += ActionSelectionWPFControl_Loaded;
        }

        /// <summary>
        /// Re-checks the connected object against the changed document and, when it is found,
        /// rebuilds the view with the same action. No forced animation is used here, so the
        /// background only changes when the validity state changes.
        /// </summary>
        private void QvDocument_OnChanged(IQvDocument document)
        {
            _isValidating = true;
            Logger.Log("QvDocument changed, notified ActionSelectionWPFControl");

            // Only marks the control invalid; it does not return, so the checks below still run
            // and can mark it valid again.
            if (document.Sheets.Count == 0)
                SetInvalid(false);

            if (ScenarioAction != null &&
                !string.IsNullOrEmpty(ScenarioAction.ConnectedToObjectId))
            {
                // For change-sheet actions the connected id names a sheet. When that sheet is
                // found the view is rebuilt; when it is missing, nothing changes.
                if (ScenarioAction is IChangeSheetScenarioAction)
                {
                    var sht = document.FindSheet(ScenarioAction.ConnectedToObjectId);
                    if (sht != null)
                    {
                        SetValid(false);
                        SetScenarioAction(ScenarioAction);
                    }
                    _isValidating = false;
                    return;
                }

                var item = document.FindItemById(ScenarioAction.ConnectedToObjectId);
                if (item == null)
                {
                    SetInvalid(false);
                    _isValidating = false;
                    return;
                }

                bool isValid = true;

                // With no sheet assigned, the document's default sheet is used for the comparison
                // below.
                if (_sheet == null)
                    _sheet = document.DefaultSheet;

                // An item with an empty or different parent sheet is still accepted if the current
                // sheet contains it, and it is then re-parented to that sheet; otherwise it counts
                // as invalid.
                if (string.IsNullOrEmpty(item.ParentSheet.ObjectId) || !item.ParentSheet.ObjectId.Equals(_sheet.ObjectId))
                {
                    if (_sheet.FindChildById(item.ObjectId) != null)
                        item.ParentSheet = _sheet;
                    else
                        isValid = false;
                }
                
                if (isValid)
                {
                    // The control's sheet follows the item's parent sheet, and the view is rebuilt
                    // so it picks up that sheet.
                    _sheet = item.ParentSheet;
                    SetValid(false);
                    SetScenarioAction(ScenarioAction);
                    _isValidating = false;
                    return;
                }

                SetInvalid(false);
            }

            _isValidating = false;
        }

        /// <summary>
        /// Recomputes the flag by a whole-document lookup rather than a sheet lookup, then
        /// animates. Valid gives a yellow flash that reverses back to transparent; invalid fades
        /// from opaque yellow to half-transparent red.
        /// </summary>
        private void ActionSelectionWPFControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isValidating)
                return;
            if (_sheet != null && ScenarioAction != null &&
                !string.IsNullOrEmpty(ScenarioAction.ConnectedToObjectId)
                && !(ScenarioAction is IChangeSheetScenarioAction) &&
                QvDocument != null && QvDocument.Sheets != null && QvDocument.Sheets.Count != 0)
            {
                IsValid = QvDocument.FindItemById(ScenarioAction.ConnectedToObjectId) != null;
            }

            if (IsValid)
            {
                var fromColor = Color.FromArgb(0, 255, 255, 0);
                var toColor = Color.FromArgb(255, 255, 255, 0);
                AnimateBackground(fromColor, toColor, true);
                return;
            }

            var fromColorInvalid = Color.FromArgb(255, 255, 255, 0);
            var toColorInvalid = Color.FromArgb(127, 255, 0, 0);
            AnimateBackground(fromColorInvalid, toColorInvalid);
        }

        /// <summary>
        /// Animates a fade to half-transparent red when forced, when the control was valid, when
        /// the background is not a solid brush, or when it already shows the final red, which
        /// replays the fade. The flag is always cleared afterwards.
        /// </summary>
        private void SetInvalid(bool force = false)
        {
            if (force || (IsValid || !(Background is SolidColorBrush brush)
                || brush.Color.Equals(Color.FromArgb(127, 255, 0, 0))))
            {
                var fromColor = Color.FromArgb(0, 255, 0, 0);
                var toColor = Color.FromArgb(127, 255, 0, 0);
                AnimateBackground(fromColor, toColor);
            }

            IsValid = false;
        }

        /// <summary>
        /// Animates a fade from half red to transparent only when forced or when IsValid reported
        /// false; the flag is then set.
        /// </summary>
        private void SetValid(bool force = false)
        {
            if (!IsValid || force)
            {
                var fromColor = Color.FromArgb(127, 255, 0, 0);
                var toColor = Color.FromArgb(0, 255, 0, 0);
                AnimateBackground(fromColor, toColor);
            }

            IsValid = true;
        }

        /// <summary>
        /// Installs a new brush on every call, so any running animation on the previous brush is
        /// discarded. Each fade takes 400 ms, or 800 ms in total when auto-reversed back to
        /// fromColor.
        /// </summary>
        private void AnimateBackground(Color fromColor, Color toColor, bool autoreverse = false)
        {
            var brush = new SolidColorBrush(fromColor);
            var animation = new ColorAnimation(fromColor, toColor, new Duration(System.TimeSpan.FromMilliseconds(400)))
            { AutoReverse = autoreverse };

            Background = brush;
            brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }

        /// <summary>
        /// Raised by the hosted view when its values are edited. Re-assigning Sheet to itself
        /// reruns the setter's validation, because the edit may have changed the connected object.
        /// </summary>
        private void userControl_ValuesChanged(IScenarioAction scenarioAction)
        {
            if (scenarioAction is ISheetScenarioAction && !(scenarioAction is IChangeSheetScenarioAction))
            {
                Sheet = _sheet;
            }

            if (ActionSelectionChanged != null)
            {
                ActionSelectionChanged(this, scenarioAction);
            }
        }

        #region Action Buttons

        /// <summary>
        /// Proceeds only on OK. The panel is cleared before the event fires, so a later
        /// GetActionWithValues call reports an empty action.
        /// </summary>
        private void btnDeleteMe_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show(velridex.Properties.Resources.confirm_action_delete, velridex.Properties.Resources.Click_Confirm, System.Windows.Forms.MessageBoxButtons.OKCancel) != System.Windows.Forms.DialogResult.OK)
                return;
            actionPanel.Children.Clear();
            if (ActionSelectionDeleted != null)
                ActionSelectionDeleted(this);
        }

        /// <summary>
        /// Reads the current values from the hosted view and returns null when the first child is
        /// not an IActionView. A ScriptDocumentException passes through unchanged; any other
        /// failure, including an empty panel, becomes one with a single error pointing at
        /// actionPanel.
        /// </summary>
        internal IScenarioAction GetActionWithValues()
        {
            IScenarioAction parseAction = null;
            try
            {
                if (actionPanel.Children[0] is IActionView view)
                    parseAction = view.GetActionComponentWithValues();
            }
            catch (velridex.Document.ScriptDocumentException)
            {
                throw;
            }
            catch
            {
                throw new velridex.Document.ScriptDocumentException
                {
                    Errors = new List<ScriptDocumentError>
                    {
                        new ScriptDocumentError{ ErrorOwner = actionPanel, Message = "Found an undefined/empty action"}
                    }
                };
            }


            return parseAction;
        }

        /// <summary>
        /// The insert event fires only when the current values read back as a non-null action, and
        /// its flag is true while Shift is held. Any exception, including a validation error, is
        /// logged and swallowed, so no insert happens.
        /// </summary>
        private void btnAddControlAfter_Click(object sender, System.EventArgs e)
        {
            try
            {
                var parseAction = GetActionWithValues();
                if (parseAction != null)
                {
                    if (ActionSelectionInsert != null)
                        ActionSelectionInsert(this, (Keyboard.Modifiers & ModifierKeys.Shift) > 0);
                }
            }
            catch (System.Exception ex)
            {
                Logger.Log(ex, "");
            }
        }

        #endregion

        /// <summary>
        /// Flags warnings on simple extractor views at two levels, inside composite views' child
        /// controls and directly in this panel, then refreshes the dropdown's warning colour.
        /// </summary>
        public void SetWarnings()
        {
            foreach (var control in actionPanel.Children.OfType<CompositeViewComponent>().SelectMany(comp => comp.Manager.ActionControls))
            {
                foreach (var action in control.actionPanel.Children.OfType<SimpleExtractorScenarioActionView>())
                {
                    if (action.Extractor != null)
                        action.Extractor.SetWarning();
                }
            }
            foreach (var action in actionPanel.Children.OfType<SimpleExtractorScenarioActionView>())
            {
                if (action.Extractor != null)
                    action.Extractor.SetWarning();
            }

            SetDdlActionsWarnings(ddlActions.SelectedItem as IScenarioAction);
        }

        #region Events

        /// <summary>
        /// Leaving a TESTLOOP action is refused while it holds any child whose mapping does not
        /// start with "Timer Delay"; for example, [Timer Delay, Click] reverts the change, while
        /// [Timer Delay] is allowed and its children are cleared. The handler is detached while the
        /// selection is restored so the restore does not re-enter it.
        /// </summary>
        private void ddlActions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IScenarioAction scenarioAction = ddlActions.SelectedItem as IScenarioAction;
            if (e.RemovedItems.Count > 0)
            {
                if (e.RemovedItems[0] is ISheetScenarioAction sheetscenario && sheetscenario.Config.Mapping.Equals("TESTLOOP"))
                {
                    //dont allow change of the testloop action if it has other actions than Timer Delay..
                    if (sheetscenario.Children.Any(x => x != null && !x.Config.Mapping.StartsWith("Timer Delay")))
                    {
                        ddlActions.SelectionChanged -= ddlActions_SelectionChanged;
                        ddlActions.SelectedItem = sheetscenario;
                        e.Handled = true;
                        ddlActions.SelectionChanged += ddlActions_SelectionChanged;
                        return;
                    }
                    
                    sheetscenario.Children.Clear();
                }
            }


            // Forced validation: invalid only when a sheet is known and lacks the connected
            // object, and valid in every other case, including when no sheet is set.
            if (scenarioAction is ISheetScenarioAction && !string.IsNullOrEmpty(scenarioAction.ConnectedToObjectId) && !scenarioAction.Config.Mapping.Equals("TESTLOOP"))
            {
                if (_sheet != null && _sheet.FindChildById(scenarioAction.ConnectedToObjectId) == null)
                {
                    SetInvalid(true);
                }
                else
                {
                    SetValid(true);
                }
            }
            else
            {
                SetValid(true);
            }

            SetDdlActionsWarnings(scenarioAction);

            // Change-sheet actions get their view built against the document root instead of the
            // current sheet.
            if (scenarioAction is IChangeSheetScenarioAction && QvDocument != null)
                Refresh(scenarioAction, QvDocument.Root);
            else
                Refresh(scenarioAction);
            if (ActionSelectionChanged != null)
                ActionSelectionChanged(this, scenarioAction);
        }

        /// <summary>
        /// A null action leaves the dropdown's current colour and tooltip as they are.
        /// </summary>
        private void SetDdlActionsWarnings(IScenarioAction scenarioAction)
        {
            if (scenarioAction == null)
                return;

            if (ActionConfigurationManager.IsActionIllegal(scenarioAction.Config.Mapping))
            {
                ddlActions.Background = Brushes.Crimson;

                ddlActions.ToolTip = _ddlWarningTooltip;
                return;
            }

            ddlActions.Background = _defaultBackgroundBrush;
            ddlActions.ToolTip = null;
        }
        /// <summary>
        /// The panel is cleared even when the factory returns no view. In that case ScenarioAction
        /// keeps the previous action while the panel stays empty and an error message is shown.
        /// </summary>
        private void Refresh(IScenarioAction scenarioAction, IQvSheet forceSheet = null)
        {
            if (scenarioAction == null)
                return;

            var controller = ActionViewFactory.CreateView(scenarioAction, QvDocument, forceSheet ?? _sheet, ParentManager, this);
            actionPanel.Children.Clear();
            if (controller != null)
            {
                ScenarioAction = scenarioAction;
                controller.ValuesChanged += userControl_ValuesChanged;
                actionPanel.Children.Add((UIElement)controller);
            }
            else
                MessageBox.Show(velridex.Properties.Resources.ActionNotImplemented, velridex.Properties.Resources.Error, System.Windows.Forms.MessageBoxButtons.OK);
        }


        /// <summary>
        /// Re-enables the dropdown, but the panel stays disabled for an unsupported action.
        /// Removing the "enabled" key makes the action enabled by its absence; the null checks
        /// guard against the handler running before these elements exist.
        /// </summary>
        private void cbEnableAction_Checked(object sender, RoutedEventArgs e)
        {
            if (ddlActions != null)
                ddlActions.IsEnabled = true;
            if (actionPanel != null)
                actionPanel.IsEnabled = !ActionIsUnsupported;
            if (ddlActions != null && ddlActions.SelectedItem != null)
            {
                if (((ScenarioActionBase) ddlActions.SelectedItem).Properties.ContainsKey("enabled"))
                    ((ScenarioActionBase) ddlActions.SelectedItem).Properties.Remove("enabled");
            }
        }

        /// <summary>
        /// Disables both controls and replaces any existing "enabled" entry with "FALSE", the value
        /// SetScenarioAction reads back to uncheck the box. Removing the key first avoids Add
        /// throwing on a duplicate key.
        /// </summary>
        private void cbEnableAction_UnChecked(object sender, RoutedEventArgs e)
        {
            if (ddlActions != null)
                ddlActions.IsEnabled = false;
            if (actionPanel != null)
                actionPanel.IsEnabled = false;
            if (ddlActions != null && ddlActions.SelectedItem != null)
            {
                if (((ScenarioActionBase) ddlActions.SelectedItem).Properties.ContainsKey("enabled"))
                    ((ScenarioActionBase) ddlActions.SelectedItem).Properties.Remove("enabled");
            }
            if (ddlActions != null && ddlActions.SelectedItem != null)
                ((ScenarioActionBase)ddlActions.SelectedItem).Properties.Add("enabled", "FALSE");
        }

        #endregion

        /// <summary>
        /// Unsubscribes from the document so it no longer calls back into this control, then drops
        /// the document and sheet references.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            QvDocument.OnChanged -= QvDocument_OnChanged;
            QvDocument = null;
            _sheet = null;
        }
    }
}

/*
 * Keeps an ordered, observable list of action selection controls that mirrors a script document's
 * scenario, and keeps each control's sheet in line with the nearest sheet-switching action before
 * it. The list is rebuilt whenever the document loads or changes. The controls' change, delete and
 * insert events come back to this manager, which edits the list, moves sheets onto the controls
 * that follow and raises Changed. When a parent manager and control are given, the list is a
 * nested one: its actions are copied into the parent action's Children, and sheet changes are
 * reported up to the parent manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using velridex.Actions.Views;
using velridex.Document;
using velridex.Properties;
using velridex.VelteLin;

namespace velridex.UserControls
{
    /// <summary>
    /// This Class manage a list of ActionSelections Controls
    /// </summary>
    public class ActionControlManager
    {
        private readonly IQvDocument _qvDocument;
        /// <summary>
        /// Fallback sheet for a new control that has no sheet switch before it; it is tried before
        /// the document's default sheet.
        /// </summary>
        private readonly IQvSheet _qvSheetOverride;
        /// <summary>
        /// Raised on every change to _actionControls, except insertions made by CreateControl while
        /// the document is loading, and again after sheets have been moved onto later controls.
        /// </summary>
        public event ActionsChanged Changed;
        private ScriptDocument Document { get; set; }

        /// <summary>
        /// List of all the ActionSelection controls
        /// </summary>
        public List<ActionSelectionWPFControl> ActionControls => new List<ActionSelectionWPFControl>(_actionControls);

        /// <summary>
        /// When true, an empty scenario and each newly inserted empty action get a preset timer
        /// control right after them.
        /// </summary>
        public static bool UseDefaultTimer { private get; set; }

        /// <summary>
        /// Matched against the ToString text of the action dropdown items; a blank value falls back
        /// to the uniform timer entry.
        /// </summary>
        public static string DefaultTimerType { get; set; }
        public static string DefaultTimer { private get; set; }
        /// <summary>
        /// Copied into the deviation field of each preset timer, as DefaultTimer is copied into its
        /// timer field.
        /// </summary>
        public static string DefaultDeviation { private get; set; }

        /// <summary>
        /// Set only for nested lists; used to rewrite the parent action's Children and to re-run
        /// the parent's sheet propagation.
        /// </summary>
        private ActionControlManager ParentManager { get; set; }
        private ActionSelectionWPFControl ParentControl { get; set; }

        /// <summary>
        /// During a load, index N here holds the control for the Nth action of the scenario, and
        /// ScriptDocument_Load relies on this.
        /// </summary>
        private readonly ObservableCollection<ActionSelectionWPFControl> _actionControls = new ObservableCollection<ActionSelectionWPFControl>();

        /// <summary>
        /// A non-composite manager ignores doc, uses the program's script document and waits for
        /// its Load event. A composite one loads at once from doc, so doc must not be null then.
        /// </summary>
        public ActionControlManager(IQvDocument document, bool
            composite = false, ScriptDocument doc = null, IQvSheet sheetOverride = null, ActionControlManager parentManager = null, ActionSelectionWPFControl parentControl = null)
        {
            _qvDocument = document;
            _qvSheetOverride = sheetOverride;
            Document = doc;
            this.ParentManager = parentManager;
            this.ParentControl = parentControl;

            if (!composite)
            {
                this.Document = Program.ProgramManager.ScriptDocument;
                _qvDocument.OnChanged += _qvDocument_OnChanged;
                Document.Load += ScriptDocument_Load;
            }

            if (composite)
            {
                ScriptDocument_Load(Document);
            }

            // A composite load while the document is loading has already rehooked the handler.
            _actionControls.CollectionChanged -= _actionControls_CollectionChanged;
            _actionControls.CollectionChanged += _actionControls_CollectionChanged;
        }

        /// <summary>
        /// A failure while reading the single control's values is logged and does not stop the
        /// reload that follows.
        /// </summary>
        private void _qvDocument_OnChanged(IQvDocument document)
        {
            // not to lose action type and data, if no actions exist in script
            try
            {
                if (_actionControls.Count == 1)
                {
                    var sheetScenarioAction = _actionControls[0].GetActionWithValues() as ISheetScenarioAction;
                    var _ = sheetScenarioAction.SheetAction;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "");
            }

            ScriptDocument_Load(Document);
        }

        /// <summary>
        /// Rebuilds in two passes: first one control per action in scenario order, then a call to
        /// ctrl_ActionSelectionChanged for each action, so that sheet changes can reach controls
        /// that already exist. An empty scenario gets one placeholder control instead.
        /// </summary>
        private void ScriptDocument_Load(ScriptDocument document)
        {
            int idx = 0;

            Clear();

            foreach (IScenarioAction action in document.Scenario)
            {
                CreateControl(action, idx++);
            }

            if (idx == 0)
            {
                CreateControl(null, 0);
                if (UseDefaultTimer)
                {
                    // CreateControl skips the timer for a lone placeholder, so it is added here:
                    // index 0 inserts the timer at 1, after the placeholder.
                    DoAddTimer(0, _qvDocument.DefaultSheet);
                }
            }
            else
            {
                idx = 0;

                foreach (IScenarioAction action in document.Scenario)
                {
                    ctrl_ActionSelectionChanged(_actionControls[idx], action);

                    idx++;
                }
            }
        }

        private void _actionControls_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Changed?.Invoke();
        }

        private void Clear()
        {
            _actionControls.Clear();
        }

        /// <summary>
        /// Picks the sheet: a sheet action uses its connected sheet and is marked invalid if none
        /// is found, and a sheet switch uses Root. Any other action takes the nearest earlier
        /// switch or test loop sheet, then the override, then the default. Example: with [switch to
        /// S2, click], inserting at 2 checks the click at 1, then finds S2 at 0.
        /// </summary>
        private ActionSelectionWPFControl CreateControl(IScenarioAction wrappedAction, int idx, bool insertNew = false)
        {
            IQvSheet sheet = null;

            if (wrappedAction is ISheetScenarioAction && ((ISheetScenarioAction)wrappedAction).SheetAction != null)
            {
                sheet = _qvDocument.FindSheet(((ISheetScenarioAction)wrappedAction).SheetAction.ConnectedToObjectId);

                if (sheet == null)
                {
                    wrappedAction.SetValid(false);
                }
            }
            else if (wrappedAction is IChangeSheetScenarioAction)
            {
                sheet = _qvDocument.Root;
            }
            else
            {
                // Math.Min keeps the scan inside the list when idx is past its end.
                for (var i = Math.Min(_actionControls.Count, idx) - 1; i >= 0; i--)
                {
                    var ctrl = _actionControls[i];

                    if (ctrl.GetActionWithValues() is IChangeSheetScenarioAction)
                    {
                        sheet = _qvDocument.FindSheet(ctrl.GetActionWithValues().ConnectedToObjectId);
                        break;
                    }

                    if (ctrl.ScenarioAction != null && ctrl.ScenarioAction.Config.Mapping.Equals("TESTLOOP"))
                    {
                        var loopSheetAction = ScriptDocument.GetTestLoopChangeSheetAction(ctrl.ScenarioAction);

                        if (loopSheetAction != null)
                        {
                            sheet = _qvDocument.FindSheet(loopSheetAction.ConnectedToObjectId);
                            break;
                        }
                    }
                }

                sheet = sheet ?? _qvSheetOverride ?? _qvDocument.DefaultSheet;
            }

            ActionSelectionWPFControl newControl = new ActionSelectionWPFControl(_qvDocument, sheet, insertNew ? null : wrappedAction, this);

            newControl.ActionSelectionChanged += ctrl_ActionSelectionChanged;
            newControl.ActionSelectionDeleted += ctrl_ActionSelectionDeleted;
            newControl.ActionSelectionInsert += ctrl_ActionSelectionInsert;

            // Insertions made while the document is loading do not raise Changed; the handler is
            // removed and added back around the insert.
            if (Document.IsLoadingDocument)
            {
                _actionControls.CollectionChanged -= _actionControls_CollectionChanged;
            }
            _actionControls.Insert(idx, newControl);
            if (Document.IsLoadingDocument)
            {
                _actionControls.CollectionChanged += _actionControls_CollectionChanged;
            }

            // Timer action to empty scenario (to ensure something is done before a response exists)
            if (wrappedAction == null && _actionControls.Count != 1)
            {
                // Count != 1 leaves out the lone placeholder of an empty scenario, which
                // ScriptDocument_Load handles. The timer goes in at idx + 1.
                DoAddTimer(idx, sheet);
            }

            return newControl;
        }
        
        // For adding an Uniform Timer with default settings according to Settings, to an empty description when adding a new action/scenario. 
        public void DoAddTimer(int idx, IQvSheet sheet)
        {
            string uTimerStr =
                string.IsNullOrWhiteSpace(DefaultTimerType) ? "Timer Delay - UniformTimer" : DefaultTimerType;

            if (!UseDefaultTimer)
            {
                return;
            }

            // Reads the control before the timer slot: idx 0 gives element 0, idx 3 gives element
            // 2. Every caller in this class inserts a control first, so the list is not empty.
            var lastCtrl = _actionControls.ElementAt(Math.Max(idx, 1) - 1);

            if (lastCtrl == null)
            {
                return;
            }

            var timerControl = new ActionSelectionWPFControl(_qvDocument, sheet, null, null);

            timerControl.ActionSelectionChanged += ctrl_ActionSelectionChanged;
            timerControl.ActionSelectionDeleted += ctrl_ActionSelectionDeleted;
            timerControl.ActionSelectionInsert += ctrl_ActionSelectionInsert;

            // If no dropdown entry matches, no timer is added.
            var item = timerControl.ddlActions.Items.Cast<object>().FirstOrDefault(entry => entry.ToString().Equals(uTimerStr));

            if (item == null)
            {
                return;
            }

            timerControl.ddlActions.SelectedItem = item;

            // Selecting the item is expected to have built the action view as the panel's first
            // child; the timer and deviation fields are read from that view.
            var timerViewComponent = ((SimpleScenarioActionView)timerControl.actionPanel.Children[0]).GetChild<Actions.ViewComponents.TimerViewComponent>(0);

            if (timerViewComponent != null)
            {
                timerViewComponent.Value = DefaultTimer;
            }

            var deviationViewComponent = ((SimpleScenarioActionView)timerControl.actionPanel.Children[0]).GetChild<Actions.ViewComponents.DeviationViewComponent>(0);

            if (deviationViewComponent != null) {

                deviationViewComponent.Value = DefaultDeviation;
            }

            // This insert is not wrapped like the one in CreateControl, so it raises Changed even
            // while loading.
            _actionControls.Insert(idx + 1, timerControl);
            timerControl.BringIntoView();
            UpdateParentScenarioChildren();
        }

        /// <summary>
        /// before inserts at the sender's own index and pushes the sender down; otherwise the new
        /// control goes after it. Example: a sender at 2 gives index 3.
        /// </summary>
        private void ctrl_ActionSelectionInsert(ActionSelectionWPFControl sender, bool before = false)
        {
            int offset = before ? 0 : 1;
            var currentIdx = _actionControls.IndexOf(sender);
            var ctrl = CreateControl(null, currentIdx + offset, true);

            if (ctrl == null)
            {
                return;
            }

            // If adding a default Uniform Timer, bring into view performed in DoAddTimer function
            if (!UseDefaultTimer)
            {
                ctrl.BringIntoView();
            }
            
            // The focus call is queued on the thread pool and sent back through the dispatcher, so
            // it runs after this handler returns and the new control has had time to load.
            ThreadPool.QueueUserWorkItem(a =>
            // give it time to load
            {
                ctrl.ddlActions.Dispatcher.Invoke(() =>
                {
                    ctrl.ddlActions
                        .Focus();
                });
            });
        }

        /// <summary>
        /// Won't remove the only control. Removing a sheet switch gives the controls after it, up
        /// to the next switch, the sheet of the previous switch, or else the parent control's
        /// sheet, or else the default sheet.
        /// </summary>
        private void ctrl_ActionSelectionDeleted(ActionSelectionWPFControl sender)
        {
            if (_actionControls.Count == 1)
            {
                MessageBox.Show(Resources.Can_t_delete_last_item_in_scenario_or_testloop, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            bool removedSheetSwitch = false;
            var currentIdx = _actionControls.IndexOf(sender);

            if (sender.ScenarioAction is IChangeSheetScenarioAction)
            {
                removedSheetSwitch = true;
            }

            _actionControls.RemoveAt(currentIdx);

            if (removedSheetSwitch)
            {
                var previousSwitchIdx = currentIdx;
                IQvSheet existSheet = null;

                do
                {
                    // Steps back at least once. Example: removing index 3 with a switch at 1
                    // checks 2, then stops at 1.
                    previousSwitchIdx = previousSwitchIdx - 1;
                } while (previousSwitchIdx > -1 && !(_actionControls[previousSwitchIdx].GetActionWithValues() is IChangeSheetScenarioAction));

                if (previousSwitchIdx > -1 && previousSwitchIdx != currentIdx)
                {
                    existSheet = _qvDocument.FindSheet(_actionControls[previousSwitchIdx].GetActionWithValues().ConnectedToObjectId);
                }
                else if (previousSwitchIdx == -1 && ParentControl != null)
                {
                    existSheet = ParentControl.Sheet;
                }
                else if (previousSwitchIdx == -1)
                {
                    existSheet = _qvDocument.DefaultSheet;
                }

                if (existSheet != null)
                {
                    // After RemoveAt, currentIdx holds the control that came after the removed
                    // one.
                    for (var idx = currentIdx; idx < _actionControls.Count; idx++)
                    {
                        IScenarioAction action = _actionControls[idx].GetActionWithValues();

                        if (action is IChangeSheetScenarioAction)
                        {
                            break;
                        }

                        _actionControls[idx].Sheet = existSheet;
                    }
                }
            }

            // In a nested list the removed action leaves the parent's Children, and the parent
            // manager re-runs its propagation for the parent control.
            if (ParentControl != null)
            {
                ParentControl.ScenarioAction.Children.Remove(sender.ScenarioAction);
                ParentManager.ctrl_ActionSelectionChanged(ParentControl, ParentControl.ScenarioAction);
            }
            Document.IsSaved = false;
        }

        /// <summary>
        /// Marks the document changed. For a sheet switch with a target, or for a test loop, it
        /// gives the resulting sheet to each following control up to the next switch, but only
        /// while Changed has subscribers. The parent's Children are rewritten every time.
        /// </summary>
        private void ctrl_ActionSelectionChanged(ActionSelectionWPFControl sender, IScenarioAction scenarioAction)
        {
            Program.ProgramManager.ScriptDocument.OnChanged();

            if (scenarioAction != null)
            {
                if (scenarioAction is IChangeSheetScenarioAction && !string.IsNullOrEmpty(scenarioAction.ConnectedToObjectId) ||
                    scenarioAction.Config.Mapping.Equals("TESTLOOP"))
                {
                    if (Changed != null)
                    {
                        // This is the index after the sender; a sender not in the list gives 0 and
                        // the walk is skipped.
                        var idx = _actionControls.IndexOf(sender) + 1;

                        if (idx > 0)
                        {
                            IQvSheet existSheet = null;

                            if (scenarioAction.Config.Mapping.Equals("TESTLOOP"))
                            {
                                var loopSheetAction = ScriptDocument.GetTestLoopChangeSheetAction(scenarioAction);

                                if (loopSheetAction != null)
                                {
                                    existSheet = _qvDocument.FindSheet(loopSheetAction.ConnectedToObjectId);
                                }
                            }
                            else
                            {
                                existSheet = _qvDocument.FindSheet(scenarioAction.ConnectedToObjectId);
                            }

                            while (idx < _actionControls.Count)
                            {
                                var ctrl = _actionControls[idx];

                                try
                                {
                                    if (ctrl.GetActionWithValues() is IChangeSheetScenarioAction)
                                    {
                                        break;
                                    }
                                }
                                catch (ScriptDocumentException)
                                {
                                }

                                if (ctrl.ScenarioAction != null && ctrl.ScenarioAction.Config.Mapping.Equals("TESTLOOP"))
                                {
                                    var loopSheetAction = ScriptDocument.GetTestLoopChangeSheetAction(ctrl.ScenarioAction);

                                    if (loopSheetAction != null)
                                    {
                                        // A test loop with its own sheet switch moves that sheet
                                        // onto itself and the controls after it; if that sheet is
                                        // not found, the current one is kept.
                                        existSheet = _qvDocument.FindSheet(loopSheetAction.ConnectedToObjectId) ?? existSheet;
                                    }
                                }
                                ctrl.Sheet = existSheet;
                                idx++;
                            }

                            // Reaching the end without meeting another switch means the change
                            // runs to the end of a nested list, so the parent is told.
                            if (ParentControl != null && idx == _actionControls.Count)
                            {
                                ParentManager.ctrl_ActionSelectionChanged(ParentControl, ParentControl.ScenarioAction);
                            }
                        }

                        Changed?.Invoke();
                    }
                }
            }

            UpdateParentScenarioChildren();
        }

        /// <summary>
        /// Replaces the parent action's Children with the current controls' actions, in list order;
        /// does nothing at top level.
        /// </summary>
        private void UpdateParentScenarioChildren()
        {
            if (ParentControl is null || ParentControl.ScenarioAction == null)
            {
                return;
            }

            ParentControl.ScenarioAction.Children.Clear();

            foreach (var child in _actionControls)
            {
                ParentControl.ScenarioAction.Children.Add(child.ScenarioAction);
            }
        }
    }
}

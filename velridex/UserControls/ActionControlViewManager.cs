using System.Windows;
using System.Windows.Controls;
using velridex.Document;

namespace velridex.UserControls
{
    /// <summary>
    /// This class will update your UI according to ActionControlManager
    /// </summary>
    public class ActionControlViewManager
    {
        private readonly ActionControlManager _actionManager;

        /// <summary>
        /// Container to be inserted to the UI 
        /// </summary>
        public UIElement Container => _dockPanel;

        private readonly DockPanel _dockPanel = new DockPanel();
        private readonly StackPanel _container = new StackPanel();

        public ActionControlViewManager(ActionControlManager mgr)
        {
            _container.Width = double.NaN;
            _container.Orientation = Orientation.Vertical;

            _dockPanel.Children.Add(_container);
            _actionManager = mgr;
            _actionManager.Changed += ActionManagerChanged;
            Refresh();
        }

        /// <summary>
        /// Handles change in ActionControlMananger
        /// </summary>
        private void ActionManagerChanged()
        {
            Refresh();
        }

        /// <summary>
        /// Refresh the UI according to ActionControlManager::ActionControls
        /// </summary>
        private void Refresh()
        {
            // Rebuilds the panel from a copy of the manager's controls whenever the list changes.
            _container.Children.Clear();

            foreach (var ctrl in _actionManager.ActionControls)
            {
                _container.Children.Add(ctrl);
                // A control kept across refreshes keeps a single subscription; the handler does
                // nothing.
                ctrl.ActionSelectionChanged -= ctrl_ActionSelectionChanged;
                ctrl.ActionSelectionChanged += ctrl_ActionSelectionChanged;
            }
        }

        private void ctrl_ActionSelectionChanged(ActionSelectionWPFControl sender, IScenarioAction scenarioAction)
        {
        }
    }
}

using System.Linq;
using System.Windows;
using velridex.Document;
using velridex.UserControls;

namespace velridex.Actions.Views
{
    /// <summary>
    /// View of a container action (TESTLOOP): its own components, then the list of its child
    /// actions, edited through a nested ActionControlManager.
    /// </summary>
    public class CompositeViewComponent : SimpleScenarioActionView
    {
        public ActionControlManager Manager { get; private set; }

        public override void Init(IQvDocument document = null)
        {
            base.Init(document);
            // The nested manager loads the children from a document of their own.
            var children = new ScriptDocument();
            children.Scenario.AddRange(Action.Children.Where(child => child != null));
            // The row still holds its previous action while this view is built: the steps that
            // the nested manager writes into it (e.g. the default timer) belong to the loop.
            var previous = GetParentControl()?.ScenarioAction;
            var previousChildren = previous?.Children.ToList();
            Manager = new ActionControlManager(document, true, children, GetParentControl()?.Sheet, GetParentManager(), GetParentControl());
            if (previous != null && previous != Action)
            {
                Action.Children = previous.Children.Where(child => child != null).ToList();
                previous.Children = previousChildren;
            }
            var container = new ActionControlViewManager(Manager).Container;
            ((FrameworkElement)container).Margin = new Thickness(24, 2, 0, 2);
            Children.Add(container);
        }

        /// <summary>
        /// The loop's steps follow the sheet up to their first sheet change.
        /// </summary>
        public override void SetSheetBelonging(IQvSheet root, bool forceRefresh = false)
        {
            base.SetSheetBelonging(root, forceRefresh);
            if (Manager == null) return;
            foreach (var ctrl in Manager.ActionControls)
            {
                if (ctrl.ScenarioAction is IChangeSheetScenarioAction) break;
                ctrl.Sheet = root;
            }
        }

        public override IScenarioAction GetActionComponentWithValues()
        {
            base.GetActionComponentWithValues();
            Action.Children = Manager.ActionControls.Select(ctrl => ctrl.GetActionWithValues()).Where(a => a != null).ToList();
            return Action;
        }
    }
}

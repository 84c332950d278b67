/*
 * Contract for an action's editing view: it is tied to a sheet, a parent manager and a parent
 * control, and is set up through Init. It accepts an action with SetAction, returns one through
 * GetActionComponentWithValues and raises ValuesChanged with an IScenarioAction.
 */
using velridex.Document;
using velridex.UserControls;
using System.Windows.Controls;
using System.Windows.Markup;

namespace velridex.Actions.Views
{
    public delegate void OnActionComponentValuesChanged(IScenarioAction scenarioAction);

    public interface IActionView
    {
        void SetSheetBelonging(IQvSheet root, bool forceRefresh = false);

        IQvSheet GetSheet();

        ActionControlManager GetParentManager();

        void SetParentManager(ActionControlManager mgr);

        ActionSelectionWPFControl GetParentControl();

        void SetParentControl(ActionSelectionWPFControl ctrl);

        void Init(IQvDocument document = null);

        event OnActionComponentValuesChanged ValuesChanged;

        IScenarioAction GetActionComponentWithValues();

        void SetAction(IScenarioAction action);
    }
}

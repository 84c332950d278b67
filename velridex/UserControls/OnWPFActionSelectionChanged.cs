/*
 * Handler that receives the selection control and its newly selected scenario action.
 */
namespace velridex.UserControls
{
    public delegate void OnWPFActionSelectionChanged(ActionSelectionWPFControl sender, Document.IScenarioAction scenarioAction);
}

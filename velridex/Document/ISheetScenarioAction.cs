/*
 * Scenario action that also holds a separate sheet-level action.
 */
namespace velridex.Document
{
    public interface ISheetScenarioAction : IScenarioAction
    {
        IScenarioAction SheetAction { get; set; }

    }
}

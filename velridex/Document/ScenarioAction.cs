/*
 * Base action with a SheetAction link, set by ScriptDocument from earlier change-sheet actions.
 */
namespace velridex.Document
{
    public class ScenarioAction : ScenarioActionBase, ISheetScenarioAction
    {
        public IScenarioAction SheetAction { get; set; }
    }
}

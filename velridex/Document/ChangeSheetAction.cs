/*
 * Marker action: ToXml omits its children, and later actions take it as SheetAction.
 */
namespace velridex.Document {
    public class ChangeSheetAction : ScenarioAction, IChangeSheetScenarioAction {
        public ChangeSheetAction() {
        }
    }
}

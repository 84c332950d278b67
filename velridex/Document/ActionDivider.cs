/*
 * Scenario action type with no members of its own beyond ScenarioAction.
 */
namespace velridex.Document
{
    public class ActionDivider : ScenarioAction
    {
        public ActionDivider()
        {
        }
    }
}

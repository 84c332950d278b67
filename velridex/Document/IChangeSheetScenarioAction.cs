namespace velridex.Document
{
    /// <summary>
    /// An action that switches sheet: its ConnectedToObjectId names the sheet that later sheet
    /// actions belong to.
    /// </summary>
    public interface IChangeSheetScenarioAction : IScenarioAction
    {
    }
}

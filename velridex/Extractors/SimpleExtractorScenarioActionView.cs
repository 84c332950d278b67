using velridex.Actions.ViewComponents;
using velridex.Actions.Views;

namespace velridex.Extractors
{
    /// <summary>
    /// View of an action that picks values from an object through an extractor (static selection,
    /// randomize from all, ...).
    /// </summary>
    public class SimpleExtractorScenarioActionView : SimpleScenarioActionView
    {
        public ExtractorViewComponent Extractor => GetChild<ExtractorViewComponent>(0);
    }
}

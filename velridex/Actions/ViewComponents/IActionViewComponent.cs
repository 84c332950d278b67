/*
 * Contract for one configurable input control in an action view: it takes parameters and selection
 * values, exposes an output name, a string value and visibility, and can be filled with, filtered
 * over or cleared of sheet items, raising ValueChanged.
 */
using velridex.Document;
using System.Collections.Generic;

namespace velridex.Actions.ViewComponents
{
    public interface IActionViewComponent
    {
        Dictionary<string, string> Parameters { get; set; }

        List<string> SelectionValues { get; set; }

        string Output { get; }

        string Value { get; set; }

        void AddItems(IEnumerable<IQvSheetItem> nodes);

        void ClearItems();

        void FilterItems(System.Predicate<object> pred);

        void Init();

        void ObjectChanged(IQvObject newObj);

        event OnValueChanged ValueChanged;

        bool Visible { get; set; }
    }

    public delegate void OnValueChanged(IActionViewComponent actionViewComponent);
}

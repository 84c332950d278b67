/*
 * Invisible component with no WPF control: Init stores the first configured value under its Output
 * key, and that value never changes.
 */
using System;
using System.Collections.Generic;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
    public class StaticValueComponent : IActionViewComponent
    {
        private readonly IScenarioAction _action;
        private readonly UiElementConfig _config;
        public event OnValueChanged ValueChanged;

        public void OnValueChanged()
        {
            ValueChanged?.Invoke(this);
        }

        public string Output => _config.Output;

        public void ObjectChanged(IQvObject newObj)
        {

        }

        public StaticValueComponent(IScenarioAction wrappedModel, UiElementConfig config)
        {
            _action = wrappedModel;
            _config = config;
        }

        public Dictionary<string, string> Parameters { get; set; }
        public List<string> SelectionValues { get; set; }
        public void AddItems(IEnumerable<IQvSheetItem> nodes) { }
        public void FilterItems(Predicate<object> pred) { }
        public void ClearItems() { }

        public void Init()
        {
            // Throws if the config has no values, because Value reads index 0.
            _action.Properties[_config.Output] = Value;
        }

        /// <summary>
        /// Always hidden; assignments are ignored.
        /// </summary>
        public bool Visible { get => false; set { } }
        /// <summary>
        /// The setter ignores its input, so the component always reports the first configured
        /// value.
        /// </summary>
        public string Value { get => _config.Values[0]; set { } }
    }
}

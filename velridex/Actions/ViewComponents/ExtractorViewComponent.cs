/*
 * Editable drop-down of extractor names. Init fills it with the sorted configured values, keeps a
 * choice loaded earlier, and writes the selection to the action. Choosing "Randomize from all"
 * while the script document uses section access turns the box crimson as a warning.
 */
using System.Windows.Media;
using System.Windows.Controls;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
	public class ExtractorViewComponent : ActionViewComponent<ComboBox>
	{
		private Brush _defaultBrush;

		public override string Value
		{
			get
			{
				if (_valueControl.SelectedItem == null) return "";
				return _valueControl.SelectedItem.ToString();
			}
			set
			{
				// Unknown values are appended, so a stored choice still shows after loading.
				if (!_valueControl.Items.Contains(value))
				{
					_valueControl.Items.Add(value);
				}
				_valueControl.SelectedItem = value;
				OnValueChanged();
			}
		}

		public ExtractorViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override void Init()
		{
			base.Init();
            _defaultBrush = _valueControl.Background;

			_valueControl.SelectionChanged += _valueControl_SelectionChanged;

			// Captures the value base.Init loaded from the action before the list is rebuilt.
			var selected = _valueControl.SelectedItem;
			_valueControl.Items.Clear();
			// Sorts in place the same list the factory took from UiElementConfig.Values, so the
			// config's list is reordered too.
			SelectionValues.Sort();
			foreach (string selectionValue in SelectionValues)
				_valueControl.Items.Add(selectionValue);

			if (selected != null)
			{
				if (!_valueControl.Items.Contains(selected))
					_valueControl.Items.Add(selected);
				_valueControl.SelectedItem = selected;
			}
			else if (_valueControl.Items.Count > 0)
				_valueControl.SelectedIndex = 0;
			// Writes the final selection to the action even when no SelectionChanged fired.
			UpdateAction(null, null);
		}
		void _valueControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// UpdateAction raises ValueChanged.
			UpdateAction(null, null);

            if (e.AddedItems.Count > 0)
                SetWarning((string)e.AddedItems[0]);
        }

        private void SetWarning(string selectedValue)
        {
            if (Program.ProgramManager.ScriptDocument.Variables.UseSectionAccess && selectedValue.Equals("Randomize from all"))
            {
                _valueControl.Background = Brushes.Crimson;
            }
            else if (_valueControl.Background.Equals(Brushes.Crimson))
            {
                _valueControl.Background = _defaultBrush;
            }
        }

        public void SetWarning()
        {
            SetWarning((string)_valueControl.SelectedValue);
        }
    }
}

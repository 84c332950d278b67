/*
 * Drop-down of whole numbers from the config's min attribute to its max attribute, both inclusive.
 * A stored value outside that range is kept as an extra entry. Selection changes are written to
 * the action.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
	public class MaxMinSelectionViewComponent : ActionViewComponent<ComboBox>
	{
		public override string Value
		{
			get 
			{
				if (_valueControl.SelectedItem != null) 
					return _valueControl.SelectedItem as string;
				return _valueControl.SelectedValue as string;
			}
			set
			{
                if (!_valueControl.Items.Contains(value))
                {
                    _valueControl.Items.Add(value);
                }
                _valueControl.SelectedItem = value;
                OnValueChanged();
			}
		}

		public MaxMinSelectionViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override void	 Init()
		{
			base.Init();

			if (_config.Attributes.ContainsKey("min") && _config.Attributes.ContainsKey("max"))
			{
				int min;
				// Text that does not parse leaves 0, so min 1 with a bad max gives an empty range.
				int.TryParse(_config.Attributes["min"], out min);
				int max;
				int.TryParse(_config.Attributes["max"], out max);
				
				var selected = _valueControl.SelectedItem;
				_valueControl.Items.Clear();
				if (min > int.MinValue && max > int.MinValue)
				{
					// For min 2 and max 4 the entries are "2", "3" and "4".
					for (int i = min; i <= max; i++)
						_valueControl.Items.Add(i.ToString(CultureInfo.InvariantCulture));
					if (selected != null && !_valueControl.Items.Contains(selected))
						_valueControl.Items.Add(selected);

					// Falls back to the minimum when nothing was stored, then writes the value to
					// the action.
					Value = selected?.ToString() ?? min.ToString(CultureInfo.InvariantCulture);
					UpdateAction(_valueControl, null);
				}
			}
			// Attached after the first selection is made, so filling the list does not call the
			// handler.
			_valueControl.SelectionChanged += _valueControl_SelectionChanged;
		}

		void _valueControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			UpdateAction(sender, e);
		}
	}
}

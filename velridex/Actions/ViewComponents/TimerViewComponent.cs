/*
 * Numeric up-down row for integer durations; the range, size and default are applied in the Loaded
 * handler rather than in Init.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
	public class TimerViewComponent : ActionViewComponent<DecimalUpDown>
	{
		public int MinimumValue
		{
			set
			{
				_valueControl.Minimum = value;
			}
		}

		void TimerViewComponent_Loaded(object sender, RoutedEventArgs e)
		{
			MinimumValue = 1;
			_valueControl.Maximum = int.MaxValue;
			Margin = new Thickness(0, 0, 0, 4);
			Height = 23;
			_valueControl.SelectAllOnGotFocus = true;
			// An empty value becomes the config's defaultvalue attribute, or 1 if there is none.
			if (Value.Equals(string.Empty))
			{
				if (_config.Attributes != null && _config.Attributes.ContainsKey("defaultvalue"))
				{
					Value = _config.Attributes["defaultvalue"];
				}
				else
				{
					Value = "1";
				}
			}
		}

		public TimerViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
			Loaded += TimerViewComponent_Loaded;
		}

		public override void Init()
		{
			base.Init();
			_valueControl.ValueChanged += UpdateAction;
			_valueControl.PreviewTextInput += VelteLin.CommonEvents.PreviewTextInput_AllowIntergersOnly;
		}

		public override string Value
		{
			get
			{
				// A null Value (empty box) reads as an empty string, which the Loaded handler
				// treats as unset.
				return _valueControl.Value.ToString();
			}
			set
			{
				// Parses as an integer, so "2.5" or an empty string throws; base.Init catches and
				// logs this when it loads a stored value.
				_valueControl.Value = int.Parse(value);
				OnValueChanged();
			}
		}
	}
}

/*
 * Presents a non-negative integer in a DecimalUpDown; Init sends edits to UpdateAction, limits
 * typing to integers, sets bounds and seeds an empty value from configuration.
 */
using System.Windows;
using Xceed.Wpf.Toolkit;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
	public class DeviationViewComponent : ActionViewComponent<DecimalUpDown>
	{
		public DeviationViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override string Value
		{
			get
			{
				// A null control value formats as an empty string, which Init treats as unset.
				return _valueControl.Value.ToString();
			}
			set
			{
				// A non-integer string such as "1.5" throws here.
				_valueControl.Value = int.Parse(value);
				OnValueChanged();
			}
		}

		public override void Init()
		{
			base.Init();
			// Hooked before the default is seeded, so that assignment also reaches the step
			// through UpdateAction.
			_valueControl.ValueChanged += UpdateAction;
			_valueControl.PreviewTextInput += VelteLin.CommonEvents.PreviewTextInput_AllowIntergersOnly;
			_valueControl.Minimum = 0;
			_valueControl.Maximum = int.MaxValue;
			Height = 23;
			// An empty stored value gets the configured default or 1; Minimum 0 still permits zero
			// from input.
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
			_valueControl.SelectAllOnGotFocus = true;
		}
	}
}

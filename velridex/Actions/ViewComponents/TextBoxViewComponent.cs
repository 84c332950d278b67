/*
 * Free-text row: an empty stored value is filled from the first configured default, and every text
 * change is written to the action.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using velridex.Actions.Configuration;
using velridex.Document;
using velridex.VelteLin;

namespace velridex.Actions.ViewComponents
{
	public class TextBoxViewComponent : ActionViewComponent<TextBox>
	{
		public override string Value
		{
			get
			{
				return _valueControl.Text;
			}
			set
			{
				_valueControl.Text = value;
				OnValueChanged();
			}
		}

		public TextBoxViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override void Init()
		{
			bool valuesExist = false;
			base.Init();
			try
			{
				// Logs anything the check throws, such as for a null Values list.
				valuesExist = _config.Values.Count > 0 && _config.Values[0] != null;

			}
			catch (Exception e)
			{
				Logger.Log(e, "");
			}
			// The default applies only when base.Init loaded an empty string, so stored text is
			// kept.
			if (valuesExist && Value == "")
			{
				_valueControl.Text = _config.Values[0];
				Value = _config.Values[0];
			}
			// Writes the starting text before TextChanged is hooked, so the action holds it even
			// if the user never types.
			UpdateAction(_valueControl, null);
			_valueControl.TextChanged += UpdateAction;
			_valueControl.KeyUp += _valueControl_KeyUp;
			_valueControl.LostKeyboardFocus += _valueControl_LostKeyboardFocus;
		}

		void _valueControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var txt = sender as TextBox;
			// Empty text is not re-sent; non-empty text that has not changed only raises
			// ValueChanged again.
			if (txt != null && !string.IsNullOrEmpty(txt.Text))
			{
				Value = txt.Text;
			}
		}

		void _valueControl_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				Value = _valueControl.Text;
			}
		}
	}
}

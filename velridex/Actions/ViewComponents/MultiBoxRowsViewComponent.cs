/*
 * Editable row-number box. When the target object changes, the list becomes 1 to that object's
 * MBRows with "1" selected. Typed text is committed on Enter or on losing focus and is added as a
 * new entry.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using velridex.Actions.Configuration;
using velridex.Document;
using velridex.Document.impl;

namespace velridex.Actions.ViewComponents
{
	public class MultiBoxRowsViewComponent : ActionViewComponent<ComboBox>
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

		public MultiBoxRowsViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override void Init()
		{
			base.Init();
			_valueControl.SelectionChanged += _valueControl_SelectionChanged;
			_valueControl.KeyUp += _valueControl_KeyUp;
			_valueControl.LostKeyboardFocus += _valueControl_LostKeyboardFocus;
		}

		void _valueControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var cmb = sender as ComboBox;
			// Only text that is not already listed is committed here; picking a listed value goes
			// through SelectionChanged.
			if (cmb != null && !string.IsNullOrEmpty(cmb.Text) && !cmb.Items.Contains(cmb.Text))
			{
				Value = cmb.Text;
			}
		}

		void _valueControl_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				Value = _valueControl.Text;
			}
		}

		public override void ObjectChanged(IQvObject newObj)
		{
			if (newObj is IQvSheetItem item)
			{
				_valueControl.Items.Clear();
				// Zero or negative rows leave the list empty, but the Value setter still adds "1".
				int rows = item.MBRows;
				for (int i = 1; i <= rows; i++)
				{
					_valueControl.Items.Add(i.ToString(CultureInfo.InvariantCulture));
				}
				// Selecting "1" in the cleared list fires SelectionChanged, which writes it to the
				// action.
				Value = "1";
			}

		}

		void _valueControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			UpdateAction(sender, e);
		}
	}
}

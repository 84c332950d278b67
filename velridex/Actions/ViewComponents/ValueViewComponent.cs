/*
 * Plain text row that writes the action property on every text change, with no default and no
 * Enter or focus handling.
 */
using System.Windows.Controls;
using velridex.Actions.Configuration;
using velridex.Document;

namespace velridex.Actions.ViewComponents
{
	public class ValueViewComponent : ActionViewComponent<TextBox>
	{
		public override string Value
		{
			get
			{
				return _valueControl.Text;
			}
			set
			{
				// Assigning different text also fires TextChanged, so the action is updated
				// through UpdateAction as well.
				_valueControl.Text = value;
				OnValueChanged();
			}
		}

		public ValueViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override void Init()
		{
			base.Init();
			_valueControl.TextChanged += UpdateAction;
		}
	}
}

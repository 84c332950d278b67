/*
 * Base for WPF input rows that each edit one named entry of a scenario action's Properties
 * dictionary. The constructor lays out a label. Init then creates the typed value control and
 * either loads the stored property into Value or seeds it with an empty string. Subclasses hook
 * control events to UpdateAction, which writes Value back under the Output key and raises
 * ValueChanged.
 */
using System;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using velridex.Actions.Configuration;
using velridex.Document;
using velridex.VelteLin;

namespace velridex.Actions.ViewComponents
{
	public abstract class ActionViewComponent<T> : StackPanel, IActionViewComponent where T : System.Windows.Controls.Control
	{
		protected readonly TextBlock _label;
		private readonly ToolTip _toolTip;

		protected T _valueControl;
		protected readonly IScenarioAction _action;
		protected readonly UiElementConfig _config;

		private readonly string _output;

		public abstract string Value { get; set; }

		public event OnValueChanged ValueChanged;
		private bool _visible = true;
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
			}
		}

		public virtual void ObjectChanged(IQvObject newObj)
		{

		}

		public string Output => _output;

        private ActionViewComponent()
		{
			Orientation = Orientation.Horizontal;
			HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
		}

		public virtual System.Collections.Generic.Dictionary<string, string> Parameters { get; set; }

		public System.Collections.Generic.List<string> SelectionValues { get; set; }

		protected ActionViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: this()
		{
			_config = config;
			_action = wrappedModel;

			_output = _config.Output;
			_label = new TextBlock { Height = 12, Text = _config.Label };
			_toolTip = String.IsNullOrEmpty(config.Tooltip) ? null : new ToolTip() { Content = config.Tooltip };
			_label.ToolTip = _toolTip;
			// Check boxes get no colon and a zero-width label, because the check box subclass
			// shows the label text as the box's own content.
			if (!config.ElementType.Name.Equals("CheckBoxViewComponent"))
				_label.Text += ":";
			else
				_label.Width = 0;
			Children.Add(_label);
		}

		public virtual void Init()
		{
			AddTemplateControl();
			// Subclasses call base.Init before attaching their handlers, so loading the stored
			// value here does not write it back through them; a setter that throws on the stored
			// text is logged, not rethrown.
			if (_action.Properties.ContainsKey(_output))
			{
				try
				{
					Value = _action.Properties[_output].ToString();
				}
				catch (Exception e)
				{
					Logger.Log(e, "ActionViewComponent init");
				}
			}
			else
			{
				// Seeds the key so later reads of Properties[Output] find an entry.
				_action.Properties[_output] = "";
			}
		}

		protected void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				ValueChanged(this);
			}
		}

		private void AddTemplateControl()
		{
			if (_valueControl != null) return;
			_valueControl = CreateTemplateControl();
			Children.Add(_valueControl);
		}

		private T CreateTemplateControl()
		{
			if (_valueControl != null) return _valueControl;
			// T needs a public parameterless constructor; combo boxes are made editable so users
			// can type values that are not in the list.
			_valueControl = (T)Activator.CreateInstance(typeof(T));
			if (_valueControl is ComboBox)
				(_valueControl as ComboBox).IsEditable = true;
			_valueControl.Margin = new System.Windows.Thickness(0, 0, 12, 0);
			_valueControl.MinWidth = 64;
			if (_valueControl is CheckBox)
			{
				// A NaN width lets the check box size itself to its content.
				_valueControl.Width = Double.NaN;
				_valueControl.Margin = new System.Windows.Thickness(4, 3, 12, 0);
			}
			_valueControl.ToolTip = _toolTip;
			return _valueControl;
		}

		public T ValueControl => _valueControl;

		public virtual void AddItems(System.Collections.Generic.IEnumerable<IQvSheetItem> nodes) { }
		public virtual void ClearItems() { }

		private void SetValue(IScenarioAction action)
		{
			action.Properties[_output] = Value;
			OnValueChanged();
		}
		
		/// <summary>
		/// Its signature matches common WPF event handlers, so subclasses can subscribe it
		/// directly; sender and arguments are ignored.
		/// </summary>
		protected void UpdateAction(object sender, EventArgs e)
		{
			SetValue(_action);
		}

		public virtual void FilterItems(Predicate<object> pred)
		{
			
		}
	}
}

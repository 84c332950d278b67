/*
 * Editable object picker whose items are sheet items or plain id strings. Value reports the
 * ObjectId of a selected sheet item, otherwise the selected string or the typed text. AddItems
 * adds sheet items, skipping analyzer-mode ones for straight-table and chart mappings. It swaps a
 * placeholder id string for the matching item without writing to the action.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using velridex.Actions.Configuration;
using velridex.Document;
using velridex.Document.impl;
using velridex.VelteLin;

namespace velridex.Actions.ViewComponents
{
	public class ObjectIdViewComponent : ActionViewComponent<ComboBox>
	{
		public override string Value
		{
			get
			{
				if (_valueControl.SelectedItem != null && _valueControl.SelectedItem is IQvSheetItem)
					return ((IQvSheetItem)_valueControl.SelectedItem).ObjectId;
				if (_valueControl.SelectedItem != null)
					return _valueControl.SelectedItem.ToString();
				return _valueControl.Text;
			}
			set
			{
				// Only this branch raises ValueChanged directly; the others rely on the selection
				// change event.
				if (_valueControl.Items.Contains(value))
				{
					_valueControl.SelectedItem = value;
					OnValueChanged();
				}
				else
				{
					IQvSheetItem objectToSelect = null;
					// A sheet item with this id is preferred over adding a duplicate string entry.
					if (_valueControl.Items.OfType<IQvSheetItem>().Any(curItem => curItem.ObjectId.Equals(value)))
						objectToSelect = _valueControl.Items.OfType<IQvSheetItem>().First(curItem => curItem.ObjectId.Equals(value));
					if (objectToSelect != null)
						_valueControl.SelectedItem = objectToSelect;
					else
					{
						_valueControl.Items.Add(value);
						_valueControl.SelectedItem = value;
					}
				}
			}
		}

		public ObjectIdViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
			: base(wrappedModel, config)
		{
		}

		public override void Init()
		{
			base.Init();
			_valueControl.MaxWidth = 200;
			_valueControl.SelectionChanged += _valueControl_SelectionChanged;
			_valueControl.KeyUp += _valueControl_KeyUp;
			_valueControl.LostKeyboardFocus += _valueControl_LostKeyboardFocus;
		}

		void _valueControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			var cmb = sender as ComboBox;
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

		void _valueControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			UpdateAction(sender, e);
		}

		public override void AddItems(IEnumerable<IQvSheetItem> nodes)
		{
			Logger.Log("AddItems in ObjectIdViewComponent");
			// Each node is cast to the concrete QvSheetItem to reach GraphMode.
			foreach (QvSheetItem node in nodes)
			{
				if (!string.IsNullOrEmpty(node.ObjectId))
				{
					// The mapping is compared case-insensitively; other mappings accept every node
					// that has an id.
					if ((!_action.Config.Mapping.ToLower().Equals("straighttable") && !_action.Config.Mapping.ToLower().Equals("chart")) ||
						node.GraphMode != GraphMode.Analyzer)
					{
						if (!_valueControl.Items.Contains(node))
						{
							_valueControl.Items.Add(node);
							// Value still holds the id string selected before the items arrived.
							if (Value.Equals(node.ObjectId))
							{
								// The handler is detached so that replacing the string with the
								// matching item does not write to the action again.
								_valueControl.SelectionChanged -= _valueControl_SelectionChanged;
								_valueControl.Items.Remove(node.ObjectId);
								_valueControl.SelectedItem = node;
								_valueControl.SelectionChanged += _valueControl_SelectionChanged;
							}
						}
					}
				}
			}
		}

		public override void ClearItems()
		{
			Logger.Log("ClearItems in ObjectIdViewComponent");
			// Detached while clearing, so the emptied selection is not written to the action.
			_valueControl.SelectionChanged -= _valueControl_SelectionChanged;
			_valueControl.Items.Clear();
			_valueControl.SelectionChanged += _valueControl_SelectionChanged;
		}
	}
}

/*
 * Boolean row: the label text moves onto the check box itself, and checking or unchecking writes
 * "True" or "False" to the action property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using velridex.Actions.Configuration;
using velridex.Document;
using velridex.VelteLin;

namespace velridex.Actions.ViewComponents
{
    public class CheckBoxViewComponent : ActionViewComponent<CheckBox>
    {
        
        public CheckBoxViewComponent(IScenarioAction wrappedModel, UiElementConfig config)
            : base(wrappedModel, config)
        {
        }
        
        public override void Init()
        {
            base.Init();
            _valueControl.Content = _label.Text;
            _valueControl.Unchecked += _valueControl_CheckedChanged;
            _valueControl.Checked += _valueControl_CheckedChanged;
            _label.Visibility = Visibility.Hidden;
        }
        
        void _valueControl_CheckedChanged(object sender, RoutedEventArgs e)
        {
            UpdateAction(sender, e);
        }
        
        public override string Value
        {
            // A null IsChecked (indeterminate) yields an empty string.
            get => _valueControl.IsChecked.ToString();
            set
            {
                try
                {
                    // Empty text means unchecked; text that Boolean.Parse rejects is logged and
                    // leaves the box unchanged.
                    _valueControl.IsChecked = !String.IsNullOrEmpty(value) && Boolean.Parse(value);
                }
                catch (Exception e)
                {
                    Logger.Log(e, "");
                }
            }
        }
    }
}

// Stand-in for the Xceed WPF toolkit's DecimalUpDown (Extended.Wpf.Toolkit, not served by NuGet
// here): a text box with up/down buttons holding a nullable decimal kept within Minimum..Maximum.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
  public class DecimalUpDown : UserControl
  {
    public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
      "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DecimalUpDown));

    private readonly TextBox _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
    private decimal? _value;
    /// <summary>
    /// Minimum and Maximum start null, meaning no bound, whereas the toolkit's defaults are
    /// decimal.MinValue and decimal.MaxValue.
    /// </summary>
    private decimal? _minimum;
    private decimal? _maximum;
    private string _formatString = "";
    private bool _updatingText;

    public event RoutedPropertyChangedEventHandler<object> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }

    public DecimalUpDown()
    {
      var up = new RepeatButton { Content = "\u25B2", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
      var down = new RepeatButton { Content = "\u25BC", FontSize = 6, Padding = new Thickness(2, 0, 2, 0) };
      up.Click += (s, e) => Step(1);
      down.Click += (s, e) => Step(-1);
      var buttons = new UniformGrid { Rows = 2, Columns = 1 };
      buttons.Children.Add(up);
      buttons.Children.Add(down);
      var panel = new DockPanel();
      DockPanel.SetDock(buttons, Dock.Right);
      panel.Children.Add(buttons);
      panel.Children.Add(_textBox);
      Content = panel;
      _textBox.LostFocus += (s, e) => CommitText();
      _textBox.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Return) CommitText(); };
      _textBox.GotKeyboardFocus += (s, e) => { if (SelectAllOnGotFocus) _textBox.SelectAll(); };
    }

    /// <summary>
    /// These are plain properties here, not dependency properties as in the toolkit, so a binding
    /// cannot target them.
    /// </summary>
    public decimal? Increment { get; set; } = 1;

    public bool SelectAllOnGotFocus { get; set; }

    public decimal? Minimum
    {
      get { return _minimum; }
      set { _minimum = value; Value = _value; }
    }

    public decimal? Maximum
    {
      get { return _maximum; }
      set { _maximum = value; Value = _value; }
    }

    public string FormatString
    {
      get { return _formatString; }
      set { _formatString = value ?? ""; ShowValue(); }
    }

    /// <summary>
    /// Kept within Minimum..Maximum; a change raises ValueChanged with the old and new value.
    /// </summary>
    public decimal? Value
    {
      get { return _value; }
      set
      {
        var newValue = value;
        if (newValue.HasValue && _minimum.HasValue && newValue < _minimum) newValue = _minimum;
        if (newValue.HasValue && _maximum.HasValue && newValue > _maximum) newValue = _maximum;
        var old = _value;
        _value = newValue;
        ShowValue();
        if (old != newValue)
          RaiseEvent(new RoutedPropertyChangedEventArgs<object>(old, newValue, ValueChangedEvent));
      }
    }

    /// <summary>
    /// The shown text; setting it parses the text into Value (empty text clears it).
    /// </summary>
    public string Text
    {
      get { return _textBox.Text; }
      set { _textBox.Text = value; CommitText(); }
    }

    private void Step(int direction)
    {
      var inc = Increment ?? 1;
      Value = (_value ?? _minimum ?? 0) + direction * inc;
    }

    private void CommitText()
    {
      if (_updatingText) return;
      decimal parsed;
      if (string.IsNullOrWhiteSpace(_textBox.Text))
        Value = null;
      else if (decimal.TryParse(_textBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out parsed))
        Value = parsed;
      else
        ShowValue();
    }

    private void ShowValue()
    {
      _updatingText = true;
      _textBox.Text = _value.HasValue ? _value.Value.ToString(_formatString, CultureInfo.CurrentCulture) : "";
      _updatingText = false;
    }
  }
}

// Stand-in for the Xceed WPF toolkit's DateTimePicker (Extended.Wpf.Toolkit is not served here).
// A text box that holds a date and time: typing a parsable time sets Value, setting Value shows it,
// and every change of Value raises ValueChanged. Only the members the suite calls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
  public class DateTimePicker : TextBox
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
      nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
      nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePicker));

    private bool _syncing;

    public DateTime? Value
    {
      get { return (DateTime?)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public event RoutedPropertyChangedEventHandler<object> ValueChanged
    {
      add { AddHandler(ValueChangedEvent, value); }
      remove { RemoveHandler(ValueChangedEvent, value); }
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);
      if (_syncing)
      {
        return;
      }
      DateTime parsed;
      if (string.IsNullOrWhiteSpace(Text))
      {
        SetSynced(null);
      }
      else if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out parsed))
      {
        SetSynced(parsed);
      }
    }

    private void SetSynced(DateTime? value)
    {
      _syncing = true;
      try { Value = value; }
      finally { _syncing = false; }
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var picker = (DateTimePicker)d;
      if (!picker._syncing)
      {
        picker._syncing = true;
        try { picker.Text = picker.Value?.ToString("G", CultureInfo.CurrentCulture) ?? string.Empty; }
        finally { picker._syncing = false; }
      }
      picker.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
    }
  }
}

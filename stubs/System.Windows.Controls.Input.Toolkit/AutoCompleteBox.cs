// Stand-in for the WPF toolkit's AutoCompleteBox (System.Windows.Controls.Input.Toolkit is not served
// here). An editable combo box: each edit raises TextChanged and Populating; the Populating handler
// sets ItemsSource and calls PopulateComplete, which opens the list of suggestions (filtered by
// FilterMode). Only the members the suite calls.
using System.Collections;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
  /// <summary>
  /// Derives from ComboBox, unlike the toolkit's AutoCompleteBox, which derives from Control, so
  /// Text, SelectedItem and IsDropDownOpen are ComboBox members here.
  /// </summary>
  public class AutoCompleteBox : ComboBox
  {
    public static readonly DependencyProperty FilterModeProperty = DependencyProperty.Register(
      nameof(FilterMode), typeof(AutoCompleteFilterMode), typeof(AutoCompleteBox),
      new PropertyMetadata(AutoCompleteFilterMode.StartsWith));

    public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
      nameof(TextChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteBox));

    public static readonly RoutedEvent PopulatingEvent = EventManager.RegisterRoutedEvent(
      nameof(Populating), RoutingStrategy.Bubble, typeof(PopulatingEventHandler), typeof(AutoCompleteBox));

    private IEnumerable _source;
    private bool _populating;

    public AutoCompleteBox()
    {
      IsEditable = true;
      IsTextSearchEnabled = false;
      AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnEditorTextChanged));
    }

    public AutoCompleteFilterMode FilterMode
    {
      get { return (AutoCompleteFilterMode)GetValue(FilterModeProperty); }
      set { SetValue(FilterModeProperty, value); }
    }

    /// <summary>The suggestions; the list shows those that pass FilterMode.</summary>
    public new IEnumerable ItemsSource
    {
      get { return _source; }
      // A plain field, unlike the toolkit's dependency property: it can't be bound, and a new
      // value takes effect only at the next PopulateComplete.
      set { _source = value; }
    }

    public event RoutedEventHandler TextChanged
    {
      add { AddHandler(TextChangedEvent, value); }
      remove { RemoveHandler(TextChangedEvent, value); }
    }

    public event PopulatingEventHandler Populating
    {
      add { AddHandler(PopulatingEvent, value); }
      remove { RemoveHandler(PopulatingEvent, value); }
    }

    public void PopulateComplete()
    {
      var text = Text ?? string.Empty;
      var items = (_source ?? Enumerable.Empty<object>()).Cast<object>()
        .Where(i => Matches(Convert.ToString(i), text)).ToList();
      // A new list drops the selected item, which would blank the text: the typed text is kept.
      _populating = true;
      base.ItemsSource = items;
      if (Text != text)
      {
        Text = text;
      }
      _populating = false;
      IsDropDownOpen = IsKeyboardFocusWithin && items.Count > 0;
    }

    private bool Matches(string item, string text)
    {
      switch (FilterMode)
      {
        case AutoCompleteFilterMode.None: return true;
        case AutoCompleteFilterMode.Contains: return item.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        default: return item.StartsWith(text, StringComparison.CurrentCultureIgnoreCase);
      }
    }

    private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
    {
      e.Handled = true;
      if (_populating)
      {
        return;
      }
      RaiseEvent(new RoutedEventArgs(TextChangedEvent, this));
      var populating = new PopulatingEventArgs(Text, PopulatingEvent);
      RaiseEvent(populating);
      if (!populating.Cancel)
      {
        PopulateComplete();
      }
    }
  }

  /// <summary>
  /// Keeps only three of the toolkit's filter modes; the case-sensitive, Equals and Custom modes
  /// are absent here.
  /// </summary>
  public enum AutoCompleteFilterMode
  {
    None,
    StartsWith,
    Contains
  }

  public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);

  public class PopulatingEventArgs : RoutedEventArgs
  {
    public PopulatingEventArgs(string parameter, RoutedEvent routedEvent) : base(routedEvent)
    {
      Parameter = parameter;
    }

    public string Parameter { get; private set; }

    public bool Cancel { get; set; }
  }
}

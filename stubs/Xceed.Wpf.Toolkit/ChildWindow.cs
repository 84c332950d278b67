// Stand-in for the Xceed WPF toolkit's ChildWindow (Extended.Wpf.Toolkit, not served by NuGet
// here): a captioned panel laid over its parent, hidden until Show and hidden again by Close.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  /// <summary>
  /// Builds its frame in code and is shown and hidden through Visibility, where the toolkit's
  /// ChildWindow uses its WindowState and a theme template.
  /// </summary>
  public enum WindowStartupLocation { Center, Manual }

  public class ChildWindow : ContentControl
  {
    public static readonly DependencyProperty CaptionProperty =
      DependencyProperty.Register("Caption", typeof(string), typeof(ChildWindow), new PropertyMetadata(""));

    private WindowStartupLocation _startupLocation = WindowStartupLocation.Manual;

    public ChildWindow()
    {
      Visibility = Visibility.Collapsed;
      // Frame: caption bar with a close button above the content.
      var caption = new FrameworkElementFactory(typeof(TextBlock));
      caption.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(CaptionProperty));
      caption.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
      caption.SetValue(MarginProperty, new Thickness(6, 3, 6, 3));
      var close = new FrameworkElementFactory(typeof(Button));
      close.SetValue(ContentProperty, "X");
      close.SetValue(WidthProperty, 20.0);
      close.SetValue(DockPanel.DockProperty, Dock.Right);
      close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => Close()));
      var bar = new FrameworkElementFactory(typeof(DockPanel));
      bar.SetValue(DockPanel.DockProperty, Dock.Top);
      bar.SetValue(Panel.BackgroundProperty, SystemColors.ActiveCaptionBrush);
      bar.AppendChild(close);
      bar.AppendChild(caption);
      var panel = new FrameworkElementFactory(typeof(DockPanel));
      panel.AppendChild(bar);
      panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
      var border = new FrameworkElementFactory(typeof(Border));
      border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
      border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
      border.SetValue(Border.BackgroundProperty, SystemColors.WindowBrush);
      border.AppendChild(panel);
      // A local Template outranks any style setter, so a style can't replace this frame the way it
      // can restyle the toolkit's window.
      Template = new ControlTemplate(typeof(ChildWindow)) { VisualTree = border };
    }

    public string Caption
    {
      get { return (string)GetValue(CaptionProperty); }
      set { SetValue(CaptionProperty, value); }
    }

    /// <summary>
    /// Center places the window in the middle of its parent; Manual leaves its alignment alone.
    /// </summary>
    public WindowStartupLocation WindowStartupLocation
    {
      get { return _startupLocation; }
      set
      {
        _startupLocation = value;
        if (value != WindowStartupLocation.Center) return;
        HorizontalAlignment = HorizontalAlignment.Center;
        VerticalAlignment = VerticalAlignment.Center;
      }
    }

    public void Show()
    {
      Panel.SetZIndex(this, int.MaxValue);
      Visibility = Visibility.Visible;
    }

    public void Close()
    {
      Visibility = Visibility.Collapsed;
    }
  }
}

// Stand-in for the Xceed WPF toolkit (Extended.Wpf.Toolkit), which NuGet does not serve here:
// maps the toolkit's XAML namespace onto the stand-in's controls.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsPrefix("http://schemas.xceed.com/wpf/xaml/toolkit", "xctk")]

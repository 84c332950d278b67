using System;
using System.Windows;
using System.Windows.Interop;
using velridex.VelteLin;
using Resources = velridex.DravaLix.Properties.Resources;

namespace velridex.RunScenario
{
    /// <summary>
    /// Interaction logic for RunScenarioCollectLogsPopup.xaml
    /// </summary>
    public partial class RunScenarioCollectLogsPopup : Window
    {
        public RunScenarioCollectLogsPopup()
        {
            // Turns the resource bitmap into a WPF image source for the window icon; the bitmap
            // handle is released once the icon has copied the pixels.
            var hBitmap = velridex.DravaLix.Properties.Resources.collectlogs32px.GetHbitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hBitmap);
            InitializeComponent();
        }

        private void BtnYes_OnClick(object sender, RoutedEventArgs e)
        {
            // Yes and No both store the "don't ask again" choice in the enableLogCollectionPopup
            // setting; only the dialog result differs.
            if (cbNeverGetLogFiles.IsChecked.GetValueOrDefault())
            {
                GuiSettings.SetSettingsValue("enableLogCollectionPopup", "FALSE", true, false);
            }
            DialogResult = true;
        }

        private void BtnNo_OnClick(object sender, RoutedEventArgs e)
        {
            if (cbNeverGetLogFiles.IsChecked.GetValueOrDefault())
            {
                GuiSettings.SetSettingsValue("enableLogCollectionPopup", "FALSE", true, false);
            }
            DialogResult = false;
        }
    }
}

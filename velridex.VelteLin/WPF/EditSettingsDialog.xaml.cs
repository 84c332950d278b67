/*
 * A WPF dialog that edits settings.xml directly through an XmlDataProvider bound to the file. Save
 * checks each var node with GuiSettings.ValidateSpecificSetting and writes the provider's document
 * over the file. It then reloads GuiSettings, so in-memory values and SettingsChanged subscribers
 * see the new values. The value box takes dropped files or text through the shared CommonEvents
 * handlers.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace velridex.VelteLin.WPF
{
    public partial class EditSettingsDialog
    {
        /// <summary>
        /// Looked up in the window's XAML resources on each access, so it is available only after
        /// InitializeComponent.
        /// </summary>
        private System.Windows.Data.XmlDataProvider settingsData => (System.Windows.Data.XmlDataProvider)Resources["settingsData"];

        public EditSettingsDialog()
        {
            // GetHbitmap creates a GDI bitmap handle for the window icon; the icon keeps a copy, so
            // the handle is deleted once it is built.
            var bitmap = Properties.Resources.settings32px.GetHbitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(bitmap, System.IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(bitmap);
            // Must run before settingsData and txtValue are used, because both come from the XAML.
            InitializeComponent();
            //Data Binding to Settings xml file for winform.
            settingsData.Source = new System.Uri(GuiSettings.SettingsXML);

            //Drag n Drop Enabled
            txtValue.PreviewDragOver += CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver;
            txtValue.Drop += CommonEvents.txtCopyFirstDrop_Drop;
        }

        private void btnSave_OnClick(object sender, RoutedEventArgs e)
        {
            string errorMsg;
            if (!ValidateSettings(out errorMsg))
            {
                MessageOutput.OutputMessage(string.Format("File not saved, ERROR: {0}", errorMsg),
                    MessageOutput.MsgType.ErrorMessage);
                return;
            }

            // LocalPath turns the file URI back into a path, so the edited document overwrites the
            // same settings file.
            settingsData.Document.Save(settingsData.Source.LocalPath);
            // Its result is ignored, so the saved message appears even if the reload fails.
            GuiSettings.ReadSettingsFromXML();

            MessageOutput.OutputMessage(Properties.Resources.Settings_Saved, MessageOutput.MsgType.InformationMessage);
        }

        private bool ValidateSettings(out string errorMsg)
        {
            errorMsg = string.Empty;

            // ReSharper disable once PossibleNullReferenceException
            var varNodes = settingsData.Document.SelectNodes("guisettings/var");

            // A document without matching nodes counts as valid.
            if (varNodes == null) return true;

            foreach (System.Xml.XmlNode node in varNodes)
            {
                if (node.Attributes == null)
                {
                    errorMsg = string.Format("Node missing attributes: {0}", node);
                    return false;
                }

                if (node.Attributes["name"] == null)
                {
                    errorMsg = string.Format("Node missing name attribute: {0}", node);
                    return false;
                }

                try
                {
                    // InnerText joins all nested text, and the first failing setting stops the
                    // loop with its message.
                    if (!GuiSettings.ValidateSpecificSetting(node.Attributes["name"].Value,
                        node.InnerText, out errorMsg)) return false;
                }
                catch (System.Exception ex)
                {
                    // Exceptions from validation are reported with the setting's name instead of
                    // escaping the click handler.
                    errorMsg = $"Error validating value of setting {node.Attributes["name"].Value}. Exception: {ex.Message}";
                    return false;
                }
            }
            return true;
        }
    }
}

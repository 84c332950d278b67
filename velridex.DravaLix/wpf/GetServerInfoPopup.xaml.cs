/*
 * Collects a server name and an output folder, fetches information about that host and writes it
 * to ServerInfo.xml in the folder, reporting each outcome through MessageOutput. The constructor
 * builds the window icon from an embedded bitmap before the XAML content is loaded. Saving first
 * checks both fields, reduces the typed text to a bare host name, then builds ServerInfo and
 * writes it. A handled failure shows an error and returns with the window still open; success
 * closes it. Drag-and-drop handlers hand off to shared CommonEvents routines.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using velridex.VelteLin;
using velridex.DravaLix.Properties;
using DataObject = System.Windows.DataObject;
namespace velridex.DravaLix.wpf
{
    public partial class GetServerInfoPopup : Window
    {
        public GetServerInfoPopup()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            // The HBITMAP from GetHbitmap is a GDI handle; it and the resource bitmap are released
            // once the icon has copied the pixels.
            var bitmap = Properties.Resources.serverinfo32px;
            var iconHandle = bitmap.GetHbitmap();
            Icon = Imaging.CreateBitmapSourceFromHBitmap(iconHandle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(iconHandle);
            bitmap.Dispose();
#pragma warning restore CS0618 // Type or member is obsolete
            InitializeComponent();
        }
        
        #region Control events
        private void BtnBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            // Use the FolderBrowserDialog to select a folder.
            string folder = null;
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                var startupFolder = new DirectoryInfo(System.Windows.Forms.Application.StartupPath);
                // The dialog opens on an Analyzer folder beside the startup folder's parent. For
                // example, a startup path of C:\Tools\bin gives C:\Tools\Analyzer. When the
                // startup folder is a drive root, Parent is null and no folder is preselected.
                dialog.SelectedPath = startupFolder.Parent != null ? startupFolder.Parent.FullName + @"\Analyzer" : "";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    folder = dialog.SelectedPath;
                }
            }
            // A cancelled dialog leaves folder null, so the existing text is kept.
            if (folder != null) txtOutputFolder.Text = folder;
        }
        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            string hostname = txtServer.Text.Trim();
            if (string.IsNullOrWhiteSpace(hostname))
            {
                MessageOutput.OutputMessage(Properties.Resources.You_must_enter_servername_before_getting_server_info, MessageOutput.MsgType.Error);
                return;
            }
            if (string.IsNullOrWhiteSpace(txtOutputFolder.Text.Trim()))
            {
                MessageOutput.OutputMessage(Properties.Resources.You_must_specify_outputfolder_before_pressing_save, MessageOutput.MsgType.Error);
                return;
            }

            try
            {
                var host = "http://" + hostname.Replace("http://", "").Replace("https://", "");
                hostname = new Uri(host).Host;
            }
            catch (Exception exception)
            {
                MessageOutput.OutputMessage($"Error: {Environment.NewLine}{exception.Message}", MessageOutput.MsgType.Error);
                return;
            }


            ServerInfo serverInfo;
            try
            {
                // Only AggregateException is caught here; other exception types propagate out of
                // this handler.
                serverInfo = new ServerInfo(hostname);
            }
            catch (AggregateException exception)
            {
                string error = Properties.Resources.Errors_gettings_server_info;
                // The message starts with the resource header, and each inner exception message is
                // appended on its own line.
                error = exception.InnerExceptions.Aggregate(error, (current, ex) => current + Environment.NewLine + ex.Message);
                MessageOutput.OutputMessage(error, MessageOutput.MsgType.Error);
                return;
            }
            // The file name is fixed, so every save targets ServerInfo.xml in the chosen folder.
            var savePath = txtOutputFolder.Text + @"\ServerInfo.xml";
            
            try
            {
                serverInfo.WriteToXML(savePath);
            }
            catch (Exception excp)
            {
                MessageOutput.OutputMessage(string.Format(Properties.Resources.Error_saving_server_info_to___, savePath) + Environment.NewLine + excp.Message, MessageOutput.MsgType.Error);
                return;
            }
            MessageOutput.OutputMessage(string.Format(Properties.Resources.File_saved, savePath), MessageOutput.MsgType.Success);
            // The window closes only after a successful write, so after any reported error the
            // entered values stay available for another attempt.
            Close();
        }
        /// <summary>
        /// These drop handlers pass the event straight to the shared CommonEvents logic, which
        /// decides what dropped text or folder is accepted.
        /// </summary>
        private void CopyOnDragOver_OnPreviewDragOver(object sender, DragEventArgs e)
        {
            CommonEvents.txtAllowTextAndFileDrop_PreviewDragOver(sender, e);
        }
        private void TxtOutputFolder_OnDrop(object sender, DragEventArgs e)
        {
            CommonEvents.txtCopyFirstFolderDrop_Drop(sender, e);
        }
        private void TxtServer_OnPreviewDrop(object sender, DragEventArgs e)
        {
            CommonEvents.txtCopyHostFromFirstDrop_Drop(sender, e);
        }
        #endregion Control events

    }
}

/*
 * A removable list row that shows an id in its label, can copy it to the clipboard, and asks its
 * owner to remove it by invoking the callback passed in with itself as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using velridex.VelteLin;

namespace velridex.DravaLix.wpf
{
    /// <summary>
    /// Interaction logic for RemoveableLvEntry.xaml
    /// </summary>
    public partial class RemoveableLvEntry : UserControl
    {
        private string _id;
        public string Id
        {
            get => _id;
            private set
            {
                // The label and the field are set together, so the shown text always matches Id.
                lblId.Content = value;
                _id = value;
            }
        }

        private EventHandler _removeEntry;
        public RemoveableLvEntry(string id, EventHandler removeEntry)
        {
            _removeEntry = removeEntry;
            InitializeComponent();
            Id = id;
        }
        ~RemoveableLvEntry()
        {
            _removeEntry = null;
        }

        private void btnRemoveEntry_Click(object sender, RoutedEventArgs e)
        {
            _removeEntry.Invoke(this, EventArgs.Empty);
        }

        private void CopyToClipboard_OnClick(object sender, RoutedEventArgs e)
        {
            // Null, empty or whitespace ids are not copied.
            if (!string.IsNullOrWhiteSpace(Id))
            {
                ClipboardMethods.CopyStringToClipBoard(Id);
            }
        }
    }
}

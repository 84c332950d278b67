using System.Linq;
using System.Windows.Forms;

namespace velridex.VelteLin
{
    public static class ClipboardMethods
    {
        /// <summary>
        /// Joins the items' ToString text with a newline after each, so the result always ends with
        /// a newline; an empty selection yields an empty string, which clears the clipboard since
        /// SetText refuses empty text.
        /// </summary>
        public static void CopySelectedItemstoClipBoard(System.Collections.Generic.IEnumerable<object> selectedItems)
        {
            // ReSharper disable once LocalizableElement
            var text = selectedItems.Aggregate(string.Empty, (current, item) => current + (item + System.Environment.NewLine));
            if (text.Length == 0)
                Clipboard.Clear();
            else
                Clipboard.SetText(text);
        }

        public static void CopyStringToClipBoard(string text)
        {
            Clipboard.SetText(text);
        }
    }
}

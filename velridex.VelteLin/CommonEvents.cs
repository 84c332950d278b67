/*
 * Static WPF event handlers for XAML or code-behind, covering digit-only text input, accepting
 * file or text drags, and turning a drop into text. Each drop handler takes the first dropped file
 * path or the dropped text and writes it, its URI host, or its folder into the sender's Text.
 * GetFileListFromDrop turns a drop into a list of distinct full paths. Handlers set Handled only
 * once they have taken the drop, so other handlers still see events they ignore.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace velridex.VelteLin
{

    public static class CommonEvents
    {
        //Call In XAML: PreviewTextInput="PreviewTextInput_AllowIntergersOnly"
        public static void PreviewTextInput_AllowIntergersOnly(object sender, TextCompositionEventArgs e)
        {
            // Text can hold several characters at once, for example from an input-method
            // composition, and one non-digit rejects the whole input; minus signs and decimal
            // separators are rejected, and Char.IsDigit also accepts digits from non-Latin
            // scripts.
            if (e.Text.Any(c => !Char.IsDigit(c)))
                e.Handled = true;
        }

        //Call in XAML: PreviewDragOver="txtAllowTextAndFileDrop_PreviewDragOver"
        public static void txtAllowTextAndFileDrop_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Effects tells the drag source and cursor whether a drop is allowed here; marking the
            // event handled lets later handlers treat it as settled.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(DataFormats.Text))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
            else
                e.Effects = DragDropEffects.None;
        }

        //Call in XAML: Drop="txtCopyFirstDrop_Drop"
        public static void txtCopyFirstDrop_Drop(object sender, DragEventArgs e)
        {
            // Only TextBox senders are served; any other sender returns without setting Handled.
            var textbox = sender as TextBox;

            if (textbox == null) return;

            // File drops are checked before text, so data carrying both formats yields the first
            // file path.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                // Only the first of the dropped files is used.
                textbox.Text = files[0];
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string text = (string)e.Data.GetData(DataFormats.Text, true);
                textbox.Text = text;
            }
            else return;

            // Reached only when one of the two formats was copied into the box.
            e.Handled = true;
        }

        //Call in XAML: Drop="txtCopyHostFromFirstDrop_Drop"
        public static void txtCopyHostFromFirstDrop_Drop(object sender, DragEventArgs e)
        {
            var textbox = sender as TextBox;

            if (textbox == null) return;

            string firstStringInData;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                firstStringInData = files[0];
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                firstStringInData = (string)e.Data.GetData(DataFormats.Text, true);
            }
            else return;

            try
            {
                var uri = new Uri(firstStringInData);
                textbox.Text = uri.Host;
            }
            catch (Exception ex)
            {
                // Only null or malformed input is swallowed; any other exception propagates to the
                // caller.
                if (!(ex is ArgumentNullException || ex is UriFormatException))
                    throw;
            }

            // Set even when parsing failed, so the dropped text is not inserted anyway.
            e.Handled = true;
        }

        //Call in XAML: Drop="txtCopyFirstFolderDrop_Drop"
        public static void txtCopyFirstFolderDrop_Drop(object sender, DragEventArgs e)
        {
            System.Reflection.PropertyInfo property;
            try
            {
                // Reflection lets any sender with a public instance Text property use this
                // handler, not just TextBox.
                property = sender.GetType().GetProperty("Text", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

                if (property == null)
                {
                    Logger.Log(string.Format(Properties.Resources.ERROR__DragAndDropNoTextProperty, sender));
                    return;
                }
            }
            catch
            {
                // Reflection errors, such as several matching Text properties, are logged like a
                // missing property.
                Logger.Log(string.Format(Properties.Resources.ERROR__DragAndDropNoTextProperty, sender));
                return;
            }

            string firstStringInData;

            //File drop
            if(e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                firstStringInData = files[0];
            }

            //Folder Drop
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                firstStringInData = (string)e.Data.GetData(DataFormats.Text, true);
            }

            //Not a folder or file
            else return;

            // A string with no extension is kept as a folder; otherwise GetDirectoryName drops the
            // file name, so "C:\data\run.jmx" becomes "C:\data" and "C:\data" stays "C:\data".
            firstStringInData = (System.IO.Path.GetExtension(firstStringInData) ?? "").Equals("") ? firstStringInData : System.IO.Path.GetDirectoryName(firstStringInData);

            //The bindingproperty can be transfered via codebehind
            property.SetValue(sender, firstStringInData, null);

            e.Handled = true;
        }

        public static System.Collections.Generic.IEnumerable<string> GetFileListFromDrop(DragEventArgs e)
        {
            string[] strdroplist;

            var ret = new System.Collections.Generic.List<string>();

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Note that you can have more than one file.
                strdroplist = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                var text = (string)e.Data.GetData(DataFormats.Text, false);

                // Splitting on both CR and LF turns "a.txt\r\nb.txt" into "a.txt", "", "b.txt";
                // the empty piece is filtered out below.
                strdroplist = text.Split('\n', '\r');
            }
            else return ret;

            // GetFullPath resolves relative entries against the current directory, so "a.txt" and
            // its absolute form become the same string.
            ret.AddRange(strdroplist.Where(f => !String.IsNullOrEmpty(f)).Select(f => System.IO.Path.GetFullPath(f)));

            // Duplicates are removed after normalisation; a drop with neither format returns an
            // empty sequence.
            return ret.Distinct();
        }

    }
}

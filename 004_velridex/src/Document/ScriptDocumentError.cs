using System.Windows;

namespace velridex.Document {
    /// <summary>
    /// ErrorOwner may be null when no UI element is tied to the error.
    /// </summary>
    public class ScriptDocumentError {
        public UIElement ErrorOwner;
        public string Message;
    }
}

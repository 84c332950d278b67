namespace velridex.Document {
    /// <summary>
    /// ErrorOwner may be null when no UI element is tied to the error. It is typed object so the
    /// document model loads where no WPF assembly exists.
    /// </summary>
    public class ScriptDocumentError {
        public object ErrorOwner;
        public string Message;
    }
}

/*
 * Handler signature that receives a script document after it is saved.
 */
using velridex.Document;

namespace velridex
{
    public delegate void OnScriptDocumentSaved(ScriptDocument document);
}

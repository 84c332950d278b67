/*
 * Handler signature that receives a script document that has changed.
 */
namespace velridex.Document
{
    public delegate void ScriptDocumentChangedEvent(ScriptDocument document);
}

/*
 * Handler signature that receives a script document once it is loaded.
 */
namespace velridex.Document
{
    public delegate void ScriptDocumentLoadedEvent(ScriptDocument document);
}

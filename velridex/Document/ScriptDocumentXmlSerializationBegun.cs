/*
 * Handler signature for the start of a script document's XML serialization.
 */
namespace velridex.Document
{
    public delegate void ScriptDocumentXmlSerializationBegun(ScriptDocument document);
}

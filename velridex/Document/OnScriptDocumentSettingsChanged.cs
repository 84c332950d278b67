/*
 * Handler signature that receives the changed script document settings.
 */
namespace velridex.Document
{
    public delegate void OnScriptDocumentSettingsChanged(ScriptDocumentSettings settings);
}

/*
 * Handler signature that receives the changed set of script variables.
 */
namespace velridex.Document
{
    public delegate void ScriptVariablesChanged(ScriptVariables vars);
}

/*
 * Parameterless handler signature raised when the set of actions changes.
 */
namespace velridex.UserControls
{
    public delegate void ActionsChanged();
}

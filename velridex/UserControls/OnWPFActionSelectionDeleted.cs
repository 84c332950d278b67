/*
 * Handler that receives the selection control whose action was deleted.
 */
namespace velridex.UserControls
{
    public delegate void OnWPFActionSelectionDeleted(ActionSelectionWPFControl sender);
}

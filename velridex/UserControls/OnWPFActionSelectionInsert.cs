/*
 * Handler that receives the selection control and a before flag, which defaults to false.
 */
namespace velridex.UserControls
{
    public delegate void OnWPFActionSelectionInsert(ActionSelectionWPFControl sender, bool before= false);
}

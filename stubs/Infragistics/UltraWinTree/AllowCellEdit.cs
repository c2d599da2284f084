// Stand-in for Infragistics UltraWinTree: whether a node's text may be edited in place.
namespace Infragistics.Win.UltraWinTree
{
    public enum AllowCellEdit
    {
        Default,
        ReadOnly
    }
}

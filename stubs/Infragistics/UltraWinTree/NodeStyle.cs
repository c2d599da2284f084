// Stand-in for Infragistics UltraWinTree: the styles a tree node is drawn with.
namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Default takes the style of the tree's Override.
    /// </summary>
    public enum NodeStyle
    {
        Default,
        Standard,
        CheckBox
    }
}

// Stand-in for Infragistics UltraWinTree: settings that a node, or the whole tree, overrides.
namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// A node's Override wins over the tree's; NodeStyle.Default leaves the choice to the tree.
    /// </summary>
    public class Override
    {
        #region fields
        private NodeStyle m_nodeStyle = NodeStyle.Default;
        #endregion

        #region properties
        public NodeStyle NodeStyle
        {
            get { return m_nodeStyle; }
            set { m_nodeStyle = value; }
        }
        #endregion
    }
}

// Stand-in for Infragistics UltraWinTree: the images shown to the left of a node's text.
namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Images are indexes into the tree's ImageList. A TreeView node shows one image, so the
    /// first one added is the one drawn.
    /// </summary>
    public class LeftImagesCollection
    {
        #region fields
        private UltraTreeNode m_node;
        private int m_count;
        #endregion

        #region constructor
        internal LeftImagesCollection(UltraTreeNode node)
        {
            m_node = node;
        }
        #endregion

        #region public methods
        public void Add(int imageIndex)
        {
            if (m_count == 0)
            {
                m_node.ImageIndex = imageIndex;
                m_node.SelectedImageIndex = imageIndex;
            }
            m_count++;
        }
        #endregion
    }
}

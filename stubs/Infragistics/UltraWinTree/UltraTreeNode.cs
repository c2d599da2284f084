// Stand-in for Infragistics UltraWinTree: a node of the UltraTree, kept as a Windows Forms TreeNode.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// Text, Tag and the child Nodes are the TreeNode's own; the check state is the TreeNode's
    /// Checked flag.
    /// </summary>
    public class UltraTreeNode : TreeNode
    {
        #region fields
        private Override m_override;
        private LeftImagesCollection m_leftImages;
        private AllowCellEdit m_allowCellEdit = AllowCellEdit.Default;
        #endregion

        #region constructor
        public UltraTreeNode()
        {
        }
        #endregion

        #region properties
        public Override Override
        {
            get
            {
                if (m_override == null)
                {
                    m_override = new Override();
                }
                return m_override;
            }
        }

        public LeftImagesCollection LeftImages
        {
            get
            {
                if (m_leftImages == null)
                {
                    m_leftImages = new LeftImagesCollection(this);
                }
                return m_leftImages;
            }
        }

        /// <summary>
        /// ReadOnly keeps the tree from starting a label edit on this node.
        /// </summary>
        public AllowCellEdit AllowCellEdit
        {
            get { return m_allowCellEdit; }
            set { m_allowCellEdit = value; }
        }

        public CheckState CheckedState
        {
            get { return Checked ? CheckState.Checked : CheckState.Unchecked; }
            set { Checked = value == CheckState.Checked; }
        }

        /// <summary>
        /// The node's own style, or else the tree's.
        /// </summary>
        internal NodeStyle NodeStyleResolved
        {
            get
            {
                if (m_override != null && m_override.NodeStyle != NodeStyle.Default)
                {
                    return m_override.NodeStyle;
                }
                UltraTree tree = TreeView as UltraTree;
                if (tree != null)
                {
                    return tree.Override.NodeStyle;
                }
                return NodeStyle.Default;
            }
        }
        #endregion
    }
}

// Stand-in for Infragistics UltraWinTree: the data of an event about one node.
using System;

namespace Infragistics.Win.UltraWinTree
{
    public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        #region fields
        private UltraTreeNode m_treeNode;
        #endregion

        #region constructor
        public NodeEventArgs(UltraTreeNode treeNode)
        {
            m_treeNode = treeNode;
        }
        #endregion

        #region properties
        public UltraTreeNode TreeNode
        {
            get { return m_treeNode; }
        }
        #endregion
    }
}

// Stand-in for Infragistics UltraWinTree: the UltraTree control, built on the Windows Forms TreeView.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    /// <summary>
    /// A TreeView whose check boxes follow the tree's Override (NodeStyle.CheckBox). A node whose
    /// own Override is NodeStyle.Standard cannot be checked: the TreeView draws a box on every node,
    /// so the change is refused instead. AfterCheck reports the checked node.
    /// </summary>
    public class UltraTree : TreeView, ISupportInitialize
    {
        #region fields
        private Override m_override;
        private Appearance m_appearance;
        private Color m_imageTransparentColor = Color.Empty;
        #endregion

        #region events
        public new event AfterNodeChangedEventHandler AfterCheck;
        #endregion

        #region constructor
        public UltraTree()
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
            set
            {
                m_override = value;
                ApplyOverride();
            }
        }

        public Appearance Appearance
        {
            get
            {
                if (m_appearance == null)
                {
                    m_appearance = new Appearance();
                }
                return m_appearance;
            }
            set { m_appearance = value; }
        }

        public Color ImageTransparentColor
        {
            get { return m_imageTransparentColor; }
            set { m_imageTransparentColor = value; }
        }
        #endregion

        #region ISupportInitialize Members
        public void BeginInit()
        {
        }

        /// <summary>
        /// Applies the Override, whose settings may have changed since it was assigned.
        /// </summary>
        public void EndInit()
        {
            ApplyOverride();
        }
        #endregion

        #region protected methods
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (node != null && node.NodeStyleResolved != NodeStyle.CheckBox)
            {
                e.Cancel = true;
            }
            base.OnBeforeCheck(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            AfterNodeChangedEventHandler handler = AfterCheck;
            if (handler != null)
            {
                handler(this, new NodeEventArgs((UltraTreeNode)e.Node));
            }
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            UltraTreeNode node = e.Node as UltraTreeNode;
            if (node != null && node.AllowCellEdit == AllowCellEdit.ReadOnly)
            {
                e.CancelEdit = true;
            }
            base.OnBeforeLabelEdit(e);
        }
        #endregion

        #region private methods
        private void ApplyOverride()
        {
            CheckBoxes = Override.NodeStyle == NodeStyle.CheckBox;
        }
        #endregion
    }
}

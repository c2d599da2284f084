/*
 * Lets the user choose which observation groups of a model count toward the PEST objective
 * function. Initialize builds the designer layout once. LoadObservationsGroups then reads every
 * object of the model, splits the groups into heads, concentrations and flows, and turns each
 * group into a checkable tree node under one of three root nodes. A node starts checked when its
 * group's IsPESTGroup flag is set, and such groups go into m_pestGroups, the list the grid is
 * bound to. Checking or unchecking a node later sets that flag and adds the group to or removes it
 * from the list, so the grid always shows the current selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;

using Infragistics.Win.UltraWinTree;
using Portal.Infrastructure.Layout.UI;
using Velroren.Welnenex.AquaMod.I18n;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    public class ObjectiveFunctionControl : WizardStateControl
    {
        /// <summary>
        /// Model whose objects are the observation groups; it is read on every Initialize, not only
        /// once.
        /// </summary>
        private IModel m_collection;
        /// <summary>
        /// Set after the first Initialize so the designer layout is never built twice.
        /// </summary>
        private bool m_initialized;

        private System.ComponentModel.IContainer components;
        private UltraTree ultraTreeObservationGroup;
        private DataGridView grdPestObservationGroup;
        private ImageList treeImageList;
        private DisposingSplitContainer splitContainer1;
        private DataGridViewTextBoxColumn TargetType;
        private DataGridViewTextBoxColumn Observations;
        private DataGridViewTextBoxColumn SerializationMode;
        private DataGridViewTextBoxColumn Model;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn Caption;
        private DataGridViewTextBoxColumn ObservationsNumber;
        private DataGridViewTextBoxColumn Average;
        private DataGridViewTextBoxColumn ObservationPointCount;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewTextBoxColumn Min;
        private DataGridViewTextBoxColumn Id;
        private DataGridViewTextBoxColumn Max;
        private DataGridViewTextBoxColumn Unit;
        private DataGridViewTextBoxColumn Weight;

        /// <summary>
        /// Per-type lists, cleared and refilled on each load; they exist only to sort the groups
        /// before the tree nodes are made.
        /// </summary>
        private List<ObservationsDataPluginWrapper> m_heads = new List<ObservationsDataPluginWrapper>();
        private List<ObservationsDataPluginWrapper> m_concentrations = new List<ObservationsDataPluginWrapper>();
        private List<ObservationsDataPluginWrapper> m_flows = new List<ObservationsDataPluginWrapper>();

        /// <summary>
        /// Groups currently chosen for PEST; the grid is bound to this list, so adding or removing
        /// a group adds or removes its row. It is not cleared on reload, so each add is guarded by
        /// Contains.
        /// </summary>
        private BindingList<ObservationsDataPlugin> m_pestGroups = new BindingList<ObservationsDataPlugin>();

        /// <summary>
        /// Only stores the model; controls and data are set up later in Initialize.
        /// </summary>
        public ObjectiveFunctionControl(IModel observationGroups)
            : base()
        {
            m_collection = observationGroups;
        }

        /// <summary>
        /// The designer layout is built here rather than in the constructor, the first time only;
        /// later calls fill the tree anew. Header texts are set after it so the localized strings
        /// replace the designer defaults.
        /// </summary>
        public override void Initialize()
        {
            if (!m_initialized)
            {
                InitializeComponent();
            }
            m_initialized = true;
            // Without this, each later Initialize would add a second set of root nodes.
            ultraTreeObservationGroup.Nodes.Clear();

            grdPestObservationGroup.DataSource = m_pestGroups;

            TargetType.HeaderText = AquaModResourceManager.Instance().GetString("PestCalibrationTargetType");
            Caption.HeaderText = AquaModResourceManager.Instance().GetString("PestObservationGroup");
            ObservationsNumber.HeaderText = AquaModResourceManager.Instance().GetString("PestObservationsNumber");
            Average.HeaderText = AquaModResourceManager.Instance().GetString("PestAverage");
            Min.HeaderText = AquaModResourceManager.Instance().GetString("PestMinShort");
            Max.HeaderText = AquaModResourceManager.Instance().GetString("PestMaxShort");
            Unit.HeaderText = AquaModResourceManager.Instance().GetString("PestUnit");
            Weight.HeaderText = AquaModResourceManager.Instance().GetString("PestWeight");

            LoadObservationsGroups(m_collection);
        }

        private void LoadObservationsGroups(IModel observationGroups)
        {
            // Root nodes use NodeStyle.Standard, overriding the tree-wide CheckBox style, so only
            // group nodes show a checkbox.
            UltraTreeNode headsGroup = new UltraTreeNode();
            headsGroup.Text = AquaModResourceManager.Instance().GetString("PestHead");
            headsGroup.LeftImages.Add(0);
            headsGroup.AllowCellEdit = AllowCellEdit.ReadOnly;
            headsGroup.Override.NodeStyle = NodeStyle.Standard;

            UltraTreeNode concentrationsGroup = new UltraTreeNode();
            concentrationsGroup.Text = AquaModResourceManager.Instance().GetString("PestConcentration");
            concentrationsGroup.LeftImages.Add(0);
            concentrationsGroup.Override.NodeStyle = NodeStyle.Standard;

            UltraTreeNode flowsGroup = new UltraTreeNode();
            flowsGroup.Text = AquaModResourceManager.Instance().GetString("PestFlow");
            flowsGroup.LeftImages.Add(0);
            flowsGroup.Override.NodeStyle = NodeStyle.Standard;

            m_heads.Clear();
            m_concentrations.Clear();
            m_flows.Clear();
            ObservationsDataPlugin data;
            // Target types other than Head, Concentration and Flow match no case and are left out
            // of the tree.
            for (int index = 0; index < observationGroups.Count; index++)
            {
                data = observationGroups.GetObjectByIndex(index) as ObservationsDataPlugin;
                switch (data.TargetType)
                {
                    case ObservationType.Head:
                        // The implicit operator on the wrapper turns the plugin into a wrapper
                        // here.
                        m_heads.Add(data);
                        break;
                    case ObservationType.Concentration:
                        m_concentrations.Add(data);
                        break;
                    case ObservationType.Flow:
                        m_flows.Add(data);
                        break;
                }
            }

            // Every entry has the same TargetType, so CompareTo falls through to Caption and the
            // nodes come out in caption order.
            m_heads.Sort();
            foreach (ObservationsDataPluginWrapper head in m_heads)
            {
                UltraTreeNode node = new UltraTreeNode();
                node.Text = head.Caption;
                // The tag holds the plugin itself, which NodeCheckedChanged reads back when the
                // box is toggled.
                node.Tag = head.ObservationsData;
                if (head.ObservationsData.IsPESTGroup)
                {
                    // A group still in the list from an earlier load is not added again.
                    if (!m_pestGroups.Contains(head.ObservationsData))
                    {
                        m_pestGroups.Add(head.ObservationsData);
                    }
                    node.CheckedState = CheckState.Checked;
                }
                else
                {
                    node.CheckedState = CheckState.Unchecked;
                }
                headsGroup.Nodes.Add(node);
            }

            m_concentrations.Sort();
            foreach (ObservationsDataPluginWrapper concentration in m_concentrations)
            {
                UltraTreeNode node = new UltraTreeNode();
                node.Text = concentration.Caption;
                node.Tag = concentration.ObservationsData;
                if (concentration.ObservationsData.IsPESTGroup)
                {
                    if (!m_pestGroups.Contains(concentration.ObservationsData))
                    {
                        m_pestGroups.Add(concentration.ObservationsData);
                    }
                    node.CheckedState = CheckState.Checked;
                }
                else
                {
                    node.CheckedState = CheckState.Unchecked;
                }
                concentrationsGroup.Nodes.Add(node);
            }

            m_flows.Sort();
            foreach (ObservationsDataPluginWrapper flow in m_flows)
            {
                UltraTreeNode node = new UltraTreeNode();
                node.Text = flow.Caption;
                node.Tag = flow.ObservationsData;
                if (flow.ObservationsData.IsPESTGroup)
                {
                    if (!m_pestGroups.Contains(flow.ObservationsData))
                    {
                        m_pestGroups.Add(flow.ObservationsData);
                    }
                    node.CheckedState = CheckState.Checked;
                }
                else
                {
                    node.CheckedState = CheckState.Unchecked;
                }
                flowsGroup.Nodes.Add(node);
            }

            // Roots are added last, in the fixed order heads, concentrations, flows.
            ultraTreeObservationGroup.Nodes.Add(headsGroup);
            ultraTreeObservationGroup.Nodes.Add(concentrationsGroup);
            ultraTreeObservationGroup.Nodes.Add(flowsGroup);
        }

        /// <summary>
        /// Handles the tree's AfterCheck event. It writes the new state back to the group's
        /// IsPESTGroup flag, so the choice lasts on the model object and the next load shows it. It
        /// also keeps m_pestGroups in step, which adds or removes the grid row.
        /// </summary>
        private void NodeCheckedChanged(object obj, NodeEventArgs args)
        {
            ObservationsDataPlugin data = (ObservationsDataPlugin)args.TreeNode.Tag;
            if (args.TreeNode.CheckedState == CheckState.Checked)
            {
                data.IsPESTGroup = true;
                if (!m_pestGroups.Contains(data))
                {
                    m_pestGroups.Add(data);
                }
            }
            else
            {
                data.IsPESTGroup = false;
                if (m_pestGroups.Contains((data)))
                {
                    m_pestGroups.Remove(data);
                }
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the tree's image list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: tree on the left and grid on the right of the split container. Of the
        /// visible grid columns, only Weight is not read-only, so it is the one value the user can
        /// edit in the grid.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectiveFunctionControl));
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinTree.Override override1 = new Infragistics.Win.UltraWinTree.Override();
            this.ultraTreeObservationGroup = new Infragistics.Win.UltraWinTree.UltraTree();
            this.treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.grdPestObservationGroup = new System.Windows.Forms.DataGridView();
            this.splitContainer1 = new Portal.Infrastructure.Layout.UI.DisposingSplitContainer();
            this.TargetType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Observations = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SerializationMode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Model = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Type = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Caption = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ObservationsNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Average = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ObservationPointCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Min = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Max = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Unit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Weight = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeObservationGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPestObservationGroup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraTreeObservationGroup
            // 
            appearance1.ImageAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraTreeObservationGroup.Appearance = appearance1;
            this.ultraTreeObservationGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraTreeObservationGroup.ImageList = this.treeImageList;
            this.ultraTreeObservationGroup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ultraTreeObservationGroup.Location = new System.Drawing.Point(0, 0);
            this.ultraTreeObservationGroup.Name = "ultraTreeObservationGroup";
            override1.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.CheckBox;
            this.ultraTreeObservationGroup.Override = override1;
            this.ultraTreeObservationGroup.Size = new System.Drawing.Size(126, 441);
            this.ultraTreeObservationGroup.TabIndex = 0;
            this.ultraTreeObservationGroup.AfterCheck += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(this.NodeCheckedChanged);
            // 
            // treeImageList
            // 
            this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
            this.treeImageList.TransparentColor = System.Drawing.Color.Magenta;
            this.treeImageList.Images.SetKeyName(0, "Folder.bmp");
            // 
            // grdPestObservationGroup
            // 
            this.grdPestObservationGroup.AllowUserToAddRows = false;
            this.grdPestObservationGroup.AllowUserToDeleteRows = false;
            this.grdPestObservationGroup.AllowUserToResizeRows = false;
            this.grdPestObservationGroup.AutoGenerateColumns = false;
            this.grdPestObservationGroup.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdPestObservationGroup.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdPestObservationGroup.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.TargetType,
            this.Observations,
            this.SerializationMode,
            this.Model,
            this.Type,
            this.Caption,
            this.ObservationsNumber,
            this.Average,
            this.ObservationPointCount,
            this.Description,
            this.Min,
            this.Id,
            this.Max,
            this.Unit,
            this.Weight});
            this.grdPestObservationGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdPestObservationGroup.Location = new System.Drawing.Point(0, 0);
            this.grdPestObservationGroup.MultiSelect = false;
            this.grdPestObservationGroup.Name = "grdPestObservationGroup";
            this.grdPestObservationGroup.RowHeadersVisible = false;
            this.grdPestObservationGroup.RowTemplate.Height = 24;
            this.grdPestObservationGroup.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.grdPestObservationGroup.Size = new System.Drawing.Size(768, 441);
            this.grdPestObservationGroup.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.ultraTreeObservationGroup);
            this.splitContainer1.Panel2.Controls.Add(this.grdPestObservationGroup);
            this.splitContainer1.Size = new System.Drawing.Size(904, 441);
            this.splitContainer1.SplitterDistance = 126;
            this.splitContainer1.SplitterWidth = 10;
            this.splitContainer1.TabIndex = 2;
            // 
            // TargetType
            // 
            this.TargetType.DataPropertyName = "TargetType";
            this.TargetType.FillWeight = 182F;
            this.TargetType.HeaderText = "Calibration Target Type";
            this.TargetType.Name = "TargetType";
            this.TargetType.ReadOnly = true;
            this.TargetType.Width = 182;
            // 
            // Observations
            // 
            this.Observations.DataPropertyName = "Observations";
            this.Observations.HeaderText = "Observations";
            this.Observations.Name = "Observations";
            this.Observations.Visible = false;
            // 
            // SerializationMode
            // 
            this.SerializationMode.DataPropertyName = "SerializationMode";
            this.SerializationMode.HeaderText = "SerializationMode";
            this.SerializationMode.Name = "SerializationMode";
            this.SerializationMode.Visible = false;
            // 
            // Model
            // 
            this.Model.DataPropertyName = "Model";
            this.Model.HeaderText = "Model";
            this.Model.Name = "Model";
            this.Model.Visible = false;
            // 
            // Type
            // 
            this.Type.DataPropertyName = "Type";
            this.Type.HeaderText = "Type";
            this.Type.Name = "Type";
            this.Type.Visible = false;
            // 
            // Caption
            // 
            this.Caption.DataPropertyName = "Caption";
            this.Caption.FillWeight = 154F;
            this.Caption.HeaderText = "Observation Group";
            this.Caption.Name = "Caption";
            this.Caption.ReadOnly = true;
            this.Caption.Width = 154;
            // 
            // ObservationsNumber
            // 
            this.ObservationsNumber.DataPropertyName = "ObservationsNumber";
            this.ObservationsNumber.FillWeight = 187F;
            this.ObservationsNumber.HeaderText = "Number of Observations";
            this.ObservationsNumber.Name = "ObservationsNumber";
            this.ObservationsNumber.ReadOnly = true;
            this.ObservationsNumber.Width = 187;
            // 
            // Average
            // 
            this.Average.DataPropertyName = "Average";
            this.Average.FillWeight = 70F;
            this.Average.HeaderText = "Average";
            this.Average.Name = "Average";
            this.Average.ReadOnly = true;
            this.Average.Width = 86;
            // 
            // ObservationPointCount
            // 
            this.ObservationPointCount.DataPropertyName = "ObservationPointCount";
            this.ObservationPointCount.HeaderText = "ObservationPointCount";
            this.ObservationPointCount.Name = "ObservationPointCount";
            this.ObservationPointCount.Visible = false;
            // 
            // Description
            // 
            this.Description.DataPropertyName = "Description";
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.Visible = false;
            // 
            // Min
            // 
            this.Min.DataPropertyName = "Min";
            this.Min.FillWeight = 40F;
            this.Min.HeaderText = "Min";
            this.Min.Name = "Min";
            this.Min.ReadOnly = true;
            this.Min.Width = 55;
            // 
            // Id
            // 
            this.Id.DataPropertyName = "Id";
            this.Id.HeaderText = "Id";
            this.Id.Name = "Id";
            this.Id.Visible = false;
            // 
            // Max
            // 
            this.Max.DataPropertyName = "Max";
            this.Max.FillWeight = 40F;
            this.Max.HeaderText = "Max";
            this.Max.Name = "Max";
            this.Max.ReadOnly = true;
            this.Max.Width = 58;
            // 
            // Unit
            // 
            this.Unit.DataPropertyName = "Unit";
            this.Unit.FillWeight = 40F;
            this.Unit.HeaderText = "Unit";
            this.Unit.Name = "Unit";
            this.Unit.ReadOnly = true;
            this.Unit.Width = 58;
            // 
            // Weight
            // 
            this.Weight.DataPropertyName = "Weight";
            this.Weight.FillWeight = 55F;
            this.Weight.HeaderText = "Weight";
            this.Weight.Name = "Weight";
            this.Weight.Width = 77;
            // 
            // ObjectiveFunctionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ObjectiveFunction";
            this.Size = new System.Drawing.Size(904, 441);
            ((System.ComponentModel.ISupportInitialize)(this.ultraTreeObservationGroup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPestObservationGroup)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Pairs a plugin with an ordering so List.Sort can arrange the groups.
        /// </summary>
        private class ObservationsDataPluginWrapper : IComparable<ObservationsDataPluginWrapper>
        {
            private ObservationsDataPlugin data;

            public ObservationsDataPluginWrapper(ObservationsDataPlugin ObservationsData)
                : base()
            {
                data = ObservationsData;
            }

            /// <summary>
            /// Lets a plugin be added straight to a wrapper list; each conversion makes a new
            /// wrapper around the same plugin.
            /// </summary>
            public static implicit operator ObservationsDataPluginWrapper(ObservationsDataPlugin ObservationsData)
            {
                return new ObservationsDataPluginWrapper(ObservationsData);
            }

            public ObservationType TargetType
            {
                get { return data.TargetType; }
            }

            public string Caption
            {
                get { return data.Caption; }
            }

            public ObservationsDataPlugin ObservationsData
            {
                get { return data; }
            }

            #region IComparable<ObservationsDataPluginWrapper> Members

            /// <summary>
            /// Orders first by the TargetType enum value, then by Caption. For two Head groups "B"
            /// and "A", the types are equal, so the string comparison puts "A" first.
            /// </summary>
            public int CompareTo(ObservationsDataPluginWrapper other)
            {
                if (TargetType != other.TargetType)
                {
                    return TargetType.CompareTo(other.TargetType);
                }
                else
                {
                    return Caption.CompareTo(other.Caption);
                }
            }

            #endregion
        }
    }
}

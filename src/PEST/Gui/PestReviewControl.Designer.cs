using System;
using System.Windows.Forms;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    partial class PestReviewControl : Velroren.Welnenex.AquaMod.Workflow.WizardStateControl
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(components != null)
                    components.Dispose();

                // The controls exist only once Initialize has run.
                if(panel1 != null)
                    panel1.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.pnlView3D = new Portal.Infrastructure.Layout.UI.DisposingPanel();
            this.splitContainer1 = new Portal.Infrastructure.Layout.UI.DisposingSplitContainer();
            this.pestZoneOptimizationDataGrid = new System.Windows.Forms.DataGridView();
            this.Zone = new Velroren.Welnenex.AquaMod.Business.PEST.Gui.DataGridViewCheckBoxLabelColumn();
            this.ShowIn3DView = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ZoneName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KrigingSettings = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.zoneParameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Kriging = new System.Windows.Forms.DataGridViewButtonColumn();
            this.Regularization = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.IsTiedTo = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Transformation = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Parameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pestParameterDataGrid = new System.Windows.Forms.DataGridView();
            this.panel1 = new Portal.Infrastructure.Layout.UI.DisposingPanel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pestZoneOptimizationDataGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pestParameterDataGrid)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlView3D
            // 
            this.pnlView3D.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlView3D.Location = new System.Drawing.Point(424, 3);
            this.pnlView3D.Name = "pnlView3D";
            this.pnlView3D.Size = new System.Drawing.Size(424, 466);
            this.pnlView3D.TabIndex = 1;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Left;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.pestParameterDataGrid);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pestZoneOptimizationDataGrid);
            this.splitContainer1.Size = new System.Drawing.Size(418, 472);
            this.splitContainer1.SplitterDistance = 156;
            this.splitContainer1.TabIndex = 0;
            // 
            // pestZoneOptimizationDataGrid
            // 
            this.pestZoneOptimizationDataGrid.AllowUserToAddRows = false;
            this.pestZoneOptimizationDataGrid.AllowUserToDeleteRows = false;
            this.pestZoneOptimizationDataGrid.AllowUserToResizeColumns = true;
            this.pestZoneOptimizationDataGrid.AllowUserToResizeRows = false;
            this.pestZoneOptimizationDataGrid.AutoGenerateColumns = false;
            this.pestZoneOptimizationDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.pestZoneOptimizationDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.pestZoneOptimizationDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Zone,
            this.ShowIn3DView,
            this.ZoneName,
            this.KrigingSettings,
            this.zoneParameter,
            this.Kriging});
            this.pestZoneOptimizationDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pestZoneOptimizationDataGrid.Location = new System.Drawing.Point(0, 0);
            this.pestZoneOptimizationDataGrid.MultiSelect = false;
            this.pestZoneOptimizationDataGrid.Name = "pestZoneOptimizationDataGrid";
            this.pestZoneOptimizationDataGrid.RowHeadersVisible = false;
            this.pestZoneOptimizationDataGrid.RowTemplate.Height = 24;
            this.pestZoneOptimizationDataGrid.Size = new System.Drawing.Size(418, 312);
            this.pestZoneOptimizationDataGrid.TabIndex = 0;
            this.pestZoneOptimizationDataGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.pestZoneOptimizationDataGrid_CellContentClick);
            // 
            // Zone
            // 
            this.Zone.DataPropertyName = "ShowIn3DView";
            this.Zone.HeaderText = "Zone";
            this.Zone.LabelPropertyName = "ZoneName";
            this.Zone.Name = "Zone";
            // 
            // ShowIn3DView
            // 
            this.ShowIn3DView.DataPropertyName = "ShowIn3DView";
            this.ShowIn3DView.HeaderText = "ShowIn3DView";
            this.ShowIn3DView.Name = "ShowIn3DView";
            this.ShowIn3DView.Visible = false;
            // 
            // ZoneName
            // 
            this.ZoneName.DataPropertyName = "ZoneName";
            this.ZoneName.HeaderText = "ZoneName";
            this.ZoneName.Name = "ZoneName";
            this.ZoneName.Visible = false;
            // 
            // KrigingSettings
            // 
            this.KrigingSettings.DataPropertyName = "KrigingSettings";
            this.KrigingSettings.HeaderText = "KrigingSettings";
            this.KrigingSettings.Name = "KrigingSettings";
            this.KrigingSettings.Visible = false;
            // 
            // zoneParameter
            // 
            this.zoneParameter.DataPropertyName = "Parameter";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.zoneParameter.DefaultCellStyle = dataGridViewCellStyle1;
            this.zoneParameter.HeaderText = "Parameter";
            this.zoneParameter.Name = "zoneParameter";
            this.zoneParameter.ReadOnly = true;
            // 
            // Kriging
            // 
            this.Kriging.HeaderText = "Kriging";
            this.Kriging.Name = "Kriging";
            this.Kriging.Text = "...";
            this.Kriging.UseColumnTextForButtonValue = true;
            // 
            // Regularization
            // 
            this.Regularization.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.Regularization.DropDownWidth = 140;
            this.Regularization.HeaderText = "Regularization";
            this.Regularization.Name = "Regularization";
            // 
            // IsTiedTo
            // 
            this.IsTiedTo.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.IsTiedTo.DropDownWidth = 140;
            this.IsTiedTo.HeaderText = "IsTiedTo";
            this.IsTiedTo.Name = "IsTiedTo";
            // 
            // Transformation
            // 
            this.Transformation.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
            this.Transformation.DropDownWidth = 140;
            this.Transformation.HeaderText = "Transformation";
            this.Transformation.Name = "Transformation";
            // 
            // Parameter
            // 
            this.Parameter.HeaderText = "Parameter";
            this.Parameter.Name = "Parameter";
            this.Parameter.ReadOnly = true;
            // 
            // pestParameterDataGrid
            // 
            this.pestParameterDataGrid.AllowUserToAddRows = false;
            this.pestParameterDataGrid.AllowUserToDeleteRows = false;
            this.pestParameterDataGrid.AllowUserToResizeColumns = true;
            this.pestParameterDataGrid.AllowUserToResizeRows = false;
            this.pestParameterDataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.pestParameterDataGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.pestParameterDataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.pestParameterDataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Parameter,
            this.Transformation,
            this.IsTiedTo,
            this.Regularization});
            this.pestParameterDataGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pestParameterDataGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.pestParameterDataGrid.Location = new System.Drawing.Point(0, 0);
            this.pestParameterDataGrid.MultiSelect = false;
            this.pestParameterDataGrid.Name = "pestParameterDataGrid";
            this.pestParameterDataGrid.RowHeadersVisible = false;
            this.pestParameterDataGrid.RowTemplate.Height = 24;
            this.pestParameterDataGrid.Size = new System.Drawing.Size(418, 156);
            this.pestParameterDataGrid.TabIndex = 0;
            this.pestParameterDataGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.pestParameterDataGrid_CellClick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitContainer1);
            this.panel1.Controls.Add(this.pnlView3D);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(848, 472);
            this.panel1.TabIndex = 2;
            // 
            // PestReviewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(844, 409);
            this.Controls.Add(this.panel1);
            this.Name = "PestReviewControl";
            this.Size = new System.Drawing.Size(848, 472);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pestZoneOptimizationDataGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pestParameterDataGrid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        internal class PestZoneSettings
        {
            PestZonePlugin m_pestZone;
            bool m_showIn3DView;
            string m_krigingSettings;

            internal PestZoneSettings(PestZonePlugin pestZonePlugin)
            {
                m_pestZone = pestZonePlugin;
                m_showIn3DView = true;
                m_krigingSettings = string.Empty;
            }

            public string ZoneName
            {
                get { return m_pestZone.Caption; }
            }

            public string Parameter
            {
                get { return m_pestZone.ParamType; }
            }

            public bool ShowIn3DView
            {
                get { return m_showIn3DView; }
                set { m_showIn3DView = value; }
            }

            public PestZonePlugin PestZone()
            {
                return m_pestZone;
            }

            public string KrigingSettings
            {
                get { return m_krigingSettings; }
            }
        }
        
        #endregion
        
        private Velroren.Welnenex.AquaMod.Graphics3D.View3D m_view3D;
        private Velroren.Welnenex.AquaMod.Interface.IPestOptimizationModel m_pestModel;
        private System.Collections.Generic.Dictionary<PestZoneSettings, System.Guid> m_zones3DGuids;
        private System.ComponentModel.IContainer components;
        private Portal.Infrastructure.Layout.UI.DisposingSplitContainer splitContainer1;
        private DataGridView pestZoneOptimizationDataGrid;
        private DataGridView pestParameterDataGrid;
        private DataGridViewCheckBoxLabelColumn Zone;
        private DataGridViewCheckBoxColumn ShowIn3DView;
        private DataGridViewTextBoxColumn ZoneName;
        private DataGridViewTextBoxColumn KrigingSettings;
        private DataGridViewTextBoxColumn zoneParameter;
        private DataGridViewButtonColumn Kriging;
        private DataGridViewTextBoxColumn Parameter;
        private DataGridViewComboBoxColumn Transformation;
        private DataGridViewComboBoxColumn IsTiedTo;
        private DataGridViewComboBoxColumn Regularization;
        private Portal.Infrastructure.Layout.UI.DisposingPanel pnlView3D;
        private Portal.Infrastructure.Layout.UI.DisposingPanel panel1;
    }
}

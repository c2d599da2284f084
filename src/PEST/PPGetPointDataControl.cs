/*
 * A wizard page where the user picks a source point set (a point set or well set of the current
 * conceptual model) and either names a new pilot point set or picks an existing one. Initialize
 * fills the combo box and list from the current model, then restores earlier choices from
 * m_settings. SaveSettings writes the choices back under the keys in
 * PpGenerationWizardSettingsStrings, using Guid.Empty and an empty string when nothing is
 * selected. IdentifiableItem entries keep an id and a caption, so the lists show captions while
 * IndexOf finds entries by Guid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// First step of the "Create pilot points" wizard: the raw point set or well set the points are
    /// taken from, and whether they make a new pilot point set or join an existing one.
    /// </summary>
    public class PPGetPointDataControl : WizardStateControl
    {
        private IContainer components = null;
        private GroupBox grpPointData;
        private Label lblPointData;
        private ComboBox cmbPointData;
        private GroupBox grpPilotPoints;
        private RadioButton rdbNewSet;
        private Label lblNewName;
        private TextBox txtNewName;
        private RadioButton rdbExistingSet;
        private ListBox lstExistingPP;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PPGetPointDataControl()
        {
            // This call must come first: it creates the controls that the next lines give
            // localized texts, and those texts replace the placeholder texts set in the designer
            // code.
            InitializeComponent();

            grpPointData.Text = AquaModResourceManager.Instance().GetString("PPGetPointData_PointDataGroup");
            lblPointData.Text = AquaModResourceManager.Instance().GetString("PPGetPointData_PointDataLabel");
            grpPilotPoints.Text = AquaModResourceManager.Instance().GetString("PPGetPointData_PilotPointsGroup");
            rdbNewSet.Text = AquaModResourceManager.Instance().GetString("PPGetPointData_NewSet");
            lblNewName.Text = AquaModResourceManager.Instance().GetString("PPGetPointData_NewNameLabel");
            rdbExistingSet.Text = AquaModResourceManager.Instance().GetString("PPGetPointData_ExistingSet");

            this.Resizable = false;
            // This reads the Size that InitializeComponent set (420 by 300 in the designer code).
            this.DefaultSize = this.Size;
        }
        #endregion

        #region WizardStateControl override method
        /// <summary>
        /// Lists the point sources of the current conceptual model and its pilot point sets, then
        /// shows the choices the settings already hold.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Clearing first stops a repeated Initialize from listing the same items twice.
            cmbPointData.Items.Clear();
            lstExistingPP.Items.Clear();

            IModel model = ((IPlugin)Portal.Infrastructure.Interface.Container.GetService<ICMManager>().CurrentCM).Model;
            IPestOptimizationModel pestOptimizationModel = null;
            // Only the first IPestOptimizationModel found is kept, and any later one is ignored.
            for (int i = 0; i < model.Count; i++)
            {
                object item = model.GetObjectByIndex(i);
                // Raw point sets and well sets are the sources of pilot points.
                if ((item is IPoints || item is IWells) && item is IIdentifiable)
                {
                    // The item must also be IIdentifiable, because each entry copies its Id and
                    // Caption.
                    cmbPointData.Items.Add(new IdentifiableItem((IIdentifiable)item));
                }
                else if (pestOptimizationModel == null && item is IPestOptimizationModel)
                {
                    pestOptimizationModel = (IPestOptimizationModel)item;
                }
            }

            // Without an optimization model the existing-set list stays empty.
            if (pestOptimizationModel != null)
            {
                IModel pilotPoints = pestOptimizationModel.PilotPoints;
                for (int i = 0; i < pilotPoints.Count; i++)
                {
                    object item = pilotPoints.GetObjectByIndex(i);
                    if (item is IPilotPoint)
                    {
                        // This cast requires each IPilotPoint in PilotPoints to be IIdentifiable.
                        lstExistingPP.Items.Add(new IdentifiableItem((IIdentifiable)item));
                    }
                }
            }

            // The first source is proposed until one has been chosen.
            cmbPointData.SelectedIndex = IndexOf(cmbPointData.Items, (Guid)m_settings[PpGenerationWizardSettingsStrings.RawPointId]);
            // For example, SaveSettings stores Guid.Empty when no source was chosen; IndexOf then
            // returns -1 and this selects entry 0, if any entry exists.
            if (cmbPointData.SelectedIndex < 0 && cmbPointData.Items.Count > 0)
            {
                cmbPointData.SelectedIndex = 0;
            }
            // This has no fallback: an id that is not found gives -1, which leaves the list
            // without a selection.
            lstExistingPP.SelectedIndex = IndexOf(lstExistingPP.Items, (Guid)m_settings[PpGenerationWizardSettingsStrings.ExistingPPId]);

            txtNewName.Text = (string)m_settings[PpGenerationWizardSettingsStrings.NewName];
            rdbNewSet.Checked = (bool)m_settings[PpGenerationWizardSettingsStrings.CreateNew];
            // Clearing rdbNewSet does not check the other button by itself, so this line keeps
            // exactly one button checked.
            rdbExistingSet.Checked = !rdbNewSet.Checked;
            // This is called directly because CheckedChanged does not fire when the stored value
            // equals the button's current state.
            UpdateEnabled();
        }

        /// <summary>
        /// Save user settings on each control
        /// </summary>
        public override void SaveSettings()
        {
            // SelectedItem is null when the combo box is empty, and casting null succeeds.
            IdentifiableItem pointData = (IdentifiableItem)cmbPointData.SelectedItem;
            if (pointData != null)
            {
                m_settings[PpGenerationWizardSettingsStrings.RawPointId] = pointData.Id;
                m_settings[PpGenerationWizardSettingsStrings.RawPointName] = pointData.Caption;
            }
            else
            {
                m_settings[PpGenerationWizardSettingsStrings.RawPointId] = Guid.Empty;
                m_settings[PpGenerationWizardSettingsStrings.RawPointName] = string.Empty;
            }

            // Only the new-set flag is stored; false means "join the existing set".
            m_settings[PpGenerationWizardSettingsStrings.CreateNew] = rdbNewSet.Checked;
            // The name is saved in both modes, so a later Initialize can restore it even after a
            // switch to the existing set.
            m_settings[PpGenerationWizardSettingsStrings.NewName] = txtNewName.Text;

            IdentifiableItem existingPP = (IdentifiableItem)lstExistingPP.SelectedItem;
            if (existingPP != null)
            {
                m_settings[PpGenerationWizardSettingsStrings.ExistingPPId] = existingPP.Id;
                m_settings[PpGenerationWizardSettingsStrings.ExistingPPName] = existingPP.Caption;
            }
            else
            {
                m_settings[PpGenerationWizardSettingsStrings.ExistingPPId] = Guid.Empty;
                m_settings[PpGenerationWizardSettingsStrings.ExistingPPName] = string.Empty;
            }
        }
        #endregion

        #region Control-related methods
        /// <summary>
        /// A linear search by Guid that returns -1 when nothing matches; -1 is also the
        /// SelectedIndex value for "no selection".
        /// </summary>
        private static int IndexOf(IList items, Guid id)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (((IdentifiableItem)items[i]).Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only the input of the chosen mode can be edited.
        /// </summary>
        private void UpdateEnabled()
        {
            // For example, with "existing set" checked the name box is disabled and the list is
            // enabled.
            txtNewName.Enabled = rdbNewSet.Checked;
            lstExistingPP.Enabled = rdbExistingSet.Checked;
        }

        /// <summary>
        /// Only rdbNewSet is wired. Choosing the other button unchecks this one, which also raises
        /// this event, so one handler covers both buttons.
        /// </summary>
        private void rdbNewSet_CheckedChanged(object sender, EventArgs e)
        {
            UpdateEnabled();
        }

        /// <summary>
        /// A listed object: its id and caption, shown by its caption.
        /// </summary>
        private class IdentifiableItem
        {
            /// <summary>
            /// The id and caption are copied when Initialize runs, so later renames do not appear
            /// until the page is initialized again.
            /// </summary>
            private Guid m_id;
            private string m_caption;

            public IdentifiableItem(IIdentifiable identifiable)
            {
                m_id = identifiable.Id;
                m_caption = identifiable.Caption;
            }

            public Guid Id
            {
                get { return m_id; }
            }

            public string Caption
            {
                get { return m_caption; }
            }

            /// <summary>
            /// The combo box and list box show an entry by calling ToString, because no
            /// DisplayMember is set.
            /// </summary>
            public override string ToString()
            {
                return m_caption;
            }
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Text values set here are placeholders that the constructor replaces. Because
        /// cmbPointData uses DropDownList, the user can only pick a listed source, not type one.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpPointData = new System.Windows.Forms.GroupBox();
            this.lblPointData = new System.Windows.Forms.Label();
            this.cmbPointData = new System.Windows.Forms.ComboBox();
            this.grpPilotPoints = new System.Windows.Forms.GroupBox();
            this.rdbNewSet = new System.Windows.Forms.RadioButton();
            this.lblNewName = new System.Windows.Forms.Label();
            this.txtNewName = new System.Windows.Forms.TextBox();
            this.rdbExistingSet = new System.Windows.Forms.RadioButton();
            this.lstExistingPP = new System.Windows.Forms.ListBox();
            this.grpPointData.SuspendLayout();
            this.grpPilotPoints.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpPointData
            // 
            this.grpPointData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPointData.Controls.Add(this.lblPointData);
            this.grpPointData.Controls.Add(this.cmbPointData);
            this.grpPointData.Location = new System.Drawing.Point(3, 3);
            this.grpPointData.Name = "grpPointData";
            this.grpPointData.Size = new System.Drawing.Size(414, 60);
            this.grpPointData.TabIndex = 0;
            this.grpPointData.TabStop = false;
            this.grpPointData.Text = "PointData";
            // 
            // lblPointData
            // 
            this.lblPointData.AutoSize = true;
            this.lblPointData.Location = new System.Drawing.Point(10, 26);
            this.lblPointData.Name = "lblPointData";
            this.lblPointData.Size = new System.Drawing.Size(60, 13);
            this.lblPointData.TabIndex = 0;
            this.lblPointData.Text = "PointData";
            // 
            // cmbPointData
            // 
            this.cmbPointData.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbPointData.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPointData.Location = new System.Drawing.Point(150, 22);
            this.cmbPointData.Name = "cmbPointData";
            this.cmbPointData.Size = new System.Drawing.Size(252, 21);
            this.cmbPointData.TabIndex = 1;
            // 
            // grpPilotPoints
            // 
            this.grpPilotPoints.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPilotPoints.Controls.Add(this.rdbNewSet);
            this.grpPilotPoints.Controls.Add(this.lblNewName);
            this.grpPilotPoints.Controls.Add(this.txtNewName);
            this.grpPilotPoints.Controls.Add(this.rdbExistingSet);
            this.grpPilotPoints.Controls.Add(this.lstExistingPP);
            this.grpPilotPoints.Location = new System.Drawing.Point(3, 69);
            this.grpPilotPoints.Name = "grpPilotPoints";
            this.grpPilotPoints.Size = new System.Drawing.Size(414, 228);
            this.grpPilotPoints.TabIndex = 1;
            this.grpPilotPoints.TabStop = false;
            this.grpPilotPoints.Text = "PilotPoints";
            // 
            // rdbNewSet
            // 
            this.rdbNewSet.AutoSize = true;
            this.rdbNewSet.Location = new System.Drawing.Point(10, 22);
            this.rdbNewSet.Name = "rdbNewSet";
            this.rdbNewSet.Size = new System.Drawing.Size(150, 17);
            this.rdbNewSet.TabIndex = 0;
            this.rdbNewSet.TabStop = true;
            this.rdbNewSet.Text = "NewSet";
            this.rdbNewSet.UseVisualStyleBackColor = true;
            this.rdbNewSet.CheckedChanged += new System.EventHandler(this.rdbNewSet_CheckedChanged);
            // 
            // lblNewName
            // 
            this.lblNewName.AutoSize = true;
            this.lblNewName.Location = new System.Drawing.Point(28, 50);
            this.lblNewName.Name = "lblNewName";
            this.lblNewName.Size = new System.Drawing.Size(35, 13);
            this.lblNewName.TabIndex = 1;
            this.lblNewName.Text = "NewName";
            // 
            // txtNewName
            // 
            this.txtNewName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNewName.Location = new System.Drawing.Point(150, 47);
            this.txtNewName.Name = "txtNewName";
            this.txtNewName.Size = new System.Drawing.Size(252, 20);
            this.txtNewName.TabIndex = 2;
            // 
            // rdbExistingSet
            // 
            this.rdbExistingSet.AutoSize = true;
            this.rdbExistingSet.Location = new System.Drawing.Point(10, 80);
            this.rdbExistingSet.Name = "rdbExistingSet";
            this.rdbExistingSet.Size = new System.Drawing.Size(150, 17);
            this.rdbExistingSet.TabIndex = 3;
            this.rdbExistingSet.TabStop = true;
            this.rdbExistingSet.Text = "ExistingSet";
            this.rdbExistingSet.UseVisualStyleBackColor = true;
            // 
            // lstExistingPP
            // 
            this.lstExistingPP.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstExistingPP.IntegralHeight = false;
            this.lstExistingPP.Location = new System.Drawing.Point(28, 104);
            this.lstExistingPP.Name = "lstExistingPP";
            this.lstExistingPP.Size = new System.Drawing.Size(374, 114);
            this.lstExistingPP.TabIndex = 4;
            // 
            // PPGetPointDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpPointData);
            this.Controls.Add(this.grpPilotPoints);
            this.Name = "PPGetPointDataControl";
            this.Size = new System.Drawing.Size(420, 300);
            this.grpPointData.ResumeLayout(false);
            this.grpPointData.PerformLayout();
            this.grpPilotPoints.ResumeLayout(false);
            this.grpPilotPoints.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

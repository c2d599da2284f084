/*
 * A wizard step that lets the user choose, for each parameter type in m_paramTypes, whether a
 * range is kept, with its method, minimum and maximum. Initialize fills the rows from the range
 * list in the wizard's information bag, and SaveSettings rewrites that list from the ticked rows.
 * Both reach the list through Ranges, which looks it up with the bag and range ids held in
 * m_settings. The controls of row i line up with index i of the static arrays, and that index is
 * stored in each control's Tag so the handlers can find their row. The text boxes validate when
 * the user leaves them and refuse a ticked row's range that falls outside its bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Second step of the "Create pilot points" wizard: per parameter type, whether the new pilot
    /// points carry it, with its range method, minimum and maximum. The ranges are kept in the range
    /// list of the wizard's information bag, which PPDefineRangeState creates and reads.
    /// </summary>
    public class PPDefineRangeControl : WizardStateControl
    {
        /// <summary>
        /// One row per parameter type. The defaults are the widest ranges a pilot point accepts,
        /// so they are also the bounds of what can be entered.
        /// </summary>
        private static readonly string[] m_paramTypes = { "kx", "ky", "kz", "ss", "sy" };
        /// <summary>
        /// Indexed in step with m_paramTypes: kx, ky and kz run from 1e-12 to 100000, while ss and
        /// sy run from 0 to 1.
        /// </summary>
        private static readonly double[] m_lowerBounds = { 1e-12, 1e-12, 1e-12, 0d, 0d };
        private static readonly double[] m_upperBounds = { 100000d, 100000d, 100000d, 1d, 1d };
        /// <summary>
        /// A combo item index is a position in this array: SaveSettings reads
        /// m_methods[SelectedIndex], and Initialize converts back with Array.IndexOf.
        /// </summary>
        private static readonly PestRangeMethod[] m_methods = { PestRangeMethod.ManuallySpecified, PestRangeMethod.NotUseRange };

        private IContainer components = null;
        private GroupBox grpRanges;
        private Label lblParameter;
        private Label lblMethod;
        private Label lblMin;
        private Label lblMax;
        private CheckBox[] chkUse;
        private ComboBox[] cmbMethod;
        private TextBox[] txtMin;
        private TextBox[] txtMax;
        private ErrorProvider errorProvider;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PPDefineRangeControl()
        {
            // Must run first, because it creates the control arrays that the loop below fills.
            InitializeComponent();

            grpRanges.Text = AquaModResourceManager.Instance().GetString("PPDefineRange_RangesGroup");
            lblParameter.Text = AquaModResourceManager.Instance().GetString("PPDefineRange_ParameterHeader");
            lblMethod.Text = AquaModResourceManager.Instance().GetString("PPDefineRange_MethodHeader");
            lblMin.Text = AquaModResourceManager.Instance().GetString("PPDefineRange_MinHeader");
            lblMax.Text = AquaModResourceManager.Instance().GetString("PPDefineRange_MaxHeader");
            for (int i = 0; i < m_paramTypes.Length; i++)
            {
                // The method texts are listed in the order of m_methods.
                cmbMethod[i].Items.Add(AquaModResourceManager.Instance().GetString("PestRangeMethod_ManuallySpecified"));
                cmbMethod[i].Items.Add(AquaModResourceManager.Instance().GetString("PestRangeMethod_NotUseRange"));
            }

            this.Resizable = false;
            this.DefaultSize = this.Size;
        }
        #endregion

        #region WizardStateControl override method
        /// <summary>
        /// Shows the ranges already in the list; a type without a range is unticked, with the
        /// default range.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            List<IPestParamRange> ranges = Ranges;
            for (int i = 0; i < m_paramTypes.Length; i++)
            {
                // Find returns the first range of the type, so if the list holds two ranges for
                // one type, only the first is shown.
                IPestParamRange range = ranges.Find(r => r.ParamType == m_paramTypes[i]);
                chkUse[i].Checked = range != null;
                cmbMethod[i].SelectedIndex = range != null ? Array.IndexOf(m_methods, range.RangeMethod) : 0;
                txtMin[i].Text = (range != null ? range.Min : m_lowerBounds[i]).ToString();
                txtMax[i].Text = (range != null ? range.Max : m_upperBounds[i]).ToString();
                // Clears error marks left from an earlier visit to this step.
                errorProvider.SetError(txtMin[i], string.Empty);
                errorProvider.SetError(txtMax[i], string.Empty);
                // Setting Checked raises CheckedChanged only when the value changes, so UpdateRow
                // is called here directly to cover a row whose tick stays the same.
                UpdateRow(i);
            }
        }

        /// <summary>
        /// Replaces the ranges of the list with one range per ticked type.
        /// </summary>
        public override void SaveSettings()
        {
            List<IPestParamRange> ranges = Ranges;
            // The list is cleared in place, so the bag keeps the same list object, and any
            // unticked type is left without a range.
            ranges.Clear();
            for (int i = 0; i < m_paramTypes.Length; i++)
            {
                if (chkUse[i].Checked)
                {
                    // Parse, like TryParse in IsValidRange and ToString in Initialize, uses the
                    // current culture, so values keep the same format when they are shown and read
                    // back.
                    ranges.Add(new ParamRange(m_paramTypes[i], m_methods[cmbMethod[i].SelectedIndex], double.Parse(txtMin[i].Text), double.Parse(txtMax[i].Text)));
                }
            }
        }
        #endregion

        #region Control-related methods
        private List<IPestParamRange> Ranges
        {
            get
            {
                // Both ids come from the wizard's settings; the casts throw if a key is missing or
                // holds another type.
                Dictionary<Guid, object> bag = ServiceManager.Services.Get<InformationService>(true).GetBag((Guid)m_settings[PpGenerationWizardSettingsStrings.bagId]);
                return (List<IPestParamRange>)bag[(Guid)m_settings[PpGenerationWizardSettingsStrings.rangesId]];
            }
        }

        /// <summary>
        /// Only a ticked type's method and range can be edited, and only those are validated.
        /// </summary>
        private void UpdateRow(int row)
        {
            cmbMethod[row].Enabled = chkUse[row].Checked;
            txtMin[row].Enabled = chkUse[row].Checked;
            txtMax[row].Enabled = chkUse[row].Checked;
        }

        /// <summary>
        /// A row is valid when both values are numbers within the type's bounds and the minimum is
        /// not above the maximum.
        /// </summary>
        private bool IsValidRange(int row)
        {
            double min;
            double max;
            if (!double.TryParse(txtMin[row].Text, out min) || !double.TryParse(txtMax[row].Text, out max))
            {
                return false;
            }
            // For the ss row, "0" and "1" pass, as do equal values such as "0.5" and "0.5". "0.2"
            // and "0.1" fail because the minimum is above the maximum, and "-1" fails the lower
            // bound of 0.
            return min >= m_lowerBounds[row] && max <= m_upperBounds[row] && min <= max;
        }

        private void chkUse_CheckedChanged(object sender, EventArgs e)
        {
            // Tag holds the row index set in InitializeComponent.
            UpdateRow((int)((Control)sender).Tag);
        }

        /// <summary>
        /// Refuses a value of a ticked type that does not give a valid range: the focus stays in
        /// the box, and the wizard does not move on.
        /// </summary>
        private void txtRange_Validating(object sender, CancelEventArgs e)
        {
            int row = (int)((Control)sender).Tag;
            // Both boxes are cleared, so that an error left on the row's other box also disappears
            // once the pair is valid or the row is unticked.
            if (!chkUse[row].Checked || IsValidRange(row))
            {
                errorProvider.SetError(txtMin[row], string.Empty);
                errorProvider.SetError(txtMax[row], string.Empty);
            }
            else
            {
                // Cancelling keeps the focus in the box. The error text is formatted with the
                // row's lower and upper bounds.
                e.Cancel = true;
                errorProvider.SetError((Control)sender, string.Format(AquaModResourceManager.Instance().GetString("PPDefineRange_RangeError"), m_lowerBounds[row], m_upperBounds[row]));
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
        /// Builds one row per parameter type, 34 pixels apart and starting at 44. Row i gets tab
        /// indices 4 + 4i to 7 + 4i, so tabbing runs across a row and then down to the next.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpRanges = new System.Windows.Forms.GroupBox();
            this.lblParameter = new System.Windows.Forms.Label();
            this.lblMethod = new System.Windows.Forms.Label();
            this.lblMin = new System.Windows.Forms.Label();
            this.lblMax = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.chkUse = new System.Windows.Forms.CheckBox[m_paramTypes.Length];
            this.cmbMethod = new System.Windows.Forms.ComboBox[m_paramTypes.Length];
            this.txtMin = new System.Windows.Forms.TextBox[m_paramTypes.Length];
            this.txtMax = new System.Windows.Forms.TextBox[m_paramTypes.Length];
            this.grpRanges.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpRanges
            // 
            this.grpRanges.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpRanges.Controls.Add(this.lblParameter);
            this.grpRanges.Controls.Add(this.lblMethod);
            this.grpRanges.Controls.Add(this.lblMin);
            this.grpRanges.Controls.Add(this.lblMax);
            this.grpRanges.Location = new System.Drawing.Point(3, 3);
            this.grpRanges.Name = "grpRanges";
            this.grpRanges.Size = new System.Drawing.Size(414, 224);
            this.grpRanges.TabIndex = 0;
            this.grpRanges.TabStop = false;
            this.grpRanges.Text = "Ranges";
            // 
            // lblParameter
            // 
            this.lblParameter.AutoSize = true;
            this.lblParameter.Location = new System.Drawing.Point(10, 22);
            this.lblParameter.Name = "lblParameter";
            this.lblParameter.Text = "Parameter";
            // 
            // lblMethod
            // 
            this.lblMethod.AutoSize = true;
            this.lblMethod.Location = new System.Drawing.Point(90, 22);
            this.lblMethod.Name = "lblMethod";
            this.lblMethod.Text = "Method";
            // 
            // lblMin
            // 
            this.lblMin.AutoSize = true;
            this.lblMin.Location = new System.Drawing.Point(230, 22);
            this.lblMin.Name = "lblMin";
            this.lblMin.Text = "Min";
            // 
            // lblMax
            // 
            this.lblMax.AutoSize = true;
            this.lblMax.Location = new System.Drawing.Point(318, 22);
            this.lblMax.Name = "lblMax";
            this.lblMax.Text = "Max";
            // 
            // one row per parameter type: chkUse_<type>, cmbMethod_<type>, txtMin_<type>, txtMax_<type>
            // 
            for (int i = 0; i < m_paramTypes.Length; i++)
            {
                int top = 44 + i * 34;

                this.chkUse[i] = new System.Windows.Forms.CheckBox();
                this.chkUse[i].AutoSize = true;
                // Unticking a row is allowed while one of its values is refused.
                this.chkUse[i].CausesValidation = false;
                this.chkUse[i].Location = new System.Drawing.Point(10, top + 2);
                this.chkUse[i].Name = "chkUse_" + m_paramTypes[i];
                this.chkUse[i].TabIndex = 4 + i * 4;
                this.chkUse[i].Tag = i;
                this.chkUse[i].Text = m_paramTypes[i];
                this.chkUse[i].UseVisualStyleBackColor = true;
                this.chkUse[i].CheckedChanged += new System.EventHandler(this.chkUse_CheckedChanged);

                this.cmbMethod[i] = new System.Windows.Forms.ComboBox();
                this.cmbMethod[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.cmbMethod[i].Location = new System.Drawing.Point(90, top);
                this.cmbMethod[i].Name = "cmbMethod_" + m_paramTypes[i];
                this.cmbMethod[i].Size = new System.Drawing.Size(130, 21);
                this.cmbMethod[i].TabIndex = 5 + i * 4;

                this.txtMin[i] = new System.Windows.Forms.TextBox();
                this.txtMin[i].Location = new System.Drawing.Point(230, top);
                this.txtMin[i].Name = "txtMin_" + m_paramTypes[i];
                this.txtMin[i].Size = new System.Drawing.Size(70, 20);
                this.txtMin[i].TabIndex = 6 + i * 4;
                this.txtMin[i].Tag = i;
                this.txtMin[i].Validating += new System.ComponentModel.CancelEventHandler(this.txtRange_Validating);

                this.txtMax[i] = new System.Windows.Forms.TextBox();
                this.txtMax[i].Location = new System.Drawing.Point(318, top);
                this.txtMax[i].Name = "txtMax_" + m_paramTypes[i];
                this.txtMax[i].Size = new System.Drawing.Size(70, 20);
                this.txtMax[i].TabIndex = 7 + i * 4;
                this.txtMax[i].Tag = i;
                this.txtMax[i].Validating += new System.ComponentModel.CancelEventHandler(this.txtRange_Validating);

                this.grpRanges.Controls.Add(this.chkUse[i]);
                this.grpRanges.Controls.Add(this.cmbMethod[i]);
                this.grpRanges.Controls.Add(this.txtMin[i]);
                this.grpRanges.Controls.Add(this.txtMax[i]);
            }
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // PPDefineRangeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpRanges);
            this.Name = "PPDefineRangeControl";
            this.Size = new System.Drawing.Size(420, 230);
            this.grpRanges.ResumeLayout(false);
            this.grpRanges.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

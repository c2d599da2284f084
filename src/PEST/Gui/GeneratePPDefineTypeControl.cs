/*
 * Runs the wizard step that chooses how pilot points are generated, either by gap infilling or by
 * triangulation. Initialize selects the radio button matching m_settings["InfillingOption"], and
 * SaveSettings writes the chosen option and a combined caption back to the settings.
 * GapInfillingParametersControl reads both values, the option to pick its mode and the caption for
 * its dialog title and new pilot point names.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    public class GeneratePPDefineTypeControl : WizardStateControl
    {
        private IContainer components = null;
        private GroupBox grpInfillingOptions;
        private RadioButton rdbGapInfilling;
        private RadioButton rdbTriangulation;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GeneratePPDefineTypeControl()
        {
            InitializeComponent();

            grpInfillingOptions.Text = AquaModResourceManager.Instance().GetString("InfillingOptions");
            rdbGapInfilling.Text = AquaModResourceManager.Instance().GetString("GapInfilling");
            rdbTriangulation.Text = AquaModResourceManager.Instance().GetString("Triangulation");

            // The step keeps the fixed size set by the designer, 354 by 266.
            this.Resizable = false;
            this.DefaultSize = this.Size;
        }
        #endregion

        #region WizardStateControl override method
        /// <summary>
        /// Override method of base class ...<see cref="WizardStateControl.Initialize"/>
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Any value other than Triangulation selects gap infilling.
            if ((int)m_settings["InfillingOption"] == (int)PilotPointsGeneration.Triangulation)
            {
                rdbTriangulation.Checked = true;
            }
            else
            {
                rdbGapInfilling.Checked = true;
            }
            
        }

        /// <summary>
        /// Override method of base class ...<see cref="WizardStateControl.Deinitialize"/>.
        /// </summary>
        public override void Deinitialize()
        {
            base.Deinitialize();
        }

        /// <summary>
        /// Save user settings on each control
        /// </summary>
        public override void SaveSettings()
        {
            // Reading the radio buttons needs the UI thread, so a call from another thread is run
            // again there through Invoke, which waits until it finishes.
            if (InvokeRequired)
            {
                Save SaveCallBack = new Save(this.SaveSettings);
                Invoke(SaveCallBack);                
                return;
            }
            else
            {
                // If neither button is checked, the settings keep their earlier values.
                if (rdbTriangulation.Checked)
                {
                    m_settings["InfillingOption"] = (int)PilotPointsGeneration.Triangulation;                    
                    // The caption has the form "<PilotPointsGeneration> - <Triangulation>", both
                    // parts localized.
                    m_settings["MethodCaption"] = AquaModResourceManager.Instance().GetString("PilotPointsGeneration") + " - " + AquaModResourceManager.Instance().GetString("Triangulation");                    
                }
                else if (rdbGapInfilling.Checked)
                {
                    m_settings["InfillingOption"] = (int)PilotPointsGeneration.GapInfilling;                    
                    m_settings["MethodCaption"] = AquaModResourceManager.Instance().GetString("PilotPointsGeneration") + " - " + AquaModResourceManager.Instance().GetString("GapInfilling");
                }                
            }
        }
        #endregion

        #region Control-related methods
        private void GeneratePPDefineTypeControl_ParentChanged(object sender, EventArgs e)
        {
            if (ParentForm != null)
            {
                // The dialog title names the whole task, not a single method.
                ParentForm.Text = AquaModResourceManager.Instance().GetString("PilotPointsGeneration");                
            }
        }

        /// <summary>
        /// Matches SaveSettings so it can be passed to Invoke.
        /// </summary>
        private delegate void Save();
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the base class handles the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Triangulation has TabIndex 0 and is placed above gap infilling.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpInfillingOptions = new System.Windows.Forms.GroupBox();
            this.rdbGapInfilling = new System.Windows.Forms.RadioButton();
            this.rdbTriangulation = new System.Windows.Forms.RadioButton();
            this.grpInfillingOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpInfillingOptions
            // 
            this.grpInfillingOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpInfillingOptions.Controls.Add(this.rdbGapInfilling);
            this.grpInfillingOptions.Controls.Add(this.rdbTriangulation);
            this.grpInfillingOptions.Location = new System.Drawing.Point(2, 2);
            this.grpInfillingOptions.Margin = new System.Windows.Forms.Padding(2);
            this.grpInfillingOptions.Name = "grpInfillingOptions";
            this.grpInfillingOptions.Padding = new System.Windows.Forms.Padding(2);
            this.grpInfillingOptions.Size = new System.Drawing.Size(350, 256);
            this.grpInfillingOptions.TabIndex = 0;
            this.grpInfillingOptions.TabStop = false;
            this.grpInfillingOptions.Text = "InfillingOptions";
            // 
            // rdbGapInfilling
            // 
            this.rdbGapInfilling.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rdbGapInfilling.AutoSize = true;
            this.rdbGapInfilling.Location = new System.Drawing.Point(132, 111);
            this.rdbGapInfilling.Margin = new System.Windows.Forms.Padding(2);
            this.rdbGapInfilling.Name = "rdbGapInfilling";
            this.rdbGapInfilling.Size = new System.Drawing.Size(77, 17);
            this.rdbGapInfilling.TabIndex = 1;
            this.rdbGapInfilling.TabStop = true;
            this.rdbGapInfilling.Text = "GapInfilling";
            this.rdbGapInfilling.UseVisualStyleBackColor = true;
            // 
            // rdbTriangulation
            // 
            this.rdbTriangulation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rdbTriangulation.AutoSize = true;
            this.rdbTriangulation.Location = new System.Drawing.Point(132, 59);
            this.rdbTriangulation.Margin = new System.Windows.Forms.Padding(2);
            this.rdbTriangulation.Name = "rdbTriangulation";
            this.rdbTriangulation.Size = new System.Drawing.Size(86, 17);
            this.rdbTriangulation.TabIndex = 0;
            this.rdbTriangulation.TabStop = true;
            this.rdbTriangulation.Text = "Triangulation";
            this.rdbTriangulation.UseVisualStyleBackColor = true;
            // 
            // GeneratePPDefineTypeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpInfillingOptions);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "GeneratePPDefineTypeControl";
            this.Size = new System.Drawing.Size(354, 266);
            this.ParentChanged += new System.EventHandler(this.GeneratePPDefineTypeControl_ParentChanged);
            this.grpInfillingOptions.ResumeLayout(false);
            this.grpInfillingOptions.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Hosts two tabs in a wizard step: one for the PEST parameters and one for the objective function.
 * Both tab controls are built from the same optimization model. Initialize and Deinitialize pass
 * down to both child controls before the base class runs.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Portal.Infrastructure.Interface;

using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;
using Velroren.Welnenex.AquaMod.Infrastructure;
using Velroren.Welnenex.AquaMod.I18n;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    public class PestDataControl : WizardStateControl
    {
        private IModel m_pestParameters;
        private IModel m_observations;

        private System.ComponentModel.IContainer components;
        private PestParametersControl usrPestParameters;
        private ObjectiveFunctionControl usrObjectiveFunction;
        private TabControl tabControl1;
        private TabPage tabParameters;
        private TabPage tabObjectiveFunction;

        /// <summary>
        /// The child controls are made before InitializeComponent, but they can only be added after
        /// it, because the tab pages exist only then.
        /// </summary>
        public PestDataControl(IPestOptimizationModel optimizationModel)
            : base()
        {
            m_pestParameters = optimizationModel.PestParameters;
            m_observations = optimizationModel.Observations;

            usrPestParameters = new PestParametersControl(m_pestParameters);
            usrObjectiveFunction = new ObjectiveFunctionControl(m_observations);

            InitializeComponent();

            this.tabParameters.Controls.Add(usrPestParameters);
            this.tabObjectiveFunction.Controls.Add(usrObjectiveFunction);

            // Dock Fill makes each child fill its tab, so the fixed size set before it only
            // matters until layout runs.
            this.usrPestParameters.Location = new System.Drawing.Point(4, 25);
            this.usrPestParameters.Name = "usrPestParameters";
            this.usrPestParameters.Size = new System.Drawing.Size(483, 274);
            this.usrPestParameters.Dock = DockStyle.Fill;

            this.usrObjectiveFunction.Location = new System.Drawing.Point(4, 25);
            this.usrObjectiveFunction.Name = "usrObjectiveFunction";
            this.usrObjectiveFunction.Size = new System.Drawing.Size(483, 274);
            this.usrObjectiveFunction.Dock = DockStyle.Fill;
            
            // Runs after InitializeComponent so the localized texts replace the designer's tab
            // titles.
            tabParameters.Text = AquaModResourceManager.Instance().GetString("Pest_Parameters");
            tabObjectiveFunction.Text = AquaModResourceManager.Instance().GetString("PestObjectiveFunction");
        }

        public IModel PestParameters
        {
            get { return m_pestParameters; }
        }

        public IModel Observations
        {
            get { return m_observations; }
        }

        /// <summary>
        /// Initializing the children fills the objective-function tree and grid before the base
        /// step runs.
        /// </summary>
        public override void Initialize()
        {
            usrPestParameters.Initialize();
            usrObjectiveFunction.Initialize();
            base.Initialize();
        }

        public override void Deinitialize()
        {
            usrPestParameters.Deinitialize();
            usrObjectiveFunction.Deinitialize();
            base.Deinitialize();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the tab control and its pages are built here; the child controls are added by the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabParameters = new System.Windows.Forms.TabPage();
            this.tabObjectiveFunction = new System.Windows.Forms.TabPage();
            this.tabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabParameters);
            this.tabControl1.Controls.Add(this.tabObjectiveFunction);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(950, 500);
            this.tabControl1.TabIndex = 0;
            // 
            // tabParameters
            // 
            this.tabParameters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabParameters.Location = new System.Drawing.Point(4, 25);
            this.tabParameters.Name = "tabParameters";
            this.tabParameters.Padding = new System.Windows.Forms.Padding(3);
            this.tabParameters.Size = new System.Drawing.Size(942, 471);
            this.tabParameters.TabIndex = 0;
            this.tabParameters.Text = "Parameters";
            this.tabParameters.UseVisualStyleBackColor = true;
            // 
            // tabObjectiveFunction
            // 
            this.tabObjectiveFunction.Location = new System.Drawing.Point(4, 25);
            this.tabObjectiveFunction.Name = "tabObjectiveFunction";
            this.tabObjectiveFunction.Size = new System.Drawing.Size(483, 277);
            this.tabObjectiveFunction.TabIndex = 2;
            this.tabObjectiveFunction.Text = "Objective Function";
            this.tabObjectiveFunction.UseVisualStyleBackColor = true;
            // 
            // PestDataControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "PestDataControl";
            this.Size = new System.Drawing.Size(950, 500);
            this.tabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

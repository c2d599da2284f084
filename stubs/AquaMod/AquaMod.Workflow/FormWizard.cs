// Stand-in for the host application: the window that runs a wizard over the states of a
// WizardController.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Workflow.Hosting;

namespace Velroren.Welnenex.AquaMod.Workflow
{
    /// <summary>
    /// Shows the states of WizardService one at a time, each state's control docked in the page panel,
    /// above a bar with Back, Next/Finish and Cancel. The settings given to the constructor are the one
    /// bag handed to every state and page. The buttons call Next, Back and Cancel.
    /// </summary>
    public class FormWizard : Form
    {
        #region fields
        private const int m_buttonBarHeight = 68;

        private LightWeightSettings m_settings;
        private WizardController m_wizardService;
        private WorkflowRuntimeManager m_workflowManager;
        private int m_currentIndex = -1;

        private Panel pnlState;
        private Panel pnlButtons;
        private Label lblSeparator;
        private Button btnBack;
        private Button btnNext;
        private Button btnCancel;
        #endregion

        #region constructor
        public FormWizard(LightWeightSettings settings)
        {
            m_settings = settings;
            InitializeComponent();
        }
        #endregion

        #region public properties
        public WizardController WizardService
        {
            get { return m_wizardService; }
            set { m_wizardService = value; }
        }

        public WorkflowRuntimeManager WorkflowManager
        {
            get { return m_workflowManager; }
            set { m_workflowManager = value; }
        }

        /// <summary>
        /// Index of the state shown, -1 before the first one is entered and after the wizard closed.
        /// </summary>
        public int CurrentIndex
        {
            get { return m_currentIndex; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Moves on from the current state: the page saves its settings, the state validates them (the
        /// wizard stays when it refuses) and finishes; the last state's Finish closes the wizard.
        /// </summary>
        public void Next()
        {
            if (m_currentIndex < 0)
            {
                return;
            }
            // As a click on Next would, the page's controls validate their input first.
            if (!ValidateChildren())
            {
                return;
            }
            WizardState state = States[m_currentIndex];
            WizardStateControl control = state.Control as WizardStateControl;
            if (control != null)
            {
                control.SaveSettings();
            }
            if (!state.ValidateData(m_settings))
            {
                return;
            }
            state.Finish(true, ref m_settings);
            LeaveState(control);

            if (m_currentIndex == States.Count - 1)
            {
                m_currentIndex = -1;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                EnterState(m_currentIndex + 1, true);
            }
        }

        /// <summary>
        /// Goes back to the previous state; the state left is finished with goNext false.
        /// </summary>
        public void Back()
        {
            if (m_currentIndex <= 0)
            {
                return;
            }
            WizardState state = States[m_currentIndex];
            state.Finish(false, ref m_settings);
            LeaveState(state.Control as WizardStateControl);
            EnterState(m_currentIndex - 1, false);
        }

        public void Cancel()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        #endregion

        #region protected methods
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (States.Count > 0)
            {
                EnterState(0, true);
            }
        }

        /// <summary>
        /// A wizard closed on a page (Cancel, or the window's close box) leaves that page.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (m_currentIndex >= 0)
            {
                LeaveState(States[m_currentIndex].Control as WizardStateControl);
                m_currentIndex = -1;
            }
            base.OnFormClosed(e);
        }
        #endregion

        #region private methods
        private List<WizardState> States
        {
            get { return m_wizardService != null ? m_wizardService.States : new List<WizardState>(); }
        }

        private void EnterState(int index, bool goNext)
        {
            m_currentIndex = index;
            WizardState state = States[index];
            state.Start(goNext, ref m_settings);

            btnBack.Enabled = index > 0;
            btnNext.Text = index == States.Count - 1 ? "Finish" : "Next >";

            WizardStateControl control = state.Control as WizardStateControl;
            if (control != null)
            {
                control.Settings = m_settings;
                FormBorderStyle = control.Resizable ? FormBorderStyle.Sizable : FormBorderStyle.FixedDialog;
                if (!control.DefaultSize.IsEmpty)
                {
                    ClientSize = new Size(control.DefaultSize.Width, control.DefaultSize.Height + m_buttonBarHeight);
                }
                else
                {
                    // A page without a size of its own gets at least the room it was laid out in.
                    ClientSize = new Size(Math.Max(ClientSize.Width, control.Width), Math.Max(ClientSize.Height, control.Height + m_buttonBarHeight));
                }
                control.Dock = DockStyle.Fill;
                pnlState.Controls.Add(control);
                control.Initialize();
            }
        }

        private void LeaveState(WizardStateControl control)
        {
            if (control != null)
            {
                control.Deinitialize();
                pnlState.Controls.Remove(control);
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            Back();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            Next();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        private void InitializeComponent()
        {
            this.pnlState = new System.Windows.Forms.Panel();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.lblSeparator = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlState
            // 
            this.pnlState.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlState.Name = "pnlState";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.lblSeparator);
            this.pnlButtons.Controls.Add(this.btnBack);
            this.pnlButtons.Controls.Add(this.btnNext);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Height = m_buttonBarHeight;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(400, m_buttonBarHeight);
            // 
            // lblSeparator
            // 
            this.lblSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSeparator.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSeparator.Height = 2;
            this.lblSeparator.Name = "lblSeparator";
            // 
            // btnBack
            // 
            this.btnBack.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnBack.Location = new System.Drawing.Point(148, 28);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 25);
            this.btnBack.TabIndex = 0;
            this.btnBack.Text = "< Back";
            this.btnBack.CausesValidation = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnNext.Location = new System.Drawing.Point(228, 28);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 25);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Location = new System.Drawing.Point(313, 28);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.CausesValidation = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FormWizard
            // 
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Controls.Add(this.pnlState);
            this.Controls.Add(this.pnlButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormWizard";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}

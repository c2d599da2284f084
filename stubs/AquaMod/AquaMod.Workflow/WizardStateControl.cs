// Stand-in for the host application: the base of the pages a wizard shows.
using System.Drawing;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone;

namespace Velroren.Welnenex.AquaMod.Workflow
{
    /// <summary>
    /// A wizard page. Settings is the one settings bag of the wizard, set by the wizard before the page is
    /// shown. Initialize is called when the page is entered, SaveSettings before the wizard moves on from
    /// it, Deinitialize when it is left.
    /// </summary>
    public class WizardStateControl : UserControl
    {
        #region fields
        protected LightWeightSettings m_settings;
        private bool m_resizable = true;
        private Size m_defaultSize = Size.Empty;
        #endregion

        #region public properties
        public LightWeightSettings Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        /// <summary>
        /// False lets the wizard keep its window at a fixed size while the page is shown.
        /// </summary>
        public bool Resizable
        {
            get { return m_resizable; }
            set { m_resizable = value; }
        }

        /// <summary>
        /// The size the wizard gives the page when it shows it; Size.Empty keeps the window's size.
        /// </summary>
        public new Size DefaultSize
        {
            get { return m_defaultSize; }
            set { m_defaultSize = value; }
        }
        #endregion

        #region public methods
        public virtual void Initialize()
        {
        }

        public virtual void Deinitialize()
        {
        }

        public virtual void SaveSettings()
        {
        }
        #endregion
    }
}

// Stand-in for the host application: one step of a wizard, showing its control.
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone;

namespace Velroren.Welnenex.AquaMod.Workflow
{
    /// <summary>
    /// A step of a wizard. The wizard calls Start when it enters the step and, when it leaves it,
    /// ValidateData (moving on only) and Finish. The base class has nothing to do and accepts any data.
    /// </summary>
    public class WizardState
    {
        #region fields
        protected object m_control;
        #endregion

        #region constructors
        public WizardState()
        {
        }

        public WizardState(object control)
        {
            m_control = control;
        }
        #endregion

        #region public properties
        public object Control
        {
            get { return m_control; }
        }
        #endregion

        #region public methods
        public virtual void Start(bool goNext, ref LightWeightSettings settings)
        {
        }

        public virtual void Finish(bool goNext, ref LightWeightSettings settings)
        {
        }

        public virtual bool ValidateData(LightWeightSettings settings)
        {
            return true;
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Tells the user something about this step.
        /// </summary>
        protected void ShowMessage(string message)
        {
            MessageBox.Show(message);
        }
        #endregion
    }
}

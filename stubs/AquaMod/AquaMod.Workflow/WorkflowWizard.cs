// Stand-in for the host application: the workflow type that runs a wizard; the runtime sets its
// Settings from the start parameters.
using Velroren.Welnenex.AquaMod.Backbone;

namespace Velroren.Welnenex.AquaMod.Workflow
{
    public class WorkflowWizard
    {
        #region fields
        private LightWeightSettings m_settings;
        #endregion

        #region constructor
        public WorkflowWizard()
        {
        }
        #endregion

        #region public properties
        public LightWeightSettings Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }
        #endregion
    }
}

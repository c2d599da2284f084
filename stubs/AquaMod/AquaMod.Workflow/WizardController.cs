// Stand-in for the host application: the ordered states of a wizard.
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Workflow
{
    public class WizardController
    {
        #region fields
        private List<WizardState> m_states = new List<WizardState>();
        #endregion

        #region public properties
        public List<WizardState> States
        {
            get { return m_states; }
        }
        #endregion

        #region public methods
        public void Add(WizardState state)
        {
            m_states.Add(state);
        }
        #endregion
    }
}

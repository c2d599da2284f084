// Stand-in for the host application: the data of a log message about a hosted workflow.
using System;

namespace Velroren.Welnenex.AquaMod.Backbone.Workflow.Tracking
{
    public class WorkflowLogEventArgs : EventArgs
    {
        #region fields
        private string m_message;
        #endregion

        #region constructor
        public WorkflowLogEventArgs(string message)
        {
            m_message = message;
        }
        #endregion

        #region public properties
        public string Message
        {
            get { return m_message; }
        }
        #endregion
    }
}

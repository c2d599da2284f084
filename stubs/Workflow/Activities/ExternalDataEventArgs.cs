// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Activities): the data of an event that a local
// service raises to a workflow instance.
namespace System.Workflow.Activities
{
    public class ExternalDataEventArgs : EventArgs
    {
        #region fields
        private Guid m_instanceId;
        private bool m_waitForIdle;
        #endregion

        #region constructor
        public ExternalDataEventArgs(Guid instanceId)
        {
            m_instanceId = instanceId;
        }
        #endregion

        #region public properties
        public Guid InstanceId
        {
            get { return m_instanceId; }
        }

        /// <summary>
        /// When true, the event is delivered only once the workflow instance is idle.
        /// </summary>
        public bool WaitForIdle
        {
            get { return m_waitForIdle; }
            set { m_waitForIdle = value; }
        }
        #endregion
    }
}

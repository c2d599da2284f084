// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the data of the runtime's workflow
// events.
namespace System.Workflow.Runtime
{
    public class WorkflowEventArgs : EventArgs
    {
        #region fields
        private WorkflowInstance m_instance;
        #endregion

        #region constructor
        internal WorkflowEventArgs(WorkflowInstance instance)
        {
            m_instance = instance;
        }
        #endregion

        #region public properties
        public WorkflowInstance WorkflowInstance
        {
            get { return m_instance; }
        }
        #endregion
    }
}

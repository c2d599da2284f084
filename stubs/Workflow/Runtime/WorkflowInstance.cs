// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime): a workflow instance created by the
// runtime.
namespace System.Workflow.Runtime
{
    /// <summary>
    /// A workflow instance with its id. Starting it leaves it waiting for external events, so the runtime
    /// reports it idle.
    /// </summary>
    public class WorkflowInstance
    {
        #region fields
        private WorkflowRuntime m_runtime;
        private Guid m_instanceId;
        private bool m_started;
        #endregion

        #region constructor
        internal WorkflowInstance(WorkflowRuntime runtime, Guid instanceId)
        {
            m_runtime = runtime;
            m_instanceId = instanceId;
        }
        #endregion

        #region public properties
        public Guid InstanceId
        {
            get { return m_instanceId; }
        }
        #endregion

        #region public methods
        public void Start()
        {
            if (m_started)
            {
                throw new InvalidOperationException("The workflow instance " + m_instanceId + " is already started.");
            }
            m_started = true;
            m_runtime.OnWorkflowIdled(this);
        }
        #endregion
    }
}

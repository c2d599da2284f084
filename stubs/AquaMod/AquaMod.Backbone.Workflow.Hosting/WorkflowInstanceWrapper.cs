// Stand-in for the host application: a workflow instance started by the WorkflowRuntimeManager.
using System.Workflow.Runtime;

namespace Velroren.Welnenex.AquaMod.Backbone.Workflow.Hosting
{
    public class WorkflowInstanceWrapper
    {
        #region fields
        private WorkflowInstance m_workflowInstance;
        #endregion

        #region constructor
        public WorkflowInstanceWrapper(WorkflowInstance workflowInstance)
        {
            m_workflowInstance = workflowInstance;
        }
        #endregion

        #region public properties
        public WorkflowInstance WorkflowInstance
        {
            get { return m_workflowInstance; }
        }
        #endregion
    }
}

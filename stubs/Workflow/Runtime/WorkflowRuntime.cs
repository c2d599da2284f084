// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the runtime that creates workflow
// instances and reports their events.
namespace System.Workflow.Runtime
{
    using System.Collections.Generic;

    /// <summary>
    /// Creates workflow instances; no workflow object is built. Events are raised synchronously on the
    /// caller's thread. No activity is run here, so no workflow completes and WorkflowCompleted is
    /// only offered for subscription.
    /// </summary>
    public class WorkflowRuntime
    {
        #region events
        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowEventArgs> WorkflowIdled;
        #endregion

        #region public methods
        public void AddService(object service)
        {
        }

        /// <summary>
        /// The instance gets a new id and is not started.
        /// </summary>
        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            return new WorkflowInstance(this, Guid.NewGuid());
        }
        #endregion

        #region internal methods
        internal void OnWorkflowIdled(WorkflowInstance instance)
        {
            EventHandler<WorkflowEventArgs> handler = WorkflowIdled;
            if (handler != null)
            {
                handler(this, new WorkflowEventArgs(instance));
            }
        }
        #endregion
    }
}

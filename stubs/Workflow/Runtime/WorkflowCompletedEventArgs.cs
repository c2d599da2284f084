// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the data of the runtime's
// WorkflowCompleted event.
namespace System.Workflow.Runtime
{
    public class WorkflowCompletedEventArgs : WorkflowEventArgs
    {
        #region constructor
        internal WorkflowCompletedEventArgs(WorkflowInstance instance)
            : base(instance)
        {
        }
        #endregion
    }
}

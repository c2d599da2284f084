// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Runtime): the runtime that keeps its services,
// creates workflow instances and reports their events.
namespace System.Workflow.Runtime
{
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Keeps the services added to it and creates workflow instances. Events are raised synchronously
    /// on the caller's thread. No activity is run here, so no workflow completes and WorkflowCompleted is
    /// only offered for subscription.
    /// </summary>
    public class WorkflowRuntime
    {
        #region fields
        private List<object> m_services = new List<object>();
        #endregion

        #region events
        public event EventHandler<WorkflowCompletedEventArgs> WorkflowCompleted;
        public event EventHandler<WorkflowEventArgs> WorkflowIdled;
        #endregion

        #region public methods
        public void AddService(object service)
        {
            m_services.Add(service);
        }

        /// <summary>
        /// Creates an object of the workflow type and sets its public writable properties from the
        /// parameters, by name. The instance gets a new id and is not started.
        /// </summary>
        public WorkflowInstance CreateWorkflow(Type workflowType, Dictionary<string, object> namedArgumentValues)
        {
            object workflow = Activator.CreateInstance(workflowType);
            if (namedArgumentValues != null)
            {
                foreach (KeyValuePair<string, object> argument in namedArgumentValues)
                {
                    PropertyInfo property = workflowType.GetProperty(argument.Key, BindingFlags.Public | BindingFlags.Instance);
                    if (property == null || !property.CanWrite)
                    {
                        throw new ArgumentException("The workflow type " + workflowType.FullName + " has no public writable property " + argument.Key, "namedArgumentValues");
                    }
                    property.SetValue(workflow, argument.Value, null);
                }
            }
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

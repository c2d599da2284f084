// Stand-in for the host application: hosts a workflow runtime, starts workflows on it and logs what it
// does through MessageEvent.
using System;
using System.Collections.Generic;
using System.Workflow.Runtime;
using Velroren.Welnenex.AquaMod.Backbone.Workflow.Tracking;

namespace Velroren.Welnenex.AquaMod.Backbone.Workflow.Hosting
{
    public class WorkflowRuntimeManager
    {
        #region fields
        private WorkflowRuntime m_workflowRuntime;
        #endregion

        #region events
        public event EventHandler<WorkflowLogEventArgs> MessageEvent;
        #endregion

        #region constructor
        public WorkflowRuntimeManager(WorkflowRuntime workflowRuntime)
        {
            m_workflowRuntime = workflowRuntime;
        }
        #endregion

        #region public properties
        public WorkflowRuntime WorkflowRuntime
        {
            get { return m_workflowRuntime; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Creates a workflow of that type with the parameters and starts it.
        /// </summary>
        public WorkflowInstanceWrapper StartWorkflow(Type workflowType, Dictionary<string, object> parameters)
        {
            WorkflowInstance instance = m_workflowRuntime.CreateWorkflow(workflowType, parameters);
            WorkflowInstanceWrapper wrapper = new WorkflowInstanceWrapper(instance);
            instance.Start();
            OnMessage("Workflow " + workflowType.Name + " started, instance " + instance.InstanceId);
            return wrapper;
        }
        #endregion

        #region private methods
        private void OnMessage(string message)
        {
            EventHandler<WorkflowLogEventArgs> handler = MessageEvent;
            if (handler != null)
            {
                handler(this, new WorkflowLogEventArgs(message));
            }
        }
        #endregion
    }
}

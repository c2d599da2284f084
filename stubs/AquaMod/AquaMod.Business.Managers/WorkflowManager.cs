// Stand-in for the host application: the project's workflows and the objects each is associated with.
using System;
using System.Collections.Generic;
using System.Linq;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Managers
{
    public class WorkflowManager : IWorkflowManager
    {
        private readonly Dictionary<Guid, List<Guid>> m_workflows = new Dictionary<Guid, List<Guid>>();

        public void AddWorkflow(Guid workflowId, params Guid[] associatedIds)
        {
            m_workflows[workflowId] = new List<Guid>(associatedIds);
        }

        public Guid[] GetProjectWorkflows(WorkflowFilter filter)
        {
            return m_workflows.Keys.ToArray();
        }

        public IEnumerable<Guid> AssociatedWith(Guid workflowId)
        {
            return m_workflows[workflowId];
        }

        public bool AssociatedWith(Guid objectId, Guid workflowId)
        {
            return m_workflows[workflowId].Contains(objectId);
        }

        public void RemoveWorkflow(Guid workflowId)
        {
            m_workflows.Remove(workflowId);
        }
    }
}

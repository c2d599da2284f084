// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Activities): the runtime service that keeps the
// local services through which the host and the workflows exchange data.
namespace System.Workflow.Activities
{
    using System.Collections.Generic;

    public class ExternalDataExchangeService
    {
        #region fields
        private List<object> m_services = new List<object>();
        #endregion

        #region public methods
        public void AddService(object service)
        {
            m_services.Add(service);
        }
        #endregion
    }
}

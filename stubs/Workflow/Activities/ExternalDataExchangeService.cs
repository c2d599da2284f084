// Stand-in for Windows Workflow Foundation 3 (System.Workflow.Activities): the runtime service for the local
// services through which the host and the workflows exchange data; no workflow runs here, so none is kept.
namespace System.Workflow.Activities
{
    public class ExternalDataExchangeService
    {
        #region public methods
        public void AddService(object service)
        {
        }
        #endregion
    }
}

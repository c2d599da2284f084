// Stand-in for the host application: the one tracking service that the host adds to each workflow
// runtime's data exchange service.
namespace Velroren.Welnenex.AquaMod.Backbone.Workflow.Tracking
{
    public class TrackingService
    {
        #region fields
        private static readonly TrackingService m_instance = new TrackingService();
        #endregion

        #region constructor
        private TrackingService()
        {
        }
        #endregion

        #region public properties
        public static TrackingService Instance
        {
            get { return m_instance; }
        }
        #endregion
    }
}

using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Creates new pilot point locations for a zone.
    /// </summary>
    public interface IPilotPointCreator
    {
        IPoints Create();
        object FeedBackReceiver { get; set; }
    }
}

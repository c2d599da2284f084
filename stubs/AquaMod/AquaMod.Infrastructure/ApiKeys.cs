// Stand-in for the host application: the model keys of the host's request channel.
namespace Velroren.Welnenex.AquaMod.Infrastructure
{
    public static class ApiKeys
    {
        public const string cModelId = "cModelId";
        public const string cObsrvationWellsId = "cObsrvationWellsId";
        public const string cConcentrationObservationsId = "cConcentrationObservationsId";
    }
}

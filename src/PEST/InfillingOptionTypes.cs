namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Values of the "InfillingOption" setting; they agree with PilotPointsGeneration.
    /// </summary>
    public enum InfillingOptionTypes
    {
        Triangulation = PilotPointsGeneration.Triangulation
    }
}

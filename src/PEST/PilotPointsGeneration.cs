namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Generation methods as the wizard pages store them in the "InfillingOption" setting.
    /// </summary>
    public enum PilotPointsGeneration
    {
        GapInfilling = 0,
        Triangulation = 1
    }
}

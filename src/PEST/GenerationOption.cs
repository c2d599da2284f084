namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Default of the "InfillingOption" setting; it agrees with PilotPointsGeneration.
    /// </summary>
    public enum GenerationOption
    {
        TRIANGULATION_MID_POINT = PilotPointsGeneration.Triangulation
    }
}

/*
 * The keys that the pilot point wizard pages use to read and write their shared settings; each
 * value equals its constant's name. PPGetPointDataControl uses the first six to carry the chosen
 * source, mode, new name and existing set from SaveSettings back into Initialize.
 */
namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Keys of the pilot point wizards' shared settings; each key is its own name.
    /// </summary>
    public static class PpGenerationWizardSettingsStrings
    {
        public const string RawPointId = "RawPointId";
        public const string RawPointName = "RawPointName";
        public const string CreateNew = "CreateNew";
        public const string NewName = "NewName";
        public const string ExistingPPId = "ExistingPPId";
        public const string ExistingPPName = "ExistingPPName";
        public const string bagId = "bagId";
        public const string rangesId = "rangesId";
        public const string InfillingOption = "InfillingOption";
        public const string MidPoint = "MidPoint";
        public const string CenterPoint = "CenterPoint";
        public const string Zones = "Zones";
        public const string PilotPoints = "PilotPoints";
        public const string PestParam = "PestParam";
    }
}

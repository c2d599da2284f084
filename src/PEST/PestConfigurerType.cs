/*
 * Names two pilot point configurer kinds, pinned to the explicit underlying values 0 and 1.
 */
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Utility;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
public enum PestConfigurerType
    {
        CreatePilotPoint = 0,
        PilotPointGeneration = 1
    }
}

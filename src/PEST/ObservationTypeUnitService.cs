using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Business.Model;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    public class ObservationTypeUnitService
    {
        /// <summary>
        /// Concentrations get the project's default concentration unit description; heads and
        /// drawdowns its default length unit description.
        /// </summary>
        public static string GetUnit(ObservationType TargetType)
        {
            Project project = (Project)ServiceManager.Services.Get<IProjectInformationService>().ProjectSettings;
            return project.UnitSettings[TargetType == ObservationType.Concentration ? "Concentration" : "Length"].DefaultUnit.Description;
        }
    }
}

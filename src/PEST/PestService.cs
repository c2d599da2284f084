/*
 * Builds a PEST optimization model for one conceptual model id and registers it with the plugin
 * manager from the service container. When asked, it also builds four child collections. Each
 * child is stamped with the same cmId and added both under the model and to the manager. The
 * Service attribute exposes the class as IPESTService.
 */
namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    using System;
    using Velroren.Welnenex.AquaMod.Backbone.Services;
    using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
    using Velroren.Welnenex.AquaMod.Interface;

    [Service(InterfaceType = typeof(IPESTService))]
    public class PESTService : IPESTService
    {
        public PESTService()
        {
        }

        /// <summary>
        /// Creates the optimization model of the conceptual model and adds it to the plugin manager;
        /// with bCreateChildren also its parameter, zone, pilot point and observation collections.
        /// </summary>
        public object CreateOptimizationModel(bool bCreateChildren, Guid cmId)
        {
            IPluginManager manager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();

            PestOptimizationModelPlugin model = PestOptimizationModelPlugin.NewPestOptimizationModelPlugin();
            // The model is registered with the manager whether or not children follow.
            model.SetCmId(cmId);
            manager.Add(model);
            if (bCreateChildren)
            {
                PestParamCollectionPlugin parameters = PestParamCollectionPlugin.NewPestParamCollectionPlugin();
                parameters.SetCmId(cmId);
                PestZonesCollectionPlugin zones = PestZonesCollectionPlugin.NewPestZonesCollectionPlugin();
                zones.SetCmId(cmId);
                PilotPointsCollectionPlugin pilotPoints = PilotPointsCollectionPlugin.NewPilotPointsCollectionPlugin();
                pilotPoints.SetCmId(cmId);
                ObservationsCollectionPlugin observations = ObservationsCollectionPlugin.NewObservationsCollectionPlugin();
                observations.SetCmId(cmId);
                // Children are added in a fixed order: parameters, zones, pilot points,
                // observations. Each goes into the model before the manager.
                foreach (object child in new object[] { parameters, zones, pilotPoints, observations })
                {
                    model.Add(child);
                    manager.Add(child);
                }
            }
            return model;
        }
    }
}

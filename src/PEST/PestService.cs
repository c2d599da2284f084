namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    using System;
    using Velroren.Welnenex.AquaMod.Backbone.Services;
    using Velroren.Welnenex.AquaMod.Interface;

    /// <summary>
    /// Registered as the implementation of IPESTService, so callers resolve it through the service
    /// interface.
    /// </summary>
    [Service(InterfaceType = typeof(IPESTService))]
    public class PESTService : IPESTService
    {
        public PESTService()
        {
        }

        /// <summary>
        /// Always returns null; the plugin manager is fetched but not used, and neither argument is
        /// read.
        /// </summary>
        public object CreateOptimizationModel(bool bCreateChildren, Guid cmId)
        {
            IPluginManager manager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();

            return null;
        }
    }
}

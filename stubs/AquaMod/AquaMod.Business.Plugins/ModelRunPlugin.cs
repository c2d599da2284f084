// Stand-in for the host application: a model run (a MODFLOW model or a PEST run) with its start date,
// conceptual model, grid and inputs, and the gridded inputs of a run.
using System;
using System.Linq;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins
{
    [Serializable]
    public class ModelRunPlugin : HostPlugin, IModelRun
    {
        public ModelRunPlugin(PluginType type, string caption, DateTime startDate)
            : base(type, caption)
        {
            StartDate = startDate;
        }

        public DateTime StartDate { get; private set; }
        public Guid ConceptualModelId { get; set; }
        public Guid GridId { get; set; }

        /// <summary>
        /// True when the object lies below this run.
        /// </summary>
        public bool IsChild(Guid id)
        {
            return ((PluginManager)Container.GetService<IPluginManager>()).GetAncestors(id).Contains(Id);
        }
    }

    [Serializable]
    public class GriddedInputPlugin : HostPlugin, IGriddedInputPlugin
    {
        public GriddedInputPlugin(string inputPluginType)
            : base(PluginType.GriddedInput, inputPluginType)
        {
            InputPluginType = inputPluginType;
        }

        public string InputPluginType { get; private set; }
    }
}

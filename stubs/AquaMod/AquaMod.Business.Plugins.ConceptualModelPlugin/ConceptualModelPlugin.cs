// Stand-in for the host application: a conceptual model: its modelling objectives (the quantities
// of the flow simulation) and its objects, among them the collection of its property zones.
using System;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.ConceptualModelPlugin
{
    [Serializable]
    public class ConceptualModelPlugin : HostPlugin
    {
        public ConceptualModelPlugin(string caption, IPropertySet flowProperties)
            : base(PluginType.ConceptualModel, caption)
        {
            ModelingObjectives = new ModelingObjectives(new FlowSimulation(flowProperties));
        }

        public ModelingObjectives ModelingObjectives { get; private set; }
    }

    [Serializable]
    public class ModelingObjectives
    {
        public ModelingObjectives(FlowSimulation flowSimulation)
        {
            FlowSimulation = flowSimulation;
        }

        public FlowSimulation FlowSimulation { get; private set; }
    }

    [Serializable]
    public class FlowSimulation
    {
        public FlowSimulation(IPropertySet properties)
        {
            Properties = properties;
        }

        public IPropertySet Properties { get; private set; }
    }

    /// <summary>
    /// The property zones of a conceptual model.
    /// </summary>
    [Serializable]
    public class Properties : HostPlugin
    {
        public Properties()
            : base(PluginType.PropertyZones, "Property Zones")
        {
        }
    }
}

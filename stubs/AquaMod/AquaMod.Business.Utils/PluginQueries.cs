// Stand-in for the host application: queries over the project's plug-in tree.
using System;
using System.Collections.Generic;
using System.Linq;
using org.OpenMI.DevelopmentSupport;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Utils
{
    public static class PluginQueries
    {
        private static PluginManager Manager
        {
            get { return (PluginManager)Container.GetService<IPluginManager>(); }
        }

        public static object GetObjectById(Guid id)
        {
            return Manager.GetObjectById(id);
        }

        /// <summary>
        /// The id of the nearest ancestor of the given type, or Guid.Empty.
        /// </summary>
        public static Guid FindAncestor(Guid id, PluginType type)
        {
            return Manager.GetAncestors(id).FirstOrDefault(parent =>
            {
                IPlugin plugin = Manager.GetObjectById(parent) as IPlugin;
                return plugin != null && plugin.Type == type;
            });
        }

        /// <summary>
        /// The ids of the plug-ins below the run whose type is one of the given types.
        /// </summary>
        public static IEnumerable<Guid> GetInputPlugins(Guid runId, PluginType[] inputPluginTypes)
        {
            return Descendants(runId).Where(id =>
            {
                IPlugin plugin = Manager.GetObjectById(id) as IPlugin;
                return plugin != null && inputPluginTypes.Contains(plugin.Type);
            });
        }

        public static object GetConceptualModel(Guid runId)
        {
            return Manager.GetObjectById(Run(runId).ConceptualModelId);
        }

        public static Guid GetGridPlugin(Guid runId)
        {
            return Run(runId).GridId;
        }

        /// <summary>
        /// The object holding the run's model input: here the run itself.
        /// </summary>
        public static object GetInputPlugin(Guid runId)
        {
            return Run(runId);
        }

        public static List<object> GetObservationsDataPlugins(Guid runId)
        {
            return Descendants(runId).Select(id => Manager.GetObjectById(id)).Where(o => o is IObservationGroup).ToList();
        }

        /// <summary>
        /// The start date, as a modified Julian date, of the run the object lies in.
        /// </summary>
        public static double GetStartDate(Guid id)
        {
            ModelRunPlugin run = Manager.GetAncestors(id).Select(parent => Manager.GetObjectById(parent)).OfType<ModelRunPlugin>().FirstOrDefault();
            if (run == null)
            {
                throw new ArgumentException(String.Format("Object {0} lies in no model run", id));
            }
            return CalendarConverter.Gregorian2ModifiedJulian(run.StartDate);
        }

        private static ModelRunPlugin Run(Guid runId)
        {
            return (ModelRunPlugin)Manager.GetObjectById(runId);
        }

        private static IEnumerable<Guid> Descendants(Guid id)
        {
            object item = Manager.GetObjectById(id);
            if (item == null)
            {
                yield break;
            }
            foreach (Guid child in Manager.GetChildren(item))
            {
                yield return child;
                foreach (Guid grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Infrastructure;
using Velroren.Welnenex.AquaMod.Interface;
using WH.Routing;
using Keys = Portal.Infrastructure.Interface.Constants.ApiKeys;

namespace PestHost
{
    /// <summary>
    /// The host's request channel: it records every request and carries out the two the PEST
    /// module makes: deleting a model run, and (action 128) making an observation group of a well set.
    /// </summary>
    public class ApiFacade : IApiFacade
    {
        public const int CreateObservationGroupAction = 128;

        private readonly PluginManager m_plugins;
        private readonly List<SortedList> m_requests = new List<SortedList>();

        public ApiFacade(PluginManager plugins)
        {
            m_plugins = plugins;
        }

        public List<SortedList> Requests
        {
            get { return m_requests; }
        }

        public object RequestResponse(SortedList parameters)
        {
            m_requests.Add(parameters);
            int action = (int)parameters[Keys.action];
            if (action == CreateObservationGroupAction)
            {
                string key = parameters.ContainsKey(ApiKeys.cConcentrationObservationsId) ? ApiKeys.cConcentrationObservationsId : ApiKeys.cObsrvationWellsId;
                ObservationsDataPlugin group = ObservationGroup((Guid)parameters[Keys.modelRunId], (Guid)parameters[key], key,
                    (Guid)parameters[Keys.numericalGridID]);
                AddWells(group, (WellsDataPlugin)m_plugins.GetObjectById((Guid)parameters[Keys.wellId]));
                return new Dictionary<string, object> { { key, group.Id } };
            }
            if (action == (int)CommandID.CmdDeleteModelRun)
            {
                Delete(m_plugins.GetObjectById((Guid)parameters[Keys.modelRunId]));
            }
            return null;
        }

        /// <summary>
        /// Removes the object and what lies below it from the plug-in manager and from the models
        /// that hold them; the host's MODEL_REMOVE handling tells the collections and the tree.
        /// </summary>
        private void Delete(object item)
        {
            if (item == null)
            {
                return;
            }
            Guid id = ((IIdentifiable)item).Id;
            List<Guid> children = m_plugins.GetChildren(item);
            foreach (Guid holder in m_plugins.GetHolders(id))
            {
                PluginManager.ModelOf(m_plugins.GetObjectById(holder)).Remove(id);
            }
            m_plugins.Delete(id, true);
            Event removed = new Event(this, Event_Type.MODEL_REMOVE);
            removed.SetAttribute(Event_Attr_List.REMOVE_ID, id);
            MessageBus.Instance().SendEvent(removed);
            foreach (Guid child in children)
            {
                Delete(m_plugins.GetObjectById(child));
            }
        }

        /// <summary>
        /// The group of the id, or a new one in the run's observation collection.
        /// </summary>
        private ObservationsDataPlugin ObservationGroup(Guid runId, Guid groupId, string key, Guid gridId)
        {
            if (groupId != Guid.Empty)
            {
                return (ObservationsDataPlugin)m_plugins.GetObjectById(groupId);
            }
            ObservationsCollectionPlugin collection = m_plugins.GetPlugins(PluginType.pluginTypeLayout3D).OfType<ObservationsCollectionPlugin>()
                .First(c => PluginQueries.FindAncestor(c.Id, PluginType.MODFLOW_MODEL_PLUGIN) == runId);
            ObservationsDataPlugin group = (ObservationsDataPlugin)m_plugins.InstantiatePlugin(PluginType.ObservationCollection);
            bool concentration = key == ApiKeys.cConcentrationObservationsId;
            group.TargetType = concentration ? ObservationType.Concentration : ObservationType.Head;
            group.Caption = (concentration ? "C" : "H") + (collection.Count + 1);
            group.NumericalGridId = gridId;
            collection.Add(group);
            return group;
        }

        /// <summary>
        /// Adds a point per well of the group's type, holding the well's observations; the point has
        /// the well's id and replaces the one the well had.
        /// </summary>
        private static void AddWells(ObservationsDataPlugin group, WellsDataPlugin wells)
        {
            for (int i = 0; i < wells.Count; i++)
            {
                Well well = (Well)wells.GetObjectByIndex(i);
                if (well.ObservationType != group.TargetType)
                {
                    continue;
                }
                IPoint middle = wells.GetPoint(i);
                ObservationPoint point = new ObservationPoint();
                point.Id = well.Id;
                point.Caption = well.Caption;
                point.X = middle.X;
                point.Y = middle.Y;
                point.Z = middle.Z;
                foreach (IPoint observed in well.ObservationPoints)
                {
                    DataRow row = observed.Attributes();
                    Observation observation = new Observation((double)row[0], (DateTime)row[1]);
                    observation.Caption = well.Caption + "_" + (point.ObservationCount + 1);
                    point.AddObservation(observation.Id, observation);
                }
                group.RemoveObservationPoint(point.Id);
                group.AddObservationPoint(point.Id, point);
            }
        }
    }
}

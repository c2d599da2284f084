/*
 * Asks the API facade to create an observation plugin for one well in a model run and returns the
 * id it reports. ToObservationPlugin looks up the run's observation data plugins and picks the
 * first group whose target type matches the well: a concentration group if the well has
 * concentration observations, otherwise a head group. It then gathers the conceptual model, grid
 * and input plugin ids for the run and sends them all in a single request. The result is read back
 * from the response under the same key that carried the chosen group's id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Infrastructure;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Interface;
using WH.Common;
using Portal.Infrastructure.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Observations
{
    public class ObservationsPluginCreator
    {
        /// <summary>
        /// Returns Guid.Empty when the well is null or when the response holds no id under the key
        /// sent for the well's observation type.
        /// </summary>
        public static Guid ToObservationPlugin(IWells wellObject, Guid modelRunId, int updateMethodIndex)
        {
            var apiFacade = Container.GetService<IApiFacade>();
            if (wellObject == null)
                return Guid.Empty;
            List<object> obsDataPlugins = PluginQueries.GetObservationsDataPlugins(modelRunId);

            Guid obsDataId = Guid.Empty;
            // Chosen once and used twice: as the request key carrying the group id and as the key
            // read from the response, so both uses stay in step.
            string obsGroupKey;

            if (wellObject.HasConcentrationObservations)
            {
                obsGroupKey = ApiKeys.cConcentrationObservationsId;
            }
            else
            {
                obsGroupKey = ApiKeys.cObsrvationWellsId;
            }

            // Only the first matching group is taken; if none matches, obsDataId stays Guid.Empty
            // and that empty id still goes into the request.
            for (int i = 0; i < obsDataPlugins.Count; i++)
            {
                IObservationGroup obsDataGroup = obsDataPlugins[i] as IObservationGroup;
                // A well with concentration observations accepts only a concentration group; any
                // other well falls through to the head check below.
                if (wellObject.HasConcentrationObservations)
                {
                    if (obsDataGroup.TargetType != ObservationType.Concentration)
                        continue;

                    obsDataId = ((IIdentifiable)obsDataPlugins[i]).Id;
                    break;
                }
                
                if (obsDataGroup.TargetType == ObservationType.Head)
                {
                    obsDataId = ((IIdentifiable)obsDataPlugins[i]).Id;
                    break;
                }
            }

            Guid cmid = ((IIdentifiable)PluginQueries.GetConceptualModel(modelRunId)).Id;
            Guid gridId = PluginQueries.GetGridPlugin(modelRunId);
            Guid runId = (PluginQueries.GetInputPlugin(modelRunId) as IIdentifiable).Id;

            // SortedList orders its entries by key, so the order written here does not matter,
            // while a duplicate key would make Add throw when the list is built; each call also
            // gets a fresh request key.
            SortedList parameterList = new SortedList {
				{"requestKey", Guid.NewGuid()},
				{Portal.Infrastructure.Interface.Constants.ApiKeys.action, 128},
				{ApiKeys.cModelId, cmid},
				{Portal.Infrastructure.Interface.Constants.ApiKeys.numericalGridID, gridId},
				{Portal.Infrastructure.Interface.Constants.ApiKeys.wellId,((IIdentifiable)wellObject).Id},
				{Portal.Infrastructure.Interface.Constants.ApiKeys.modelRunId, runId},
				{obsGroupKey, obsDataId},
                {Portal.Infrastructure.Interface.Constants.ApiKeys.updateMethodIndex, updateMethodIndex}
			};

            // The cast expects the facade to return a Dictionary<string, object>; any other type
            // throws InvalidCastException here.
            Dictionary<string, object> result = (Dictionary<string, object>)apiFacade.RequestResponse(parameterList);
            if (result.ContainsKey(obsGroupKey))
            {
                return (Guid)result[obsGroupKey];
            }
            else
            {
                return Guid.Empty;
            }
        }
    }
}

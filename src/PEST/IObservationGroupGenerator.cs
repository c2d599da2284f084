/*
 * Contract for a generator that keeps source objects, changed through Add and Remove, and exposes
 * the observation groups CreateObservations builds.
 */
using System;
using System.Collections.Generic;

using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
  // narrow down source data of interest
	internal interface IObservationGroupGenerator
	{
		void Add( object source );
		void Remove( object item );
		void CreateObservations();

		List<Object> SourceData { get; }
		List<IObservationGroup> ObservationGroups { get; }
		bool CanCreateObservation { get; }
	}
}

/*
 * Abstracts creating observation points and observations that pair a value with a time.
 */
using System;

using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
	public interface IObservationFactory
	{
		ObservationPoint CreateObservationPoint();
		Observation CreateObservation( double obsValue, DateTime time );
	}
}

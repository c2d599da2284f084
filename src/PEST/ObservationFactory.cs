/*
 * Builds empty observation points and observations with a value and time. The observation overload
 * never sets a species, so it stays null.
 */
using System;
using Velroren.Welnenex.AquaMod.Interface;
namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    public class ObservationFactory: IObservationFactory
    {
        
        public ObservationPoint CreateObservationPoint()
        {
            return new ObservationPoint();
        }

        public Observation CreateObservation(double obsValue, System.DateTime time)
        {
            return new Observation(obsValue, time);
        }
    }
}

// Stand-in for the host application: an object that contributes to the PEST control file.
using System.Collections.Generic;

namespace Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.Interfaces
{
    public interface IPestProjectProvider
    {
        void UpdatePestModel(PestProject pcf, Dictionary<string, object> context);
    }
}

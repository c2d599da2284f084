// Stand-in for the host application: equality of business objects by their identity value.
using System;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.Aqualego.Infrastructure.Extensions
{
    public static class CslaEntityExensions
    {
        public static bool IsEqualTo(this IIdentifiable entity, object obj)
        {
            IIdentifiable other = obj as IIdentifiable;
            return other != null && other.GetType() == entity.GetType() && other.Id == entity.Id;
        }
    }
}

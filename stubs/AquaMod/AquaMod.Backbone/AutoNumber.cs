// Stand-in for the host application: the source of new object ids.
using System;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    public static class AutoNumber
    {
        public static Guid NextId()
        {
            return Guid.NewGuid();
        }
    }
}

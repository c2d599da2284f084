// Stand-in for the host application: argument checks.
using System;

namespace Velroren.Welnenex.AquaMod.Backbone.Utility
{
    public static class Guard
    {
        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}

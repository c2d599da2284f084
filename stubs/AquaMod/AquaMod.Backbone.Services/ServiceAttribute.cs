// Stand-in for the host application: marks a class as the implementation of a service interface.
using System;

namespace Velroren.Welnenex.AquaMod.Backbone.Services
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public Type InterfaceType { get; set; }
    }
}

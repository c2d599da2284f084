// Stand-in for the host application: the registry of the host's services, filled by the host's part
// (the example) and read by the plug-ins through ServiceManager.Services.Get<T>().
using System;
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Backbone.Services
{
    public class ServiceManager
    {
        private static readonly ServiceManager m_services = new ServiceManager();
        private readonly Dictionary<Type, object> m_registry = new Dictionary<Type, object>();

        public static ServiceManager Services
        {
            get { return m_services; }
        }

        public void Add<T>(T service)
        {
            m_registry[typeof(T)] = service;
        }

        public T Get<T>()
        {
            return Get<T>(false);
        }

        /// <summary>
        /// With ensureExists a missing service of a concrete class is created and kept.
        /// </summary>
        public T Get<T>(bool ensureExists)
        {
            object service;
            if (!m_registry.TryGetValue(typeof(T), out service) && ensureExists && !typeof(T).IsAbstract)
            {
                service = Activator.CreateInstance(typeof(T));
                m_registry[typeof(T)] = service;
            }
            return (T)service;
        }
    }
}

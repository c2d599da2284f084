// Stand-in for the host application: the service registry that the host's part fills, and the
// project's Unity container (a child of the root container).
using System;
using System.Collections.Generic;
using Unity;

namespace Portal.Infrastructure.Interface
{
    public static class Container
    {
        private static readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();
        private static readonly IUnityContainer m_rootContainer = new UnityContainer();
        private static IUnityContainer m_projectContainer = m_rootContainer.CreateChildContainer();

        public static IUnityContainer ProjectContainer
        {
            get { return m_projectContainer; }
        }

        /// <summary>
        /// Starts a new project: a fresh child of the root container.
        /// </summary>
        public static void NewProjectContainer()
        {
            m_projectContainer.Dispose();
            m_projectContainer = m_rootContainer.CreateChildContainer();
        }

        public static void RegisterService<T>(T service)
        {
            m_services[typeof(T)] = service;
        }

        public static T GetService<T>()
        {
            object service;
            m_services.TryGetValue(typeof(T), out service);
            return (T)service;
        }
    }
}

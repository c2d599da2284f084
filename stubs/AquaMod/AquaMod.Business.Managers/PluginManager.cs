// Stand-in for the host application: the plug-in manager, which holds the project's plug-in objects
// by id, creates them through the factories the host's part registers, registers them on the
// message bus when they are added and knows each object's parent.
using System;
using System.Collections.Generic;
using System.Linq;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Model;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Managers
{
    public interface IBusinessFacade
    {
        Project GetProject();
        object GetSelectedCMObject();
        object InstantiatePlugin(PluginType type);
    }

    public class PluginManager : IPluginManager
    {
        private readonly List<object> m_objects = new List<object>();
        private readonly Dictionary<PluginType, Func<object>> m_factories = new Dictionary<PluginType, Func<object>>();
        private readonly Dictionary<Guid, Guid> m_parents = new Dictionary<Guid, Guid>();

        public object CurrentView { get; set; }

        public int Count
        {
            get { return m_objects.Count; }
        }

        public void RegisterFactory(PluginType type, Func<object> factory)
        {
            m_factories[type] = factory;
        }

        public object InstantiatePlugin(PluginType type)
        {
            object plugin = m_factories[type]();
            Add(plugin);
            return plugin;
        }

        public Guid Add(object item)
        {
            Guid id = ((IIdentifiable)item).Id;
            if (GetObjectById(id) == null)
            {
                m_objects.Add(item);
                IPlugin plugin = item as IPlugin;
                if (plugin != null)
                {
                    plugin.Register(MessageBus.Instance());
                }
            }
            return id;
        }

        public Guid Add(object item, Guid parentId)
        {
            m_parents[((IIdentifiable)item).Id] = parentId;
            return Add(item);
        }

        public void Remove(Guid id)
        {
            Delete(id, true);
        }

        /// <summary>
        /// Removes the object, unregistering it first when asked; false when the id is unknown.
        /// </summary>
        public bool Delete(Guid id, bool unregister)
        {
            object item = GetObjectById(id);
            if (item == null)
            {
                return false;
            }
            IPlugin plugin = item as IPlugin;
            if (unregister && plugin != null)
            {
                plugin.Unregister();
            }
            m_objects.Remove(item);
            m_parents.Remove(id);
            return true;
        }

        /// <summary>
        /// Puts another instance in the place of the object with the same id, registered on the
        /// message bus in its stead.
        /// </summary>
        public void Replace(object item)
        {
            Guid id = ((IIdentifiable)item).Id;
            int index = m_objects.FindIndex(o => ((IIdentifiable)o).Id == id);
            if (index >= 0 && m_objects[index] != item)
            {
                IPlugin old = m_objects[index] as IPlugin;
                if (old != null)
                {
                    old.Unregister();
                }
                m_objects[index] = item;
                IPlugin plugin = item as IPlugin;
                if (plugin != null)
                {
                    plugin.Register(MessageBus.Instance());
                }
            }
        }

        public void Clear()
        {
            foreach (object item in m_objects.ToArray())
            {
                Delete(((IIdentifiable)item).Id, true);
            }
        }

        public object GetObjectById(Guid id)
        {
            return m_objects.Find(o => ((IIdentifiable)o).Id == id);
        }

        public object GetObjectByIndex(int index)
        {
            return m_objects[index];
        }

        public List<object> GetPlugins(PluginType type)
        {
            return m_objects.FindAll(o => o is IPlugin && ((IPlugin)o).Type == type);
        }

        /// <summary>
        /// The parent the host recorded, else the object whose children include the id.
        /// </summary>
        public Guid GetParent(Guid id)
        {
            Guid parentId;
            if (m_parents.TryGetValue(id, out parentId))
            {
                return parentId;
            }
            foreach (object item in m_objects)
            {
                if (GetChildren(item).Contains(id))
                {
                    return ((IIdentifiable)item).Id;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// The ids of the object's parent, its parent's parent and so on.
        /// </summary>
        public IEnumerable<Guid> GetAncestors(Guid id)
        {
            for (Guid parent = GetParent(id); parent != Guid.Empty; parent = GetParent(parent))
            {
                yield return parent;
            }
        }

        /// <summary>
        /// The ids of the object's model items and contained plug-ins, less those the host placed
        /// under another parent, and of the objects the host placed under it.
        /// </summary>
        public List<Guid> GetChildren(object item)
        {
            Guid itemId = ((IIdentifiable)item).Id;
            List<Guid> children = ModelItems(item);
            IPluginContainer container = item as IPluginContainer;
            if (container != null)
            {
                foreach (Guid id in container)
                {
                    children.Add(id);
                }
            }
            children.RemoveAll(id => m_parents.ContainsKey(id) && m_parents[id] != itemId);
            children.AddRange(m_parents.Where(p => p.Value == itemId && !children.Contains(p.Key)).Select(p => p.Key));
            return children;
        }

        /// <summary>
        /// The ids of the objects whose models hold the object of the id.
        /// </summary>
        public List<Guid> GetHolders(Guid id)
        {
            return m_objects.Where(o => ModelItems(o).Contains(id)).Select(o => ((IIdentifiable)o).Id).ToList();
        }

        /// <summary>
        /// The object's plug-in model, else the object itself when it is a model.
        /// </summary>
        public static IModel ModelOf(object item)
        {
            IPlugin plugin = item as IPlugin;
            return plugin != null && plugin.Model != null ? plugin.Model : item as IModel;
        }

        /// <summary>
        /// The ids of the items of the object's model.
        /// </summary>
        private List<Guid> ModelItems(object item)
        {
            List<Guid> items = new List<Guid>();
            IModel model = ModelOf(item);
            if (model != null && model != this)
            {
                try
                {
                    for (int i = 0; i < model.Count; i++)
                    {
                        IIdentifiable child = model.GetObjectByIndex(i) as IIdentifiable;
                        if (child != null && child != item)
                        {
                            items.Add(child.Id);
                        }
                    }
                }
                catch (Exception)
                {
                    // A model that cannot list its items now has none.
                }
            }
            return items;
        }
    }

    /// <summary>
    /// The conceptual models of the project and the current one.
    /// </summary>
    public class CMManager : ICMManager
    {
        private readonly List<IIdentifiable> m_models = new List<IIdentifiable>();

        public IIdentifiable CurrentCM { get; set; }

        public int Count
        {
            get { return m_models.Count; }
        }

        public Guid Add(object item)
        {
            m_models.Add((IIdentifiable)item);
            if (CurrentCM == null)
            {
                CurrentCM = (IIdentifiable)item;
            }
            return ((IIdentifiable)item).Id;
        }

        public void Remove(Guid id)
        {
            m_models.RemoveAll(m => m.Id == id);
        }

        public object GetObjectById(Guid id)
        {
            return m_models.Find(m => m.Id == id);
        }

        public object GetObjectByIndex(int index)
        {
            return m_models[index];
        }
    }

    public class BusinessFacade : IBusinessFacade
    {
        private readonly PluginManager m_pluginManager;
        private readonly CMManager m_cmManager;

        public BusinessFacade(Project project, PluginManager pluginManager, CMManager cmManager)
        {
            Project = project;
            m_pluginManager = pluginManager;
            m_cmManager = cmManager;
        }

        public Project Project { get; private set; }

        public Project GetProject()
        {
            return Project;
        }

        public object GetSelectedCMObject()
        {
            return m_cmManager.CurrentCM;
        }

        public object InstantiatePlugin(PluginType type)
        {
            return m_pluginManager.InstantiatePlugin(type);
        }
    }
}

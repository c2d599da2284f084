// Stand-in for the host application: the common part of the host's own plug-in objects in the
// sample model: an identity, a type and a list of child objects.
using System;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins
{
    [Serializable]
    public class HostPlugin : IPlugin, IModel
    {
        private readonly List<object> m_children = new List<object>();
        private readonly PluginType m_type;
        [NonSerialized]
        private ActionList m_actionList;

        public HostPlugin(PluginType type, string caption)
        {
            m_type = type;
            Id = Guid.NewGuid();
            Caption = caption;
            Description = caption;
        }

        public Guid Id { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }

        public PluginType Type
        {
            get { return m_type; }
        }

        public IModel Model
        {
            get { return this; }
        }

        public IActionList ActionList
        {
            get { return m_actionList ?? (m_actionList = new ActionList(Caption, GetType().Assembly)); }
        }

        public int Count
        {
            get { return m_children.Count; }
        }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }

        public virtual void Command(IEvent event_arg)
        {
        }

        public void HandleEvent(IEvent event_arg)
        {
            Command(event_arg);
        }

        public virtual void Register(IMessageBus message_bus)
        {
        }

        public virtual void Unregister()
        {
        }

        public Guid Add(object item)
        {
            m_children.Add(item);
            IIdentifiable identifiable = item as IIdentifiable;
            return identifiable != null ? identifiable.Id : Guid.Empty;
        }

        public void Remove(Guid id)
        {
            m_children.RemoveAll(c => c is IIdentifiable && ((IIdentifiable)c).Id == id);
        }

        public object GetObjectById(Guid id)
        {
            return m_children.Find(c => c is IIdentifiable && ((IIdentifiable)c).Id == id);
        }

        public object GetObjectByIndex(int index)
        {
            return m_children[index];
        }

        public override string ToString()
        {
            return Caption;
        }
    }
}

// Stand-in for the host application: an event on the message bus, with its sender and attributes.
using System.Collections;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    public class Event : IEvent
    {
        private readonly object m_sender;
        private readonly Event_Type m_type;
        private readonly Hashtable m_attributes = new Hashtable();

        public Event(object sender, Event_Type type)
        {
            m_sender = sender;
            m_type = type;
        }

        public Event_Type Type
        {
            get { return m_type; }
        }

        public object Sender
        {
            get { return m_sender; }
        }

        public Hashtable AttributeList
        {
            get { return m_attributes; }
        }

        public object GetAttribute(Event_Attr_List key)
        {
            return m_attributes[key];
        }

        public void SetAttribute(Event_Attr_List key, object value)
        {
            m_attributes[key] = value;
        }
    }
}

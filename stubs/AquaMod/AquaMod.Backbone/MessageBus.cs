// Stand-in for the host application: the message bus. Listeners subscribe per event type; SendEvent
// calls Command on each subscriber of the event's type, and on those of All and CMD_ANY, at once.
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    public class MessageBus : IMessageBus
    {
        private static readonly MessageBus m_instance = new MessageBus();
        private readonly List<KeyValuePair<Event_Type, IListener>> m_subscriptions = new List<KeyValuePair<Event_Type, IListener>>();

        public static MessageBus Instance()
        {
            return m_instance;
        }

        public void Subscribe(IListener listener, Event_Type type)
        {
            KeyValuePair<Event_Type, IListener> subscription = new KeyValuePair<Event_Type, IListener>(type, listener);
            if (!m_subscriptions.Contains(subscription))
            {
                m_subscriptions.Add(subscription);
            }
        }

        public void Unsubscribe(IListener listener, Event_Type type)
        {
            m_subscriptions.Remove(new KeyValuePair<Event_Type, IListener>(type, listener));
        }

        public void SendEvent(IEvent event_arg)
        {
            // A listener may subscribe or unsubscribe while it handles the event.
            foreach (KeyValuePair<Event_Type, IListener> subscription in m_subscriptions.ToArray())
            {
                if (subscription.Key == event_arg.Type || subscription.Key == Event_Type.All || subscription.Key == Event_Type.CMD_ANY)
                {
                    subscription.Value.Command(event_arg);
                }
            }
        }
    }
}

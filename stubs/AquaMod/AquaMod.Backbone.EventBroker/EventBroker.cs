// Stand-in for the host application: the event broker: events and handlers marked with a topic,
// bound to each other by an EventBinder, and the service that broadcasts progress messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Velroren.Welnenex.AquaMod.Backbone.EventBroker
{
    /// <summary>
    /// Marks an event published under a topic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event)]
    public class EventAttribute : Attribute
    {
        public EventAttribute(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; private set; }
    }

    /// <summary>
    /// Marks a method (sender, DataEventArgs) that handles the events of a topic.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EventSubscriptionAttribute : Attribute
    {
        public EventSubscriptionAttribute(string topic)
        {
            Topic = topic;
        }

        public string Topic { get; private set; }
    }

    public class DataEventArgs<T> : EventArgs
    {
        public DataEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    public static class EventHelper
    {
        public static void Fire<T>(EventHandler<DataEventArgs<T>> handler, object sender, T data)
        {
            if (handler != null)
            {
                handler(sender, new DataEventArgs<T>(data));
            }
        }
    }

    /// <summary>
    /// Connects the topic events of each of two objects to the other's handlers of the same topic.
    /// </summary>
    public class EventBinder
    {
        private readonly object m_first;
        private readonly object m_second;
        private readonly BindingFlags m_flags;
        private readonly List<KeyValuePair<KeyValuePair<object, EventInfo>, Delegate>> m_bindings = new List<KeyValuePair<KeyValuePair<object, EventInfo>, Delegate>>();

        public EventBinder(object first, object second, bool onlyPublicEvents)
        {
            m_first = first;
            m_second = second;
            m_flags = BindingFlags.Instance | BindingFlags.Public | (onlyPublicEvents ? BindingFlags.Default : BindingFlags.NonPublic);
        }

        public void Subscribe()
        {
            Bind(m_first, m_second);
            Bind(m_second, m_first);
        }

        public void Unsubscribe()
        {
            foreach (KeyValuePair<KeyValuePair<object, EventInfo>, Delegate> binding in m_bindings)
            {
                binding.Key.Value.RemoveEventHandler(binding.Key.Key, binding.Value);
            }
            m_bindings.Clear();
        }

        private void Bind(object publisher, object subscriber)
        {
            if (publisher == null || subscriber == null)
            {
                return;
            }
            foreach (EventInfo evt in publisher.GetType().GetEvents(m_flags))
            {
                EventAttribute published = (EventAttribute)Attribute.GetCustomAttribute(evt, typeof(EventAttribute));
                if (published == null)
                {
                    continue;
                }
                foreach (MethodInfo method in subscriber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    EventSubscriptionAttribute subscription = (EventSubscriptionAttribute)Attribute.GetCustomAttribute(method, typeof(EventSubscriptionAttribute));
                    if (subscription != null && subscription.Topic == published.Topic)
                    {
                        Delegate handler = Delegate.CreateDelegate(evt.EventHandlerType, subscriber, method);
                        evt.AddEventHandler(publisher, handler);
                        m_bindings.Add(new KeyValuePair<KeyValuePair<object, EventInfo>, Delegate>(new KeyValuePair<object, EventInfo>(publisher, evt), handler));
                    }
                }
            }
        }
    }

    public interface IMessageBroadcastService
    {
        void Broadcast(string message);
    }

    /// <summary>
    /// Publishes each broadcast message under the topic "Broadcast".
    /// </summary>
    public class MessageBroadcastService : IMessageBroadcastService
    {
        public const string Topic = "Broadcast";

        [Event(Topic)]
        public event EventHandler<DataEventArgs<string>> Message;

        public void Broadcast(string message)
        {
            EventHelper.Fire(Message, this, message);
        }
    }
}

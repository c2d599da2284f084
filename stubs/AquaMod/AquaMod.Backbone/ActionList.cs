// Stand-in for the host application: a plug-in's actions, kept with the captions of their [Action]
// attributes so that the host can list and run them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    public delegate void ActionHandler();

    public delegate void ActionHandler2(object argument);

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(Action_Type type, string caption)
        {
            Type = type;
            Caption = caption;
        }

        public Action_Type Type { get; private set; }
        public string Caption { get; private set; }
    }

    [Serializable]
    public class ActionList : IActionList
    {
        private readonly List<PluginAction> m_actions = new List<PluginAction>();

        public ActionList(string name, Assembly assembly)
        {
        }

        public int Count
        {
            get { return m_actions.Count; }
        }

        public void AddAction(ActionHandler handler)
        {
            m_actions.Add(new PluginAction(handler, handler.Method));
        }

        public void AddAction2(ActionHandler2 handler)
        {
            m_actions.Add(new PluginAction(handler, handler.Method));
        }

        public IAction GetAction(int index)
        {
            return m_actions[index];
        }

        [Serializable]
        private class PluginAction : IAction
        {
            private readonly Delegate m_handler;
            private readonly string m_caption = string.Empty;
            private readonly Action_Type m_type = Action_Type.NORMAL_ACTION;

            public PluginAction(Delegate handler, MethodInfo method)
            {
                m_handler = handler;
                ActionAttribute attribute = (ActionAttribute)Attribute.GetCustomAttribute(method, typeof(ActionAttribute));
                m_caption = attribute != null ? attribute.Caption : method.Name;
                m_type = attribute != null ? attribute.Type : Action_Type.NORMAL_ACTION;
                Enabled = true;
            }

            public string Caption
            {
                get { return m_caption; }
            }

            public Action_Type Type
            {
                get { return m_type; }
            }

            public bool Enabled { get; set; }

            public void Execute(object argument)
            {
                if (m_handler is ActionHandler2)
                {
                    ((ActionHandler2)m_handler)(argument);
                }
                else
                {
                    ((ActionHandler)m_handler)();
                }
            }
        }
    }
}

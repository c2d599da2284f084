using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PestHost;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Interface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PEST.Tests
{
    /// <summary>
    /// Starts the example host on its sample model in a new data folder, and answers the message
    /// boxes an action shows.
    /// </summary>
    internal static class TestHost
    {
        public static Host Start()
        {
            return Host.Start(Path.Combine(Path.GetTempPath(), "PestTests", Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Runs the action, answering each message box it shows; returns the boxes' texts.
        /// </summary>
        public static List<string> Answering(DialogResult answer, Action action)
        {
            List<string> texts = new List<string>();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
            return texts;
        }

        /// <summary>
        /// Runs the action with the culture of the name as the thread's culture.
        /// </summary>
        public static void InCulture(string name, Action action)
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try
            {
                action();
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The plug-in's action of the caption.
        /// </summary>
        public static IAction Action(object plugin, string caption)
        {
            IActionList actions = ((IPlugin)plugin).ActionList;
            return Enumerable.Range(0, actions.Count).Select(actions.GetAction).Single(a => a.Caption == caption);
        }

        /// <summary>
        /// Records the events of the types sent on the message bus while it is open.
        /// </summary>
        public static List<IEvent> Recording(Action action, params Event_Type[] types)
        {
            Recorder recorder = new Recorder();
            MessageBus.Instance().Subscribe(recorder, Event_Type.All);
            try
            {
                action();
            }
            finally
            {
                MessageBus.Instance().Unsubscribe(recorder, Event_Type.All);
            }
            return recorder.Events.Where(e => types.Contains(e.Type)).ToList();
        }

        private class Recorder : IListener
        {
            public readonly List<IEvent> Events = new List<IEvent>();

            public void Command(IEvent event_arg)
            {
                Events.Add(event_arg);
            }
        }

        /// <summary>
        /// Runs the internal static method in a process of the test program, started as Mono starts a program.
        /// </summary>
        public static void RunInOwnProcess(Type type, string method)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} {2}", new Uri(typeof(TestHost).Assembly.CodeBase).LocalPath, type.FullName, method))
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, errors);
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        public static object Field(object obj, string name)
        {
            return obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
        }
    }
}

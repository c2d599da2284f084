// Stand-in for the host application: the host's plug-in interfaces, with the members the module
// implements and the host and module call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velroren.Welnenex.AquaMod.Interface
{
    public interface IIdentifiable
    {
        Guid Id { get; set; }
        string Caption { get; set; }
        string Description { get; set; }
    }

    public interface IModel
    {
        int Count { get; }
        object GetObjectByIndex(int index);
        object GetObjectById(Guid id);
        Guid Add(object item);
        void Remove(Guid id);
    }

    public interface IEvent
    {
        Event_Type Type { get; }
        object Sender { get; }
        Hashtable AttributeList { get; }
        object GetAttribute(Event_Attr_List key);
        void SetAttribute(Event_Attr_List key, object value);
    }

    public interface IListener
    {
        void Command(IEvent event_arg);
    }

    public interface IMessageBus
    {
        void Subscribe(IListener listener, Event_Type type);
        void Unsubscribe(IListener listener, Event_Type type);
        void SendEvent(IEvent event_arg);
    }

    public interface IAction
    {
        string Caption { get; }
        Action_Type Type { get; }
        bool Enabled { get; set; }
        void Execute(object argument);
    }

    public interface IActionList
    {
        int Count { get; }
        IAction GetAction(int index);
    }

    public interface IModule
    {
        void Activate();
        void Deactivate();
        IActionList ActionList { get; }
    }

    public interface IPlugin : IIdentifiable, IModule, IListener
    {
        PluginType Type { get; }
        IModel Model { get; }
        void Register(IMessageBus message_bus);
        void Unregister();
    }

    public interface IPersistable : ISerializable
    {
        bool Save(string path);
    }

    public interface IMultiModeSerialization
    {
        SerializationMode SerializationMode { get; set; }
    }

    public interface IMinMax
    {
        double GetMaxX();
        double GetMaxY();
        double GetMaxZ();
        double GetMinX();
        double GetMinY();
        double GetMinZ();
    }

    public interface IManifest
    {
        string AssemblyFileName { get; }
        string ModuleTypeName { get; }
        string PluginType { get; }
        IDictionary Properties { get; }
        bool IsSupported(PluginType type);
    }

    public interface IGeometry
    {
        string GetSchema();
        double[] GetDouble(string key);
        int[] GetInteger(string key);
        string[] GetString(string key);
        object[] GetObject(string key);
        IEnumerable<IGeometry> GetGeometries(string key);
    }

    public interface ISettings
    {
        void CreateSettings();
    }

    public interface IStyleSettings
    {
    }

    public interface IPluginContainer
    {
        int ItemCount { get; }
        IEnumerator<Guid> GetEnumerator();
        void Add(Guid id);
        bool Remove(Guid id);
        void Clear();
    }

    public interface IPluginManager : IModel
    {
        object CurrentView { get; set; }
        object InstantiatePlugin(PluginType type);
        List<object> GetPlugins(PluginType type);
    }

    public interface ICMManager : IModel
    {
        IIdentifiable CurrentCM { get; }
    }

    public interface IViewer
    {
        void PrepareStyleSettings(object plugin);
    }

    public interface IModelRun
    {
        bool IsChild(Guid id);
    }

    public interface IGriddedInputPlugin
    {
        string InputPluginType { get; }
    }

    public interface IExplorablePlugin : IPlugin, IPersistable, IMultiModeSerialization
    {
    }

    public interface IWorkflowManager
    {
        Guid[] GetProjectWorkflows(WorkflowFilter filter);
        IEnumerable<Guid> AssociatedWith(Guid workflowId);
        bool AssociatedWith(Guid objectId, Guid workflowId);
        void RemoveWorkflow(Guid workflowId);
    }

    public interface IPESTService
    {
        object CreateOptimizationModel(bool bCreateChildren, Guid cmId);
    }
}

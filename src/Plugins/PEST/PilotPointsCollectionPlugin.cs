/*
 * Keeps a collection of pilot point objects by id and runs as a host plugin. It is built through
 * the CSLA data portal or a Unity container, and its manifest is read once per type by the static
 * constructor. The pilot points themselves live in the plugin manager's model: m_idList holds only
 * their ids, and each lookup resolves an id through IPluginManager, which is fetched lazily into
 * m_pluginManager. A separate ChildObjects list holds ids adopted through CHILD_CREATED events and
 * backs the IPluginContainer interface. Settings, Activate and RegisterExternalSettings all call
 * CreateSettings first, which fills this object's entry in the settings store before any template
 * or page is touched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Linq;

using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Csla;
using Velroren.Welnenex.AquaMod.Storage;
using System.IO;
using System.Runtime.Serialization;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;
using Unity;
using Portal.Infrastructure.Interface;
using StringKey = Velroren.Welnenex.AquaMod.Backbone.Utility.StringKey;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
    [Serializable]
    public partial class PilotPointsCollectionPlugin : BusinessBase<PilotPointsCollectionPlugin>, IMultiModeSerialization, IPersistable, IPlugin, IIdentifiable, IModule, ISerializable, IListener, IMinMax, IManifest, IGeometry, ISettings, IStyleSettings, IPluginContainer
                                                , IPilotPoints, IModel
    {
    #region private fields
        /// <summary>
        /// The field initializer gives a random Guid, but the private constructor replaces it with
        /// AutoNumber.NextId(), and a fetch or the deserialization constructor overwrite it from
        /// stored data.
        /// </summary>
        private Guid m_id = Guid.NewGuid();

        /// <summary>
        /// Decides whether the deserialization constructor reads fields marked SkipSerialization.
        /// Only Save changes it, and only for the length of one save.
        /// </summary>
        private SerializationMode m_serializationMode = SerializationMode.Default;
        /// <summary>
        /// Ids adopted through CHILD_CREATED events. Read it through the ChildObjects property,
        /// which recreates the list if deserialization left it null.
        /// </summary>
        private List<Guid> m_childObjects = new List<Guid>();
        /// <summary>
        /// Ids of the pilot points in this collection, in insertion order. GetObjectByIndex indexes
        /// into this list and Count reports its size. The objects themselves are always resolved
        /// through the plugin manager.
        /// </summary>
        private List<Guid> m_idList = new List<Guid>();
        /// <summary>
        /// Set after the first CreateSettings call so the General info, details and statistics
        /// tables are filled once per instance. It is not NonSerialized, so the deserialization
        /// constructor restores it when the stored data has it.
        /// </summary>
        private bool m_generalSettingsCreated = false;

        /// <summary>
        /// Static and shared by every instance. The static constructor loads it before any instance
        /// exists, which is why the private constructor and the IManifest members read it without a
        /// null check.
        /// </summary>
        [NonSerialized]
        [NotUndoable()]
        private static Manifest m_manifest = null;
        /// <summary>
        /// Holds the bus passed to Register. Unregister only unsubscribes when this is set, so
        /// calling Unregister before Register does nothing.
        /// </summary>
        [NonSerialized]
        [NotUndoable()]
        private IMessageBus m_messageBus = null;
        /// <summary>
        /// Built by MakeActionList in the private constructor and again after a fetch from
        /// persistence. Because it is NonSerialized, the deserialization constructor leaves it
        /// null.
        /// </summary>
        [NonSerialized]
        [NotUndoable()]
        private ActionList m_actionList = null;
        /// <summary>
        /// Created on first use by the DataSettings property.
        /// </summary>
        [NonSerialized]
        [NotUndoable()]
        DataObjectSettings m_dataSettings = null;

        /// <summary>
        /// Set only when the manifest has a Geometry property; otherwise GetSchema returns null.
        /// </summary>
        [NonSerialized]
        [NotUndoable()]
        private Func<string> m_getSchema = null;
        
        /// <summary>
        /// While these data delegates are null, GetDouble, GetInteger, GetString, GetObject and
        /// GetGeometries return null for every key.
        /// </summary>
        [NonSerialized]
        [NotUndoable()]
        private Func<string, double[]> m_getDouble = null;
        [NonSerialized]
        [NotUndoable()]
        private Func<string, int[]> m_getInteger = null;
        [NonSerialized]
        [NotUndoable()]
        private Func<string, string[]> m_getString = null;
        [NonSerialized]
        [NotUndoable()]
        private Func<string, object[]> m_getObject = null;
        [NonSerialized]
        [NotUndoable()]
        private Func<string, IEnumerable<IGeometry>> m_getGeometries = null; 
    #endregion private fields

    #region supported plugin event handling (overrides)
        /// <summary>
        /// Handles exactly the three event types that Register subscribes to. Any other type falls
        /// through the switch and is ignored.
        /// </summary>
        private void DoCommand(IEvent eventArg)
        {
            switch (eventArg.Type)
            {
                case Event_Type.OBJECT_DELETED:
                    // The OBJECT attribute is cast straight to IPilotPoint, so an OBJECT_DELETED
                    // event carrying another type throws InvalidCastException. A point is dropped
                    // only when it has no parameters left, and Remove ignores ids that are not in
                    // m_idList.
                    IPilotPoint pilotPoint = (IPilotPoint)eventArg.GetAttribute(Event_Attr_List.OBJECT);
                    if(pilotPoint.Parameters.Count == 0)
                        Remove(pilotPoint.Id);
                    break;
                case Event_Type.CHILD_CREATED:
                    {
                        // The event is acted on only when the PARENT_ID object exists in the model
                        // and has this plugin as a child. Otherwise break leaves ChildObjects
                        // unchanged.
                        IPluginManager manager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();
                        Guid parentId = (Guid)eventArg.AttributeList[Event_Attr_List.PARENT_ID];

                        object obj = ((IModel)manager).GetObjectById(parentId);
                        if (obj == null)
                            break;
                        // If the parent exists but is not an IModelRun, this cast throws
                        // InvalidCastException.
                        IModelRun modelRun = (IModelRun)obj;
                        if (!modelRun.IsChild(this.Id))
                            break;

                        // Each child id is added once and announced with a REGISTER_STAKEHOLDER
                        // event that names this plugin as the adopter. Ids already held produce no
                        // event, so a repeated CHILD_CREATED neither duplicates entries nor
                        // re-registers them.
                        List<Guid> children = (List<Guid>)eventArg.GetAttribute(Event_Attr_List.CHILDREN);
                        foreach (Guid cmObj in children)
                        {
                            if (!ChildObjects.Contains(cmObj))
                            {
                                ChildObjects.Add(cmObj);

                                // Sent through the static MessageBus.Instance(), not the
                                // m_messageBus given to Register.
                                IEvent evt = new Event(this, Event_Type.REGISTER_STAKEHOLDER);

                                evt.SetAttribute(Event_Attr_List.STAKEHOLDER_ID, cmObj);
                                evt.SetAttribute(Event_Attr_List.ADOPTED_BY_PLUGIN_ID, this.Id);
                                MessageBus.Instance().SendEvent(evt);
                            }
                        }
                    }
                    break;
                case Event_Type.DELETE_STAKEHOLDER:
                    {
                        // List.Remove returns false and changes nothing when the stakeholder id is
                        // not held.
                        Guid parentId = (Guid)eventArg.GetAttribute(Event_Attr_List.STAKEHOLDER_ID);
                        ChildObjects.Remove(parentId);
                    }
                    break;

            }
        }
//this is how the action is defined. You can accept one parameter 
        [ActionAttribute(Action_Type.SETUP, "Object Settings")]
        internal void Settings()
        {
            // CreateSettings runs first so the store entry has its General and Operations tables
            // and GUI template before a view prepares style settings. Style settings are prepared
            // only when the current view is a model that contains this object. Any exception is
            // logged and shown as a message instead of being passed on, including the
            // ArgumentNullException CreateSettings throws when the store has no entry for this id.
            try
            {
                CreateSettings();
                IViewer activeView = Container.GetService<IPluginManager>().CurrentView as IViewer;
                // When CurrentView is null or not an IViewer, activeView is null and the is-test
                // is false, so nothing is prepared.
                if (activeView is IModel && ((IModel)activeView).GetObjectById(m_id) != null)
                {
                    activeView.PrepareStyleSettings(this);
                }
            }
            catch (Exception e)
            {
                WH.Common.Logger.LogException(e);
                Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
            }
        }
 
        /// <summary>
        /// Created lazily because m_dataSettings is NonSerialized and so is null after
        /// deserialization.
        /// </summary>
        private DataObjectSettings DataSettings
        {
            get
            {
                if (m_dataSettings == null)
                    m_dataSettings = new DataObjectSettings();
                return m_dataSettings;
            }
        }
       // The Init() function for the plugin
        private void InfrastructureInit()
        {
            MakeActionList();
        }
        //This method takes all the methods with the action attribute, and generates a list of actions for our Menu
        private void MakeActionList()
        {

            // Every instance method, public or not, that carries ActionAttribute becomes a menu
            // action bound to this instance. Methods with no parameters are wrapped as
            // ActionHandler and methods with one as ActionHandler2. Any other count throws
            // ApplicationException, which aborts construction. Delegate.CreateDelegate also throws
            // if a method's signature does not match the delegate type.
            m_actionList = new ActionList("PilotPointsCollectionPlugin", Assembly.GetExecutingAssembly());
            // Action attributes
            var actions = typeof(PilotPointsCollectionPlugin).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(mi => mi.GetCustomAttributes(typeof(ActionAttribute), false).Length != 0);
            foreach (MethodInfo method in actions)
            {
                // These two action methods are excluded by exact name match only.
                if (method.Name == "Export") continue;
                if (method.Name == "ViewEditDispersionParameters") continue;
                if (method.GetParameters().Length == 0)
                    m_actionList.AddAction((ActionHandler)Delegate.CreateDelegate(typeof(ActionHandler), this, method));
                else if (method.GetParameters().Length == 1)
                    m_actionList.AddAction2((ActionHandler2)Delegate.CreateDelegate(typeof(ActionHandler2), this, method));
                else
                    throw new ApplicationException(String.Format("Incorrect number of parameters in Action method - expected: 0 or 1, actual {0}", method.GetParameters().Length));
            }
        }

        /// <summary>
        /// Undoes InitViewerSettingsGuiTemplate by dropping the /Style node and the Viewer node. It
        /// returns quietly when no template exists, but settings itself must not be null.
        /// </summary>
        private void ClearViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate guiTemplate = settings.GuiTemplate;
            if (guiTemplate == null)
                return;

            guiTemplate.RemoveNode("/Style");
            guiTemplate.Viewer = null;
        }

        #endregion supported plugin event handling (overrides)

        #region Business Properties
        /// <summary>
        /// CSLA managed property. GetProperty and SetProperty go through the registered
        /// PropertyInfo with m_id as the backing field, so setting a different value through CSLA
        /// marks the object dirty.
        /// </summary>
        private static Csla.PropertyInfo<Guid> IdProperty = RegisterProperty<Guid>(new PropertyInfo<Guid>("Id"));
        [System.ComponentModel.Browsable(true)]
        public Guid Id
        {
            get { return GetProperty<Guid>(IdProperty, m_id); }
            set { SetProperty<Guid>(IdProperty, ref m_id, value); }
        }

        /// <summary>
        /// Backing field for Name, read and written only through the CSLA-managed property below.
        /// </summary>
        private string m_Name;
        private static Csla.PropertyInfo<string> NameProperty = RegisterProperty<string>(new PropertyInfo<string>("Name"));
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Plugin Name")]
        public string Name
        {
            get
            {
                return GetProperty<string>(NameProperty, m_Name);
            }
            set
            {
                SetProperty<string>(NameProperty, ref m_Name, value);
            }
        }
        /// <summary>
        /// Backing field for Caption. CreateGeneralInfoSettings copies it into the General/Info
        /// table as "Name".
        /// </summary>
        private string m_Caption;
        private static Csla.PropertyInfo<string> CaptionProperty = RegisterProperty<string>(new PropertyInfo<string>("Caption"));
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Caption")]
        public string Caption
        {
            get
            {
                return GetProperty<string>(CaptionProperty, m_Caption);
            }
            set
            {
                SetProperty<string>(CaptionProperty, ref m_Caption, value);
            }
        }
        /// <summary>
        /// Backing field for Description, which is also copied into General/Info.
        /// </summary>
        private string m_Description;
        private static Csla.PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(new PropertyInfo<string>("Description"));
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Description")]
        public string Description
        {
            get
            {
                return GetProperty<string>(DescriptionProperty, m_Description);
            }
            set
            {
                SetProperty<string>(DescriptionProperty, ref m_Description, value);
            }
        }
        #endregion Business Properties
        #region Persistence Properties
        /// These function are called when building / loading up the data and properties
        protected override void AddAuthorizationRules()
        {
        }
        private void AddObjectAuthorizationRules()
        {
        }
        /// <summary>
        /// Factory Method for creating a new PilotPointsCollectionPlugin
        /// </summary>
        /// <returns>A PilotPointsCollectionPlugin object</returns>
        public static PilotPointsCollectionPlugin NewPilotPointsCollectionPlugin()
        {
            // DataPortal.Create runs the private constructor and then DataPortal_Create. The fixed
            // name, caption and description are set afterwards, so they exist before any settings
            // are built.
            PilotPointsCollectionPlugin newObj = DataPortal.Create<PilotPointsCollectionPlugin>();
            newObj.Name = "PilotPointsCollection";
            newObj.Caption = "PestPilotPointsCollection";
            newObj.Description = "PestPilotPointsCollection";
            return newObj;
        }
        /// <summary>
        /// Factory Method for retrieving a PilotPointsCollectionPlugin from the database
        /// </summary>
        /// <param name="id">The id of the object to be retreived</param>
        /// <returns>A PilotPointsCollectionPlugin object</returns>
        public static PilotPointsCollectionPlugin GetPilotPointsCollectionPlugin(System.Guid id)
        {
            // Wraps the id in a SingleCriteria so the data portal dispatches to DataPortal_Fetch.
            return DataPortal.Fetch<PilotPointsCollectionPlugin>(new Csla.SingleCriteria<PilotPointsCollectionPlugin, System.Guid>(id));
        }
        /// <summary>
        /// Removes Object from Database
        /// </summary>
        /// <param name="id">The id of the object to be Deleted</param>
        public static void DeletePilotPointsCollectionPlugin(System.Guid id)
        {
            // Routes to the private DataPortal_Delete, which removes the stored record for the id.
            DataPortal.Delete(new Csla.SingleCriteria<PilotPointsCollectionPlugin, System.Guid>(id));
        }
        #region Local and Remote server calls
        /// <summary>
        /// Override to set up business rules.
        /// </summary>
        protected override void AddBusinessRules()
        {

        }
        /// <summary>
        /// Create your object and it rules
        /// </summary>
        private PilotPointsCollectionPlugin()
        {
            // Every new instance starts in Default mode and gets its id from AutoNumber rather
            // than from the Guid field initializer. Its action list is built here.
            m_serializationMode = SerializationMode.Default;
            m_id = AutoNumber.NextId();
            InfrastructureInit();
         
            // The static constructor has already loaded m_manifest. The lambda reads the Geometry
            // property again on each GetSchema call rather than copying it once.
            if (m_manifest.Properties.Contains("Geometry"))
                m_getSchema = () => { return (string)m_manifest.Properties["Geometry"]; };
         
        }

        /// <summary>
        /// Loads the manifest of the plugin
        /// </summary>
        static PilotPointsCollectionPlugin()
        {
            // Runs once per application domain before the type is first used. If the resource is
            // absent, the StreamReader constructor throws ArgumentNullException. The manifest's
            // type name must equal this class's full name, or InvalidDataException is thrown.
            // Either exception then surfaces as TypeInitializationException on every later use of
            // the type.
            using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Velroren.Welnenex.AquaMod.Business.PEST.Manifests.PilotPointsCollectionPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");
                m_manifest = new Manifest(sr.BaseStream);
                if (m_manifest.TypeName != typeof(PilotPointsCollectionPlugin).ToString())
                    throw (new InvalidDataException(String.Format("Invalid type in manifest. Expected:{0} Actual:{1}", typeof(PilotPointsCollectionPlugin).ToString(), m_manifest.TypeName)));
            }
        }

        /// <summary>
        /// Unity 3.0/4.0 Factory Method for getting a PilotPointsCollectionPlugin
        /// </summary>
        /// <param name="container">IUnityContainer</param>
        /// <returns>A PilotPointsCollectionPlugin object</returns>
        public static PilotPointsCollectionPlugin GetModelAutoFactory(IUnityContainer container)
        {
            // A named registration wins. Otherwise a new object is resolved and built up with the
            // "Eager" registration. Only in a child container is it registered under the name, so
            // later calls on that container return the same object, while the root container
            // yields a new object on every call.
            if (container.IsRegistered<PilotPointsCollectionPlugin>("PilotPointsCollectionPlugin"))
                return container.Resolve<PilotPointsCollectionPlugin>("PilotPointsCollectionPlugin");

            PilotPointsCollectionPlugin newObj = container.Resolve<PilotPointsCollectionPlugin>();
            container.BuildUp(newObj, "Eager");
            if (container.Parent != null)
                container.RegisterInstance("PilotPointsCollectionPlugin", newObj);
            return newObj;
        }

        /// <summary>
        /// Unity 3.0/4.0 Registration Method for Factory Object PilotPointsCollectionPlugin
        /// </summary>
        /// <param name="container">IUnityContainer</param>
        public static void RegisterAutoFactory(IUnityContainer container)
        {
            // Register a Factory Delegate for creating new Objects.
            container.RegisterInstance<System.Func<PilotPointsCollectionPlugin>>(() => GetModelAutoFactory(container));

            // Register our Object for use.
            container.RegisterType<PilotPointsCollectionPlugin>("Eager");
        }


        /// <summary>
        /// RunLocal keeps creation on the calling side; the method adds nothing beyond the base
        /// behaviour.
        /// </summary>
        [RunLocal()]
        protected override void DataPortal_Create()
        {
            base.DataPortal_Create();
        }
        /// <summary>
        /// Loads a PilotPointsCollectionPlugin object from the database, based on given criteria
        /// </summary>
        /// <param name="criteria">The object Id</param>
        private void DataPortal_Fetch(SingleCriteria<PilotPointsCollectionPlugin, System.Guid> criteria)
        {
            // Loads the stored data for the id. If the cache already holds an object with that id,
            // its fields are copied into this instance. Otherwise the fields are read from
            // persistence, the action list is rebuilt, ownership is forced and this instance is
            // cached, so the next fetch of the same id takes the copy path.
            using (IPersistence persist = Container.ProjectContainer.Resolve<IPersistence>())
            {
                persist.InStream(criteria.Value);
                object obj = ObjectsCache.Instance().GetObjectById(criteria.Value);
                if (obj != null)
                    Persistence.Instance.ObjectFieldsCopy(obj, this);
                else
                {
                    Persistence.Instance.DataPortal_Fetch(criteria.Value, this, ref obj);
                    // Needed because m_actionList is NonSerialized and is not restored by the
                    // load.
                    MakeActionList();

                    Parenter.ForceOwnership(criteria.Value, this);
                    ObjectsCache.Instance().Add(this);
                }
            }
        }
        /// <summary>
        /// Insert
        /// </summary>
        [Csla.Transactional(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            // Insert and update share one path. After the object's own fields are written,
            // FieldManager.UpdateChildren saves the CSLA child objects.
            Persistence.Instance.DoInsertUpdate(String.Empty, this, null);
            FieldManager.UpdateChildren(this);
        }
        /// <summary>
        /// update
        /// </summary>
        [Csla.Transactional(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // An update is written exactly like an insert.
            DataPortal_Insert();
        }
        /// <summary>
        /// Self Deleter
        /// </summary>
        [Csla.Transactional(Csla.TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            // Deletes through the same criteria path as the static
            // DeletePilotPointsCollectionPlugin.
            DataPortal_Delete(new Csla.SingleCriteria<PilotPointsCollectionPlugin, System.Guid>(Id));
        }
        /// <summary>
        /// Used to Delete Object from Database
        /// </summary>
        /// <param name="criteria">id of PilotPointsCollectionPluginToDelete Id</param>
        [Csla.Transactional(Csla.TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(SingleCriteria<PilotPointsCollectionPlugin, System.Guid> criteria)
        {
            Persistence.Instance.Delete(criteria.Value);
        }

        #endregion Local and Remote server calls
        #endregion Persistence Properties

        #region custom serialization
        /// <summary>
        /// Required for Serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writing is delegated to Persistence; the constructor below reads the fields back by
            // name.
            Persistence.Instance.GetObjectData(info, context, this);
        }

        public PilotPointsCollectionPlugin(SerializationInfo info, StreamingContext context)
        {
            // Reflection walks the instance fields by name. Field initializers have already run,
            // so NonSerialized fields keep their initial values (the delegates and manifest-backed
            // members are null). m_serializationMode starts at Default, so SkipSerialization
            // fields are read unless the stored mode was restored earlier in the loop.
            FieldInfo[] fields = typeof(PilotPointsCollectionPlugin).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            try
            {
                foreach (var field in fields)
                {
                    Type fieldType = field.FieldType;
                    string fieldName = field.Name;

                    //  skip if field is Non Serialized
                    if (Attribute.IsDefined(field, typeof(NonSerializedAttribute)))
                        continue;

                    //  skip if field is skip serialized
                    if (Attribute.IsDefined(field, typeof(SkipSerializationAttribute)))
                        if (m_serializationMode != SerializationMode.Default)
                            continue;

                    //  if field is serialize as Id
                    if (Attribute.IsDefined(field, typeof(SerializeAsIdAttribute)))
                    {
                        // A SerializeAsId field is stored as a Guid and rebuilt by a static method
                        // named "Get" plus the field type's name. For example, a field of type Foo
                        // needs a public static GetFoo taking the id. If no such method exists,
                        // method is null, and the resulting NullReferenceException is wrapped
                        // below.
                        object id = info.GetValue(fieldName, typeof(Guid));

                        string objName = fieldType.Name;
                        MethodInfo method = fieldType.GetMethod("Get" + objName);

                        object[] paras = new object[1];
                        paras[0] = id;

                        object obj = method.Invoke(null, paras);
                        field.SetValue(this, obj);

                        continue;
                    }

                    object fieldValue = null;
                    try
                    {
                        // A field absent from older data throws SerializationException, and the
                        // field is then set to null. That overrides its initializer: reference
                        // fields become null and value-type fields get their default. For example,
                        // data without m_generalSettingsCreated leaves the flag false, and missing
                        // m_childObjects is recreated later by ChildObjects.
                        fieldValue = info.GetValue(fieldName, fieldType);
                    }
                    catch (SerializationException)
                    {
                        //this is a normal case for backward compatible. No problem.
                    }
                    field.SetValue(this, fieldValue);
                }

            }
            catch (Exception inner)
            {
                // Any other failure, including a failing Get method, is wrapped so callers see a
                // single exception type.
                throw new InternalException(InternalException.Errors.GetSerializedObject, "Error on instantiating and serializing PilotPointsCollectionPlugin", inner);
            }
        }
        #endregion
        /// <summary>
        /// CSLA uses this value as the object's identity, so two instances with the same Id are
        /// treated as the same object.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            return this.IsEqualTo(obj);
        }

        #region Plugin
        /// <summary>
        /// The plugin type 
        /// </summary>
        public PluginType Type
        {
            get
            {
                // Fixed type reported to the plugin manager.
                return PluginType.PilotPointsCollection;
            }
        }

        /// <summary>
        /// Called when the plugin needs to register event subsribe, creating new stuff like menu item etc
        /// </summary>
        /// <param name="message_bus">The message bus so the plugin can subscribe to the events it needs</param>
        public void Register(IMessageBus message_bus)
        {         
            // Subscribes to exactly the event types that DoCommand handles. Unregister must be
            // given the same list to detach cleanly.
            m_messageBus = message_bus;
            m_messageBus.Subscribe(this, Event_Type.OBJECT_DELETED);
            m_messageBus.Subscribe(this, Event_Type.CHILD_CREATED);
            m_messageBus.Subscribe(this, Event_Type.DELETE_STAKEHOLDER);
        }

        /// <summary>
        /// Called when we remove a plugin
        /// </summary>
        public void Unregister()
        {
            if (m_messageBus != null)
            {
                m_messageBus.Unsubscribe(this, Event_Type.OBJECT_DELETED);
                m_messageBus.Unsubscribe(this, Event_Type.CHILD_CREATED);
                m_messageBus.Unsubscribe(this, Event_Type.DELETE_STAKEHOLDER);
            }
        }
        public IModel Model
        {
            get
            {
                // Always null; the object does not expose a model of its own.
                return null;
            }
        }


        /// <summary>
        /// Get/Set the current mode when serializing this object
        /// </summary>
        public SerializationMode SerializationMode
        {
            get { return m_serializationMode; }
            set { m_serializationMode = value; }
        }

        public void Activate()
        {
            // Activation only ensures the settings exist; Deactivate removes the viewer part of
            // the GUI template.
            CreateSettings();
        }
        public void Deactivate()
        {
            // The store entry is passed on without a null check, so it must exist when Deactivate
            // is called.
            ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
            ClearViewerSettingsGuiTemplate(settings);
        }
        /// <summary>
        /// Pass the action list to the menu system
        /// </summary>
        public IActionList ActionList
        {
            get
            {
                // Null for an instance made by the deserialization constructor until a fetch
                // rebuilds it.
                return m_actionList;
            }
        }

        #endregion Plugin

        /// <summary>
        /// We must implement this one , to allow for override of commands from base classes
        /// </summary>
        /// <param name="eventArg"></param>
        public void Command(IEvent eventArg)
        {
            // The switch has only a default case, so every event reaches DoCommand, which ignores
            // types it does not handle.
            switch (eventArg.Type)
            {
                default:
                    break;
            }
                DoCommand(eventArg);
        }

        private bool HasChild(object parent, Guid childId)
        {
            // Depth-first search through nested containers. Each child id is compared and then
            // resolved through the model and searched in turn. A parent that is not an
            // IPluginContainer, including null, yields false. Example: if A holds B and B holds C,
            // HasChild(A, C) checks B, resolves B, and finds C one level down.
            IPluginContainer container = parent as IPluginContainer;
            if (container != null)
            {
                foreach (Guid id in container)
                {
                    if (id == childId)
                        return true;

                    object obj = ((IModel)Container.GetService<IPluginManager>()).GetObjectById(id);
                    if (HasChild(obj, childId))
                        return true;
                }
            }
            return false;
        }

        #region IMinMax Members
        /// <summary>
        /// The IMinMax bounds are fixed values, independent of any pilot point: X from 1 to 1000, Y
        /// from 2 to 2000 and Z from 0 to 100.
        /// </summary>
        public double GetMaxX()
        {
            return 1000;
        }

        public double GetMaxY()
        {
            return 2000;
        }

        public double GetMaxZ()
        {
            return 100;
        }

        public double GetMinX()
        {
            return 1;
        }

        public double GetMinY()
        {
            return 2;
        }

        public double GetMinZ()
        {
            return 0;
        }
        #endregion

        #region IManifest Members
        string IManifest.AssemblyFileName
        {
            // The explicit IManifest members all forward to the static manifest shared by every
            // instance.
            get { return m_manifest.AssemblyFileName; }
        }

        bool IManifest.IsSupported(PluginType type)
        {
            return m_manifest.IsSupported(type);
        }

        string IManifest.ModuleTypeName
        {
            get { return m_manifest.ModuleTypeName; }
        }

        string IManifest.PluginType
        {
            get { return m_manifest.PluginType; }
        }

        System.Collections.IDictionary IManifest.Properties
        {
            get { return m_manifest.Properties; }
        }
        #endregion

        #region IGeo Members
        /// <summary>
        /// Returns null when the manifest had no Geometry property.
        /// </summary>
        public string GetSchema()
        {
            if (m_getSchema != null)
                return m_getSchema();
            return null;
        }
        #endregion

        #region IModuleData_Double Members
        public double[] GetDouble(string key)
        {
            if (m_getDouble != null)
                return m_getDouble(key);
            return null;
        }
        #endregion

        #region IModuleData_Integer Members
        public int[] GetInteger(string key)
        {
            if (m_getInteger != null)
                return m_getInteger(key);
            return null;
        }
        #endregion

        #region IModuleData_String Members
        public string[] GetString(string key)
        {
            if (m_getString != null)
                return m_getString(key);
            return null;
        }
        #endregion

        #region IModuleData_Objects Members
        public object[] GetObject(string key)
        {
            if (m_getObject != null)
                return m_getObject(key);
            return null;
        }
        #endregion

        #region IGeometry Members
        public IEnumerable<IGeometry> GetGeometries(string key)
        {
            if (m_getGeometries != null)
                return m_getGeometries(key);
            return null;
        }
        #endregion

        #region IStyleSettings Members

        /// <summary>
        /// CreateSettings runs first so the store entry exists. Then the view's external settings
        /// are fetched or created and attached to the viewer. Only map views get a Style viewer
        /// section and a rebuilt viewer template; other view types get just the empty
        /// ExternalSettings entry.
        /// </summary>
        public void RegisterExternalSettings(Guid viewId, string viewType)
        {
            CreateSettings();

            ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            ExternalSettings es = settings.GetExternalSettings(viewId);
            if (es == null)
            {
                es = new ExternalSettings();
                settings.SetViewer(viewId, viewType, es);
            }

            if (viewType == ViewType.MapView.ToString())
            {
                // Casting a missing /Style entry yields null, so the Style section is created and
                // registered only on the first map-view registration.
                Settings4Viewer s4v = (Settings4Viewer)es.Value["/Style"];
                if (s4v == null)
                {
                    s4v = new Settings4Viewer();
                    settings.RegisterSettings(viewId, s4v, "Style", "Viewer Dependent Settings");
                }
                // Runs on every map-view registration, removing and recreating the viewer node
                // each time.
                InitViewerSettingsGuiTemplate(settings);
                
                //  Regiser balloon pages
                RegisterExternalSettingsPageControls(viewId, viewType);
            }
        }

        private void RegisterPageControl(PageBase c, ObjectSettings objectSettings, Guid viewId)
        {
            // The external settings for the view are read once here. When the page later reports
            // itself through the callback, it is stored under its path, replacing any page already
            // at that path.
            ExternalSettings es = objectSettings.GetExternalSettings(viewId);

            c.Register (null, delegate(PageBase page)
            {
                es.Pages[page.Path] = page;
            });
        }

        public void RegisterExternalSettingsPageControls(Guid viewId, string viewType)
        {
            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
            if (viewType == ViewType.MapView.ToString())
            {
                ExternalSettings es = objectSettings.GetExternalSettings(viewId);
            }
        }
        #endregion IStyleSettings members


        /// <summary>
        /// 
        /// </summary>
        /// <param name="viewId"></param>
        public void Update(Guid viewId)
        {
        }
        #region ISettings Members

        void ISettings.CreateSettings()
        {
            // The explicit ISettings entry point simply runs the same settings build as the other
            // callers.
            CreateSettings();
        }
        #endregion
        #region save/load
//      This is how we want to save / load our file of your plugin
        public bool Save(string path)
        {
            // MarkDirty flags the object as changed so CSLA treats it as needing a save.
            MarkDirty();
            try
            {
                // Save mode is set only for the duration of the save so SkipSerialization fields
                // are left out; the mode is reset to Default even when Save throws.
                m_serializationMode = SerializationMode.Save;
                Save();
            }
            catch (SerializationException inner)
            {
                throw new InternalException(InternalException.Errors.SerializeObject, "Error serializing PilotPointsCollectionPlugin!", inner);
            }
            finally
            {
                m_serializationMode = SerializationMode.Default;
            }
            // True whenever Save did not throw. Only SerializationException is wrapped; any other
            // exception reaches the caller after the mode has been reset.
            return true;
        }
        #endregion save/load

        #region Utility functions
        /// <summary>
        /// create fixed field descriptors
        /// </summary>
        private void MakeFixedFieldDescriptors()
        {
        }

        /// <summary>
        /// Can be called repeatedly. The General and Operations tables are registered only when
        /// absent, the general tables are filled once per instance, and the data GUI template is
        /// created only when missing. The general property pages are registered on every call. If
        /// the store has no entry for Id, ArgumentNullException is thrown.
        /// </summary>
        private void CreateSettings()
        {
            ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            if (settings == null)
                throw new ArgumentNullException("StoreUserInputToSettings error");
            
            if (settings.Value[StringKey.Path_General] == null)
                settings.RegisterSettings(new SettingsGeneral(), "General", "Viewer independent settings");
            
            if (settings.Value["/Operations"] == null)
                settings.RegisterSettings(new SettingsOperations(), "Operations", "Object operations");

            // Runs after the General table exists, because CreateGeneralSettings reads its
            // subtables.
            if (!m_generalSettingsCreated)
            {
                CreateGeneralSettings(settings);
                m_generalSettingsCreated = true;
            }

            InitGeneralGuiTemplates(settings);

            AddGeneralPropertyPages(settings);
        }

        private void InitGeneralGuiTemplates(ObjectSettings objSettings)
        {
            //  init general template (tree structure)
            if (this.DataSettings.GetDataSettingsGuiTemplate(objSettings) == null)
                InitDataSettingsGuiTemplate (objSettings);
        }

        private void AddGeneralPropertyPages(ObjectSettings objSettings)
        {
            DataSettings.RegisterGeneralPages(objSettings, this);

            // The as-casts give null when no page of that type is registered at the path, so the
            // panel hiding is skipped for missing pages.
            var statis = objSettings.Pages[StringKey.Path_GeneralStatistics] as PageGeneralStatistics;
            if (statis != null)
                statis.GeneralInfoPage.panel2.Visible = false;

            var statisticsGeneral = objSettings.Pages[StringKey.Path_GeneralStatisticsGeneral] as PageGeneralStatisticsGeneral;
            if (statisticsGeneral != null)
                statisticsGeneral.panel2.Visible = false;
        }

        /// <summary>
        /// The casts require the General table to already hold Info, Details and Statistics/General
        /// subtables; a missing one fails with NullReferenceException.
        /// </summary>
        private void CreateGeneralSettings(ObjectSettings objSettings)
        {
            //  Left treeview General/Info, General/Statistics general stuff
            PropertyTable general = (PropertyTable)objSettings.Value[StringKey.Path_General];
            CreateGeneralInfoSettings(general);
            CreateGeneralDetailsSettings(general);
            CreateGeneralStatisticsSettings(general);
        }

        private void CreateGeneralStatisticsSettings(PropertyTable general)
        {
            PropertyTable generalStats = (PropertyTable)general[StringKey.Path_GeneralStatistics];
            PropertyTable s4gs = (PropertyTable)generalStats[StringKey.Path_GeneralStatisticsGeneral];

            // Only the Summary entry of the statistics table is filled.
            s4gs[StringKey.Summary] = "Summary";
        }

        private void CreateGeneralDetailsSettings(PropertyTable general)
        {
            PropertyTable details = (PropertyTable)general[StringKey.Path_General_Details];

            // Requires the business facade to return a project with a coordinate system. Its
            // coordinate id is stored as text.
            details["GeoInfo"] = Container.GetService<IBusinessFacade>().GetProject().CoordinateSystem.Coordinate.Id.ToString();
            // Each counter dictionary starts with a single DataObject entry set to 0. Add cannot
            // collide because each dictionary was created one line earlier.
            details["WarningCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)details["WarningCount"]).Add("DataObject", 0);

            details["ErrorCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)details["ErrorCount"]).Add("DataObject", 0);

            details["RecordIgnoredCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)details["RecordIgnoredCount"]).Add("DataObject", 0);
        }

        private void CreateGeneralInfoSettings(PropertyTable general) 
        {
            //  Left treeview General/Info stuff
            PropertyTable s4gi = (PropertyTable)general[StringKey.Path_General_Info];
            // Caption and Description are copied only on the first CreateSettings call, so later
            // edits to them are not copied again by this method.
            s4gi["Name"] = this.Caption;
            s4gi["Type"] = "Cell Zone";
            s4gi["DataSource"] = AquaModResourceManager.GetResStringNoThrow("Label_UserCreated");
            s4gi["Description"] = this.Description;
            s4gi["Id"] = m_id.ToString();
        }

        /// <summary>
        /// Replaces any existing template. Info, Details and Statistics are added under General
        /// with localized labels. The Statistics node is kept so General can be nested beneath it,
        /// giving the path /Statistics/General.
        /// </summary>
        private void InitDataSettingsGuiTemplate (ObjectSettings settings)
        {
            GuiTemplate guiTemplate = new GuiTemplate();
            TNode gNode = guiTemplate.General;
            guiTemplate.Add(gNode, AquaModResourceManager.GetResString("DataSettings_InfoNode"), "/Info");
            guiTemplate.Add(gNode, AquaModResourceManager.GetResString("DataSettings_DetailsNode"), "/Details");
            TNode statNode = guiTemplate.Add(gNode, AquaModResourceManager.GetResString("DataSettings_StatisticsNode"), "/Statistics");
            guiTemplate.Add(statNode, AquaModResourceManager.GetResString("DataSettings_GeneralNode"), "/General");

            settings.GuiTemplate = guiTemplate;
        }

        /// <summary>
        /// The settings path is prefixed with the given path. The class count is first set to 7 and
        /// then overwritten with the count of the named color template, and the arrays passed to
        /// InterpolateColors are sized to match. If the render service has no template with that
        /// category name, the SortedList indexer throws KeyNotFoundException.
        /// </summary>
        private void InitColorSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsColor s4c = new SettingsColor();
            s4c.Path = path + s4c.Path;
            s4v.Properties.Add(new PropertySpec(s4c.Path, s4c.GetType(), "Style", "Color"));
            s4c[StringKey.Attribute] = 0;
            s4c[StringKey.Category] = "16. Colors [Rainbow]";
            s4c[StringKey.GlobalTemplate] = false;
            s4c[StringKey.Stretched] = true;
            s4c[StringKey.NumOfClass] = 7;

            SortedList<string, ColorTemplate> templates = ServiceManager.Services.Get<RenderService>().ColorTemplates;
            int numberOfClasses = templates[s4c[StringKey.Category].ToString()].NumberOfClass;
            s4c[StringKey.NumOfClass] = numberOfClasses;
            System.Drawing.Color[] clrs = new System.Drawing.Color[numberOfClasses];
            float[] loc = new float[numberOfClasses];
            templates[s4c[StringKey.Category].ToString()].InterpolateColors(ref loc, ref clrs, (int)s4c[StringKey.NumOfClass]);

            s4c[StringKey.ColorTable] = clrs;
            s4v[s4c.Path] = s4c;
        }

        /// <summary>
        /// Legend defaults are stored under the given path prefix added to the settings object's
        /// own path.
        /// </summary>
        private void InitColorLegendSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridColorLegend s4cl = new SettingsGridColorLegend();
            s4cl.Path = path + s4cl.Path;
            s4v.Properties.Add(new PropertySpec(s4cl.Path, s4cl.GetType(), "Style", "Legend"));
            //  init values
            s4cl[StringKey.Color] = Color.White;
            s4cl[StringKey.Size] = 12;
            s4cl[StringKey.FontColor] = Color.White;
            s4cl[StringKey.FontSize] = 10;
            s4cl[StringKey.X] = 5;
            s4cl[StringKey.Y] = 5;
            s4cl[StringKey.NumOfClass] = 8;
            s4cl[StringKey.NumOfDecimal] = 2;
            s4v[s4cl.Path] = s4cl;
        }

        /// <summary>
        /// Isoline settings use the given path plus "/Isolines", not the settings object's own
        /// default path, and are filled with fixed defaults.
        /// </summary>
        private void InitIsolinesSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridIsolines s4i = new SettingsGridIsolines();
            s4i.Path = path + "/Isolines";
            s4v.Properties.Add(new PropertySpec(s4i.Path, s4i.GetType(), "Style", "Isolines"));
            //  init values
            s4i[StringKey.ShowAllOption] = false;
            s4i[StringKey.ColorOption] = ColorOption.WhiteToBlack;
            s4i[StringKey.Transparency] = 0;
            s4i[StringKey.Color] = Color.Wheat;
            s4i[StringKey.ShowActiveZone] = false;
            s4i[StringKey.ShowInCutaway] = false;
            s4i[StringKey.UseVirtualGrid] = true;
            s4i[StringKey.NumberOfContour] = 8;
            s4i[StringKey.StartValue] = 0.0;
            s4i[StringKey.AttributeName] = "";
            s4i[StringKey.Interval] = 0.0;
            s4i[StringKey.SliceOption] = SliceOption.AllSlice;
            s4i[StringKey.SliceNumber] = 0;
            s4i[StringKey.Polylines] = Guid.Empty;
            s4i[StringKey.PolylinesName] = "";
            s4i[StringKey.LineWidth] = 1;
            s4i[StringKey.LineTypeOption] = LineSymbol.DashLine;
            s4i[StringKey.Interval] = 0.0;
            s4i[StringKey.UseNumberOfContours] = true;
            s4i[StringKey.NumOfDecimal] = 2;
            s4i[StringKey.ShowLabelOption] = true;
            s4i[StringKey.FontSize] = 14;
            s4i[StringKey.FontColor] = Color.White;
            s4i[StringKey.UpperCutoffsLevel] = 0.0;
            s4i[StringKey.UseUpperCutoffs] = false;
            s4i[StringKey.LowerCutoffsLevel] = 0.0;
            s4i[StringKey.UseLowerCutoffs] = false;
            s4i[StringKey.Ax] = 0.0;
            s4i[StringKey.Ay] = 0.0;
            s4i[StringKey.Az] = 0.0;
            s4i[StringKey.Ad] = 0.0;
            s4v[s4i.Path] = s4i;
        }

        /// <summary>
        /// The data template is created first if missing, so Viewer can always be set. An existing
        /// /Style node is removed before the Viewer node is replaced, so repeated calls do not pile
        /// up viewer nodes.
        /// </summary>
        private void InitViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate guiTemplate = settings.GuiTemplate;
            if (guiTemplate == null)
            {
                InitDataSettingsGuiTemplate(settings);
                guiTemplate = settings.GuiTemplate;
            }

            if (guiTemplate.Viewer != null)
                guiTemplate.RemoveNode("/Style");

            guiTemplate.Viewer = new TNode();
        }
        #endregion Utility functions

        #region IPluginContainer memebers
        /// <summary>
        /// Rebuilds the list if deserialization set m_childObjects to null.
        /// </summary>
        private List<Guid> ChildObjects
        {
            get
            {
                if (m_childObjects == null)
                    m_childObjects = new List<Guid>();

                return m_childObjects;
            }
        }

        /// <summary>
        /// The IPluginContainer members work on ChildObjects, not on the pilot point ids in
        /// m_idList. Unlike DoCommand, IPluginContainer.Add does not skip duplicates.
        /// </summary>
        int IPluginContainer.ItemCount
        {
            get { return ChildObjects.Count; }
        }

        IEnumerator<Guid> IPluginContainer.GetEnumerator()
        {
            return ChildObjects.GetEnumerator();
        }

        void IPluginContainer.Add(Guid id)
        {
            ChildObjects.Add(id);
        }

        bool IPluginContainer.Remove(Guid id)
        {
            return ChildObjects.Remove(id);
        }

        void IPluginContainer.Clear()
        {
            ChildObjects.Clear();
        }

        #endregion
        #region IPilotPointsCollection Memebers
        /// <summary>
        /// Stamped into ParentCM on every pilot point made by Create. It stays Guid.Empty until
        /// SetCmId is called.
        /// </summary>
        private Guid m_cmId;
        /// <summary>
        /// NonSerialized, so each method that needs it resolves it lazily from the container.
        /// </summary>
        [NonSerialized]
        private IPluginManager m_pluginManager;  
        /// <summary>
        /// Set parent CellManager id
        /// </summary>
        /// <param name="cmId">CellManager id</param>
        internal void SetCmId(Guid cmId)
        {
            m_cmId = cmId;
        }
        /// <summary>
        /// Create PilotPoint object
        /// </summary>
        /// <param name="points">Array of PilotPoints defined from GUI</param>
        /// <returns></returns>
        public IPilotPoint Create(IPoints points)
        {
            if (m_pluginManager == null)
                m_pluginManager = Container.GetService<IPluginManager>();
            // If the new plugin is not an IPilotPoint, the as-cast gives null and the next line
            // throws NullReferenceException. Otherwise the point gets the parent id and the given
            // points, and its id is appended to the collection.
            IPilotPoint obj = m_pluginManager.InstantiatePlugin(PluginType.PilotPoint) as IPilotPoint;
            obj.ParentCM = m_cmId;
            obj.Add(points);
            m_idList.Add(obj.Id);
            return obj;
        }
        /// <summary>
        /// Retrieve list of PilotPoints 
        /// </summary>
        /// <param name="paramType">Parameter type (0-5,8-14,16,19-20,22-25)</param>
        /// <returns></returns>
        public List<IPilotPoint> GetPilotPoints(string paramType)
        {
            // Filters in list order. Ids that no longer resolve in the model are skipped silently,
            // and the result can be empty.
            if (m_pluginManager == null)
                m_pluginManager = Container.GetService<IPluginManager>();

            List<IPilotPoint> list = new List<IPilotPoint>();
            foreach (Guid id in m_idList)
            {
                IPilotPoint point = (IPilotPoint)((IModel)m_pluginManager).GetObjectById(id);
                if (point != null)
                    if (point.IsParamDefined(paramType))
                        list.Add(point);
            }
            return list;
        }
        /// <summary>
        /// Add IPilotPoint plugin or just Id to collection
        /// </summary>
        /// <param name="item">IPilotPoint interface (not plugin)</param>
        /// <returns>Id of added object</returns>
        public Guid Add(object item)
        {
            // Only objects that are both IIdentifiable and IPilotPoint are accepted; anything else
            // returns Guid.Empty and changes nothing. The id is listed once, and the object is
            // added to the model only when the model lacks it. Example: adding the same point
            // twice returns its id both times and leaves Count unchanged.
            if (m_pluginManager == null)
                m_pluginManager = Container.GetService<IPluginManager>();
            Guid Id = Guid.Empty;
            if ((item is IIdentifiable) && (item is IPilotPoint))
            {
                Id = ((IIdentifiable)item).Id;
                if (!m_idList.Contains(Id))
                    m_idList.Add(Id);
                if (((IModel)m_pluginManager).GetObjectById(Id) == null)
                    ((IModel)m_pluginManager).Add(item);
            }
            return Id;
        }
        /// <summary>
        /// Remove item from collection
        /// </summary>
        /// <param name="id">Id of IPilotPoint item</param>
        public void Remove(Guid id)
        {
            // Ids not in the collection are ignored. For a member, the plugin is deleted first and
            // the id is then dropped from the list.
            if (m_idList.Contains(id))
            {
                if (m_pluginManager == null)
                    m_pluginManager = Container.GetService<IPluginManager>();
                Util.DeletePlugin(id, true);
                m_idList.Remove(id);
            }
        }
        /// <summary>
        /// Retrieve IPilotPoint by Id 
        /// </summary>
        /// <param name="id">IPilotPoint id</param>
        /// <returns>it is IPilotPoint type</returns>
        public object GetObjectById(Guid id)
        {
            // Only members of this collection resolve; any other id returns null even if the model
            // holds it.
            if (m_idList.Contains(id))
            {
                if (m_pluginManager == null)
                    m_pluginManager = Container.GetService<IPluginManager>();
                return ((IModel)m_pluginManager).GetObjectById(id);
            }
            return null;
        }
        /// <summary>
        /// Retrieve object by index in collection
        /// </summary>
        /// <param name="index">Index in collection</param>
        /// <returns>It is IPilotPoint interface</returns>
        public object GetObjectByIndex(int index)
        {
            // Only the upper bound is checked. With three ids, index 2 resolves the third and
            // index 3 returns null, while a negative index passes the check and the list indexer
            // throws ArgumentOutOfRangeException.
            if (m_idList.Count > index)
            {
                if (m_pluginManager == null)
                    m_pluginManager = Container.GetService<IPluginManager>();
                Guid id = m_idList[index];
                return ((IModel)m_pluginManager).GetObjectById(id);
            }
            return null;
        }
        /// <summary>
        /// The total count of collection
        /// </summary>
        public int Count
        {
            get { return m_idList.Count; }
        }
        /// <summary>
        /// Show window for setting by description of IPilotPoint objects
        /// </summary>
        public void ShowSettingsWindow()
        {
            // Opens the same settings flow as the Object Settings action, including its error
            // handling.
            Settings();
        }
        /// <summary>
        /// Clear inner collection, remove all objects from the ObjectsCache
        /// </summary>
        public void ClearCollection()
        {
            // Every pilot point plugin is deleted before the id list is cleared. ChildObjects is
            // left unchanged.
            foreach (Guid id in m_idList)
            {
                Util.DeletePlugin(id, true);
            }
            m_idList.Clear();
        }

        #endregion
    }
}

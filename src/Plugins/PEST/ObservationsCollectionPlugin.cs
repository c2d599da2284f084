/*
 * A CSLA business object that acts as an AquaMod plugin holding a list of PEST observation data
 * plugins, each wrapped in an editable child model. A static constructor loads and checks an
 * embedded manifest before any instance exists, and every instance constructor then binds the
 * action-attributed methods into an action list. Persistence goes through the CSLA data portal:
 * fetch reuses cached objects, insert and update write the same way, and a custom deserialization
 * constructor restores fields by reflection. Settings are built lazily in the shared settings
 * store, keyed by this object's id, and must exist before viewer style settings are added. After
 * Register, remove-object events arriving through Command take items out of the observation list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using Csla;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Linq;

using Unity;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Business;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;
using WH.Common;
using Container = Portal.Infrastructure.Interface.Container;
namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
    /// <summary>
    /// Two separate collections are kept: m_childObjects holds plain child ids for the
    /// IPluginContainer members, while m_obsGroupList holds wrapped observation plugins for the
    /// IModel members.
    /// </summary>
    [Serializable]
    public class ObservationsCollectionPlugin : BusinessBase< ObservationsCollectionPlugin>,IMultiModeSerialization, IPersistable, IPlugin, IIdentifiable, IModule, ISerializable, IListener, IMinMax, IManifest, IGeometry, ISettings, IStyleSettings, IPluginContainer, IModel
    {
        /// <summary>
        /// Starts as All in the private constructor. Save switches it to StoreOnly only while
        /// saving, and the deserialization constructor reads it to decide whether fields marked
        /// SkipSerialization are restored.
        /// </summary>
        SerializationMode m_serializationMode;
        /// <summary>
        /// Guards CreateGeneralSettings so the general info, details and statistics values are
        /// written once per instance, and not again on every CreateSettings call. It is not
        /// NonSerialized, so it is stored and restored with the other fields.
        /// </summary>
        bool m_generalSettingsCreated = false;
        #region Business Methods
        /// <summary>
        /// A plugin with an ambition to be loaded by the AquaMod framework has to have an instance of the Manifest as a static field.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private static Manifest m_manifest;

        /// <summary>
        /// Set by Register and used by Unregister to drop the subscription. Unregister does nothing
        /// while this is null.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private IMessageBus m_messageBus;

        /// <summary>
        /// Holds delegates bound to this particular instance, so it is rebuilt after fetch and
        /// after deserialization rather than copied from another object.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private ActionList m_actionList;

        /// <summary>
        /// Read only through the DataSettings property, which creates it on first use.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private DataObjectSettings m_dataSettings;

        /// <summary>
        /// Assigned only when the manifest has a "Geometry" property. Otherwise GetSchema returns
        /// null.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private Func<string> m_getSchema;

        /// <summary>
        /// This and the following getter delegates are private, and nothing in this class assigns
        /// them, so the IGeometry getters that use them return null.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private Func<string, double[]> m_getDouble;

        [NotUndoable]
        [NonSerialized]
        private Func<string, int[]> m_getInteger;

        [NotUndoable]
        [NonSerialized]
        private Func<string, string[]> m_getString;

        [NotUndoable]
        [NonSerialized]
        private Func<string, object[]> m_getObject;

        [NotUndoable]
        [NonSerialized]
        private Func<string, IEnumerable<IGeometry>> m_getGeometries;


        /// <summary>
        /// Reacts only to EVENT_REMOVE_OBJECT and ignores all other event types. The deletion id
        /// attribute is turned into text and parsed as a Guid, so a value that is not in Guid
        /// format makes the Guid constructor throw FormatException. The parsed id is then removed
        /// from the observation list.
        /// </summary>
        private void DoCommand(IEvent eventArg)
        {
            Event_Type type = eventArg.Type;
            if (type == Event_Type.EVENT_REMOVE_OBJECT)
            {
                object obj = eventArg.GetAttribute( Event_Attr_List.EVENT_ATTR_DELETION_ID);
                Guid idForRemoval = new Guid(obj.ToString());
                Remove(idForRemoval);
            }
        }

        /// <summary>
        /// Exposed through the action list because it carries the Action attribute and takes no
        /// parameters. Settings are created first so the store entry exists. Style settings are
        /// then prepared only when the current view is a model that already contains this object's
        /// id. Any failure is logged and shown as a localized message; nothing is rethrown.
        /// </summary>
        [Backbone.Action(Action_Type.SETTINGS, "Object Settings")]
        internal void Settings()
        {
            try
            {
                CreateSettings();
                IViewer viewer = Container.GetService<IPluginManager>().CurrentView as IViewer;
                if (viewer != null)
                {
                    if (viewer is IModel && ((IModel)viewer).GetObjectById(m_id) != null)
                    {
                        viewer.PrepareStyleSettings(this);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
            }
        }


      
        /// <summary>
        /// Lazily creates the settings helper, so a restored instance whose field is null still
        /// gets one.
        /// </summary>
        private DataObjectSettings DataSettings
        {
         
            get
            {
                if (m_dataSettings == null)
                {
                    m_dataSettings = new DataObjectSettings();
                }
                return m_dataSettings;
            }
        }

        private void InfrastructureInit()
        {
            MakeActionList();
        }

        /// <summary>
        /// Reflects over public and non-public instance methods that carry ActionAttribute and
        /// skips the two names Export and ViewEditDispersionParameters. A method with zero
        /// parameters becomes an ActionHandler and one with a single parameter becomes an
        /// ActionHandler2, both bound to this instance. Any other parameter count throws
        /// ApplicationException, which would abort construction. For example, Settings() has no
        /// parameters and is added through AddAction.
        /// </summary>
        private void MakeActionList()
        {
            m_actionList = new ActionList("ObservationsCollectionPlugin", Assembly.GetExecutingAssembly());

            foreach (
                MethodInfo mi in
                    typeof(ObservationsCollectionPlugin).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                        .Where(mi => mi.GetCustomAttributes(typeof(ActionAttribute), false).Length != 0))
            {
                if (mi.Name != "Export" && mi.Name != "ViewEditDispersionParameters")
                {
                    if (mi.GetParameters().Length == 0)
                    {
                        m_actionList.AddAction((ActionHandler)Delegate.CreateDelegate(typeof(ActionHandler), this, mi));
                    }
                    else if (mi.GetParameters().Length == 1)
                    {
                        m_actionList.AddAction2((ActionHandler2)Delegate.CreateDelegate(typeof(ActionHandler2), this, mi));
                    }
                    else
                    {
                        throw new ApplicationException(String.Format("Incorrect number of parameters in Action method - expected: 0 or 1, actual {0}", mi.GetParameters().Length));
                    }
                }
            }
        }

        /// <summary>
        /// Used on deactivation to undo InitViewerSettingsGuiTemplate: it removes the "/Style"
        /// subtree and detaches the viewer node. When there is no template, nothing changes.
        /// </summary>
        private void ClearViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate template = settings.GuiTemplate;
            if (template != null)
            {
                template.RemoveNode("/Style");
                template.Viewer = null;
            }
        }

        #endregion

        #region TypeId

        /// <summary>
        /// Registered in the static constructor. Its value is kept in m_id, and that field is what
        /// persistence and the settings store use as the key.
        /// </summary>
        private static PropertyInfo<Guid> IdProperty;
       
		[Browsable(true)]
        public Guid Id
        {
            get { return GetProperty(IdProperty, m_id); }
            set
            {
                SetProperty(IdProperty, ref m_id, value);
            }
        }

        #endregion

        #region Name

        /// <summary>
        /// Set to "ObservationsCollection" by NewObservationsCollectionPlugin.
        /// </summary>
        string m_Name;
        private static PropertyInfo<string> NameProperty;
        [Category("General"), Browsable(true), Description("Plugin Name")]
        public string Name
        {
            get { return GetProperty(NameProperty, m_Name); }
            set { SetProperty(NameProperty, ref m_Name, value); }
        }

        #endregion

        #region Caption

        /// <summary>
        /// Caption is copied into the general info "Name" entry when general settings are first
        /// created, and is not copied again after that.
        /// </summary>
        string m_Caption;
        private static PropertyInfo<string> CaptionProperty;
        [Category("General"), Browsable(true), Description("Caption")]
        public string Caption
        {
            get { return GetProperty(CaptionProperty, m_Caption); }
            set { SetProperty(CaptionProperty, ref m_Caption, value); }
        }

        #endregion

        #region Description

        string m_Description;
        private static PropertyInfo<string> DescriptionProperty;
        [Category("General"), Browsable(true), Description("Description")]
        public string Description
        {
            get { return GetProperty(DescriptionProperty, m_Description); }
            set { SetProperty(DescriptionProperty, ref m_Description, value); }
        }

        #endregion      

        #region Validation Rules

        /// <summary>
        /// No validation rules are registered, so CSLA treats the object as valid whatever its
        /// field values are.
        /// </summary>
        protected override void AddBusinessRules()
        {

        }

        protected override void AddAuthorizationRules()
        {

        }

        private void AddObjectAuthorizationRules()
        {

        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// DataPortal.Create runs the private constructor and then DataPortal_Create, which is
        /// RunLocal so it executes on the client. The default name, caption and description are
        /// assigned after creation.
        /// </summary>
        public static ObservationsCollectionPlugin NewObservationsCollectionPlugin()
        {
            ObservationsCollectionPlugin item = DataPortal.Create<ObservationsCollectionPlugin>();
            item.Name = "ObservationsCollection";
            item.Caption = "PestObservationsCollection";
            item.Description = "PestObservationsCollection";
            return item;
        }

        /// <summary>
        /// Routed to DataPortal_Fetch below, which returns a copy of an already cached object when
        /// one exists for the id.
        /// </summary>
        public static ObservationsCollectionPlugin GetObservationsCollectionPlugin(Guid id)
        {
            return DataPortal.Fetch<ObservationsCollectionPlugin>(new SingleCriteria<ObservationsCollectionPlugin, Guid>(id));
        }

        /// <summary>
        /// Routed to the criteria-based DataPortal_Delete, which removes the stored object by id.
        /// </summary>
        public static void DeleteObservationsCollectionPlugin(Guid id)
        {
            DataPortal.Delete(new SingleCriteria<ObservationsCollectionPlugin, Guid>(id));
        }

        #endregion

        /// <summary>
        /// The Guid.NewGuid initializer runs first, then the private constructor replaces it with
        /// AutoNumber.NextId(). In the deserialization constructor, the stored value is restored
        /// over the initializer value instead.
        /// </summary>
        private Guid m_id = Guid.NewGuid();
        /// <summary>
        /// Can be set to null when a deserialized stream lacks this entry, which is why
        /// ChildObjects recreates it on demand.
        /// </summary>
        private List<Guid> m_childObjects = new List<Guid>();

        /// <summary>
        /// Holds a Guid taken from an untyped id. The cast throws InvalidCastException when the
        /// argument is not a boxed Guid.
        /// </summary>
        [Serializable]
        class Criteria
        {
            private Guid m_id;
            public Guid Id
            {
                get { return m_id; }
            }
            public Criteria(object id)
            {
                m_id = (Guid)id;
            }
        }
        #region Constructor
        /// <summary>
        /// Field initializers also run before the deserialization constructor, so every new or
        /// restored instance starts with a fresh empty model. Items are EditableChildWrapper
        /// objects whose RealObject is an ObservationsDataPlugin.
        /// </summary>
        [NonSerialized]
        private IModel m_obsGroupList = EditableChildModel.NewEditableChildModel();
        /// <summary>
        /// Initializes the object with default values and calls InfraInit
        /// for infrastructure initializations 
        /// </summary>
        private ObservationsCollectionPlugin()
        {
            // The static manifest is already loaded at this point, because the static constructor
            // completes before any instance constructor runs.
            m_serializationMode = SerializationMode.All;
            m_id = AutoNumber.NextId();
            InfrastructureInit();
            //check whether the schema is defined into Manifest.
            if (m_manifest.Properties.Contains("Geometry"))
            {
                // The delegate reads the manifest on every call rather than capturing the value.
                // The cast throws if the property is not a string.
                m_getSchema = delegate() { return (string)m_manifest.Properties["Geometry"]; };
            }
        }

        #endregion

        #region Static

        /// <summary>
        /// Property registration has to happen before any GetProperty or SetProperty call. Any
        /// exception thrown here, such as a manifest whose TypeName differs from the full type
        /// name, surfaces as a TypeInitializationException on first use of the class, and the type
        /// then stays unusable in that application domain.
        /// </summary>
        static ObservationsCollectionPlugin()
        {
            #region Property Registration
            IdProperty = RegisterProperty(new PropertyInfo<Guid>("Id"));
            NameProperty = RegisterProperty(new PropertyInfo<string>("Name"));
            CaptionProperty = RegisterProperty(new PropertyInfo<string>("Caption"));
            DescriptionProperty = RegisterProperty(new PropertyInfo<string>("Description"));


            #endregion

            // The manifest is an embedded resource located by its full resource name, so renaming
            // the file or its namespace breaks loading.
            using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Velroren.Welnenex.AquaMod.Business.PEST.Manifests.ObservationsCollectionPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");
                m_manifest = new Manifest(sr.BaseStream);
                if (m_manifest.TypeName != typeof(ObservationsCollectionPlugin).ToString())
                {
                    throw new InvalidDataException(String.Format(@"Invalid type in manifest. Expected:{0} Actual:{1}",
                        typeof(ObservationsCollectionPlugin).ToString(), m_manifest.TypeName));
                }

            }
        }

        /// <summary>
        /// When the container already has an instance registered under the class name, that
        /// instance is returned. Otherwise a new one is resolved and built up with the "Eager"
        /// registration. It is cached as a named instance only when the container has a parent, so
        /// a root container resolves a fresh instance on each call.
        /// </summary>
        public static ObservationsCollectionPlugin GetModelAutoFactory(IUnityContainer container)
        {
            if (container.IsRegistered<ObservationsCollectionPlugin>("ObservationsCollectionPlugin"))
            {
                return container.Resolve<ObservationsCollectionPlugin>("ObservationsCollectionPlugin");
            }
            var model = container.Resolve<ObservationsCollectionPlugin>();
            container.BuildUp(model, "Eager");
            if (container.Parent != null)
            {
                container.RegisterInstance("ObservationsCollectionPlugin", model);
            }
            return model;
        }

        /// <summary>
        /// The registered Func captures this container, so every call of the factory goes back
        /// through GetModelAutoFactory for it. The "Eager" type registration is the one that
        /// BuildUp uses.
        /// </summary>
        public static void RegisterAutoFactory(IUnityContainer container)
        {
            container.RegisterInstance<Func<ObservationsCollectionPlugin>>(() => GetModelAutoFactory(container));
            container.RegisterType<ObservationsCollectionPlugin>("Eager");
        }
        #endregion

        #region Data Access

        [RunLocal]
        protected override void DataPortal_Create()
        {
            base.DataPortal_Create();
        }
        /// <summary>
        /// The persistence stream for the id stays open for the whole fetch and is disposed when
        /// the using block ends.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<ObservationsCollectionPlugin, System.Guid> criteria)
        {
            using (Container.ProjectContainer.Resolve<IPersistence>().InStream(criteria.Value))
            {
                // On a cache hit, the cached object's fields are copied into this instance and the
                // method returns at once, skipping the read, the ownership step and the cache
                // insert.
                object cachedObject = ObjectsCache.Instance().GetObjectById(criteria.Value);
                if (cachedObject != null)
                {
                    Persistence.Instance.ObjectFieldsCopy(cachedObject, this);
                    return;
                }
                Persistence.Instance.DataPortal_Fetch(criteria.Value, this, ref cachedObject);
                // The action list is rebuilt because the one copied from the object read binds its
                // handlers to that object.
                MakeActionList();
                // Ownership is forced before this instance is cached, so later fetches of the same
                // id copy from a fully set-up object.
                Parenter.ForceOwnership(criteria.Value, this, false);
                ObjectsCache.Instance().Add(this);
            }
        }
        /// <summary>
        /// Writes this object's own fields first, then flushes child objects managed by the CSLA
        /// field manager, inside one transaction scope.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            Persistence.Instance.DoInsertUpdate(string.Empty, this, null);

            // flush all updated/new child objects
            FieldManager.UpdateChildren(this);
        }

        /// <summary>
        /// Update and insert share one write path, so a new object and a changed one are stored the
        /// same way.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            DataPortal_Insert();
        }

        /// <summary>
        /// Deletes by the current Id through the same path that the static delete factory uses.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new SingleCriteria<ObservationsCollectionPlugin, Guid>(Id));
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(SingleCriteria<ObservationsCollectionPlugin, System.Guid> criteria)
        {
            Persistence.Instance.Delete(criteria.Value);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Called by .NET during serialization.  
        /// .NET gets the fields that need to be serialized and stores
        /// their values into the stream.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Persistence chooses which fields to write, presumably matching the attributes that
            // the deserialization constructor below checks.
            Persistence.Instance.GetObjectData(info, context, this);
        }

        /// <summary>
        /// Instance fields are restored by name through reflection, and static fields such as the
        /// manifest are excluded. Fields marked NonSerialized are skipped. Fields marked
        /// SkipSerialization are read only when the mode is All. Fields marked SerializeAsId are
        /// stored as a Guid and rebuilt through a static factory.
        /// </summary>
        public ObservationsCollectionPlugin(SerializationInfo info, StreamingContext context)
        {
            // Get the set of serializable members for the class and base classes
            FieldInfo[] members = typeof(ObservationsCollectionPlugin).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            try
            {
                // This loop is different for every object since they all have their
                // own specific data
                foreach (FieldInfo fi in members)
                {
                    Type type = fi.FieldType;
                    string name = fi.Name;
                    if (!fi.IsDefined(typeof(NonSerializedAttribute), true))
                    {
                        if (!fi.IsDefined(typeof(SkipSerializationAttribute), true)
                            || m_serializationMode == SerializationMode.All)
                        {
                            if (!Attribute.IsDefined(fi, typeof(SerializeAsIdAttribute)))
                            {
                                object val = null;
                                try
                                {
                                    // An entry missing from the stream raises
                                    // SerializationException, which is ignored, so the field gets
                                    // null. For a value-type field, FieldInfo.SetValue with null
                                    // stores the type's default, for example Guid.Empty.
                                    val = info.GetValue(name, type);
                                }
                                catch (SerializationException)
                                {
                                }
                                fi.SetValue(this, val);
                            }
                            else
                            {
                                object val = null;
                                val = info.GetValue(name, typeof(Guid));
                                string fieldType = type.Name;
                                // The factory name is "Get" plus the field type's simple name. For
                                // a field of this class's type, it would resolve to the static
                                // GetObservationsCollectionPlugin(Guid) and invoke it with the
                                // stored id. If no such method exists, m is null and the resulting
                                // exception is wrapped below.
                                MethodInfo m = type.GetMethod("Get" + fieldType);
                                object[] args = new object[1];
                                args[0] = val;
                                object result = m.Invoke(null, args);
                                fi.SetValue(this, result);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during field restore, including a missing factory or a failed id
                // lookup, is reported as an InvalidConfiguration internal error that carries the
                // original exception.
                throw new InternalException(InternalException.Errors.InvalidConfiguration, "Error on instantiating and serializing ObservationsCollectionPlugin", ex);
            }
            // The action list and the schema getter are NonSerialized, so they are built again
            // here as the private constructor builds them.
            InfrastructureInit();
            if (m_manifest.Properties.Contains("Geometry"))
            {
                m_getSchema = delegate() { return (string)m_manifest.Properties["Geometry"]; };
            }
        }
        #endregion

        /// <summary>
        /// CSLA uses this value as the object's identity, so two instances with the same Id count
        /// as the same object.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            return this.IsEqualTo(obj);
        }

        #region IPlugin Members

        /// <summary>
        /// Always reports a 3D layout plugin, whatever the manifest declares.
        /// </summary>
        public PluginType Type
        {
            get { return PluginType.pluginTypeLayout3D; }
        }

        /// <summary>
        /// Subscribes only to EVENT_REMOVE_OBJECT, and the bus then delivers those events through
        /// Command. Calling this twice subscribes twice and keeps only the latest bus.
        /// </summary>
        public void Register(IMessageBus message_bus)
        {
            m_messageBus = message_bus;
            m_messageBus.Subscribe(this, Event_Type.EVENT_REMOVE_OBJECT);
        }

        public void Unregister()
        {
            if (m_messageBus != null)
            {
                m_messageBus.Unsubscribe(this, Event_Type.EVENT_REMOVE_OBJECT);
            }
        }

        /// <summary>
        /// The plugin returns null here and instead exposes its observation list through its own
        /// IModel members further down.
        /// </summary>
        public IModel Model
        {
            get { return null; }
        }

        #endregion

        #region IMultiModeSerialization Members

        public SerializationMode SerializationMode
        {
            get
            {
                return m_serializationMode;
            }
            set
            {
                m_serializationMode = value;
            }
        }
        #endregion /* IMultiModeSerialization Members */

        #region IPlugin Members


        /// <summary>
        /// Activation only makes sure the settings entries and pages exist in the store.
        /// </summary>
        public void Activate()
        {
            CreateSettings();
        }

        /// <summary>
        /// Looks up the stored settings by this object's id and strips the viewer-specific "/Style"
        /// part that RegisterExternalSettings added.
        /// </summary>
        public void Deactivate()
        {
            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
            ClearViewerSettingsGuiTemplate(objectSettings);
        }

        #endregion /* IPlugin Members */

        #region IListener Members

        /// <summary>
        /// Null until MakeActionList runs, which every constructor path and the fetch path do.
        /// </summary>
        public IActionList ActionList
        {
            get { return m_actionList; }
        }

        public void HandleEvent(IEvent event_arg)
        {
            throw new NotImplementedException();
        }

        #endregion /* IListener Members */

        #region IListener Members
        /// <summary>
        /// Entry point for subscribed bus events. All handling is done in DoCommand.
        /// </summary>
        public void Command(IEvent eventArg)
        {
            DoCommand(eventArg);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Walks containers depth-first: at each level it checks the ids directly, and for each id
        /// that does not match it resolves the object through the plugin manager and searches
        /// inside it. An object that is not an IPluginContainer yields false. For example, if the
        /// parent holds A and A holds B, then HasChild(parent, B) misses at A, recurses into A and
        /// returns true.
        /// </summary>
        private bool HasChild(object parent, Guid childId)
        {
            IPluginContainer parentContainer = parent as IPluginContainer;
            if (parentContainer != null)
            {
                foreach (Guid objectId in parentContainer)
                {
                    if (objectId == childId)
                    {
                        return true;
                    }
                    object objectChild = (Container.GetService<IPluginManager>() as IModel).GetObjectById(objectId);
                    if (HasChild(objectChild, childId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion Private methods

        #region IMinMax Members

        /// <summary>
        /// The bounds are fixed constants that do not depend on the observations: X from 1 to 1000,
        /// Y from 2 to 2000, and Z from 0 to 100.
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

        /// <summary>
        /// These explicit members pass through to the static manifest, which all instances share.
        /// </summary>
        string IManifest.AssemblyFileName
        {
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

        #region IGeometry Members

        //Plugin is simple and should not go further for IGeometry implementation 

        public string GetSchema()
        {
            // Returns the manifest's "Geometry" string when the constructor set up the getter.
            // Otherwise it returns null.
            if (m_getSchema != null)
            {
                return m_getSchema();
            }
            return null;
        }

        public double[] GetDouble(string key)
        {
            if (m_getDouble != null)
            {
                return m_getDouble(key);
            }
            return null;
        }

        public int[] GetInteger(string key)
        {
            if (m_getInteger != null)
            {
                return m_getInteger(key);
            }
            return null;
        }

        public string[] GetString(string key)
        {
            if (m_getString != null)
            {
                return m_getString(key);
            }
            return null;
        }

        public object[] GetObject(string key)
        {
            if (m_getObject != null)
            {
                return m_getObject(key);
            }
            return null;
        }

        public IEnumerable<IGeometry> GetGeometries(string key)
        {
            if (m_getGeometries != null)
            {
                return m_getGeometries(key);
            }
            return null;
        }

        #endregion

        #region IStyleSettings Members

        #region Internal methods

        /// <summary>
        /// CreateSettings runs first, so the store entry and the general settings exist before
        /// viewer data is added. A viewer with no external settings gets a new entry. Only a
        /// graphics viewer also gets a Settings4Viewer registered under "Style" when none is
        /// present, and then a fresh viewer node in the GUI template. Other view types get only the
        /// external settings entry.
        /// </summary>
        public void RegisterExternalSettings(Guid viewId, string viewType)
        {
            CreateSettings();

            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            ExternalSettings es = objectSettings.GetExternalSettings(viewId);
            if (es == null)
            {
                es = new ExternalSettings();
                objectSettings.SetViewer(viewId, viewType, es);
            }
            if (viewType == ViewType.GraphicsViewer.ToString())
            {
                Settings4Viewer s4v = (Settings4Viewer)es.Value["/Style"];
                if (s4v == null)
                {
                    s4v = new Settings4Viewer();

                    objectSettings.RegisterSettings(viewId, s4v, "Style", "Viewer Dependent Settings");
                }
                InitViewerSettingsGuiTemplate(objectSettings);
                RegisterExternalSettingsPageControls(viewId, viewType);
            }
        }

        /// <summary>
        /// The ExternalSettings instance is captured when this method runs. The callback files each
        /// registered page under its own path in that viewer's page table, replacing any page
        /// already stored at that path.
        /// </summary>
        void RegisterPageControl(PageBase c, ObjectSettings objectSettings, Guid viewId)
        {
            ExternalSettings es = objectSettings.GetExternalSettings(viewId);
            c.Register(null, delegate(PageBase page)
            {
                es.Pages[page.Path] = page;
            });
        }


        public void RegisterExternalSettingsPageControls(Guid viewId, string viewType)
        {
            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
            if (viewType == ViewType.GraphicsViewer.ToString())
            {
                ExternalSettings es = objectSettings.GetExternalSettings(viewId);
            }
        }

        public void Update(Guid viewId)
        {
        }
        /// <summary>
        /// Explicit ISettings access to the same idempotent CreateSettings used by Activate and
        /// Settings.
        /// </summary>
        void ISettings.CreateSettings()
        {
            CreateSettings();
        }
        #endregion

        #endregion

        /// <summary>
        /// MarkDirty makes CSLA's Save actually run insert or update even when nothing has changed.
        /// Only a SerializationException is wrapped into an internal serialization fault; other
        /// exceptions propagate. The method returns true whenever no exception escapes.
        /// </summary>
        public bool Save(string path)
        {
            MarkDirty();
            try
            {
                // StoreOnly is set only for the duration of Save(); the mode is reset to All even
                // when Save() throws.
                m_serializationMode = SerializationMode.StoreOnly;

                Save();
            }
            catch (SerializationException ex)
            {
                throw new InternalException(InternalException.Errors.SerializationFault, "Error serializing ObservationsCollectionPlugin!", ex);
            }
            finally
            {
                m_serializationMode = SerializationMode.All;
            }

            return true;
        }

        public bool Load(string path)
        {
            throw new NotImplementedException();
        }
        private void MakeFixedFieldDescriptors()
        {
        }

        /// <summary>
        /// The settings object for this Id must already be in the store, and its absence throws.
        /// The General and Operations sections are registered only when missing. General values are
        /// written once per instance. The GUI template and property pages are checked on every
        /// call. General must be registered before CreateGeneralSettings, which reads it as a
        /// PropertyTable.
        /// </summary>
        private void CreateSettings()
        {
            ObjectSettings objectSettings = Backbone.Services.ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            if (objectSettings == null)
                throw new ArgumentNullException("StoreUserInputToSettings error");
            if (objectSettings.Value[StringKey.Path_General] == null)
            {
                objectSettings.RegisterSettings(new SettingsGeneral(), "General", "Viewer independent settings");
            }
            if (objectSettings.Value["/Operations"] == null)
            {
                objectSettings.RegisterSettings(new SettingsOperations(), "Operations", "Object operations");
            }
            if (!m_generalSettingsCreated)
            {
                CreateGeneralSettings(objectSettings);
                m_generalSettingsCreated = true;
            }
            InitGeneralGuiTemplates(objectSettings);
            AddGeneralPropertyPages(objectSettings);
        }

        /// <summary>
        /// A template is created only when none exists, so a template that already carries viewer
        /// nodes is kept.
        /// </summary>
        private void InitGeneralGuiTemplates(ObjectSettings objSettings)
        {
            if (DataSettings.GetDataSettingsGuiTemplate(objSettings) == null)
            {
                InitDataSettingsGuiTemplate(objSettings);
            }

        }

        /// <summary>
        /// The two lookups fall back to nothing when a statistics page is not registered. When a
        /// page is present, its second panel is hidden.
        /// </summary>
        private void AddGeneralPropertyPages(ObjectSettings objSettings)
        {
            DataSettings.RegisterGeneralPages(objSettings, this);
            PageGeneralStatistics pgs = (PageGeneralStatistics)objSettings.Pages[StringKey.Path_GeneralStatistics];
            if (pgs != null)
            {
                pgs.GeneralInfoPage.panel2.Visible = false;
            }
            PageGeneralStatisticsGeneral pageGeneralStatistics =
                                                                       (PageGeneralStatisticsGeneral)objSettings.Pages[StringKey.Path_GeneralStatisticsGeneral];
            if (pageGeneralStatistics != null)
            {
                pageGeneralStatistics.panel2.Visible = false;
            }
        }

        /// <summary>
        /// Relies on the General table already containing the Info, Details and Statistics
        /// sub-tables. Each helper writes into its own sub-table.
        /// </summary>
        private void CreateGeneralSettings(ObjectSettings objSettings)
        {
            PropertyTable pt = (PropertyTable)objSettings.Value[StringKey.Path_General];
            CreateGeneralInfoSettings(pt);
            CreateGeneralDetailsSettings(pt);
            CreateGeneralStatisticsSettings(pt);
        }

        private void CreateGeneralStatisticsSettings(PropertyTable general)
        {
            // Statistics are nested two levels deep, in General, then Statistics, then General,
            // and only the Summary label is filled in.
            PropertyTable general_statistics = (PropertyTable)general[StringKey.Path_GeneralStatistics];
            PropertyTable pt = (PropertyTable)general_statistics[StringKey.Path_GeneralStatisticsGeneral];
            pt[StringKey.Summary] = "Summary";

        }

        /// <summary>
        /// GeoInfo records the current project's coordinate system id as text. Each counter is a
        /// dictionary that starts with a single "DataObject" entry at 0.
        /// </summary>
        private void CreateGeneralDetailsSettings(PropertyTable general)
        {
            PropertyTable pt = (PropertyTable)general[StringKey.Path_General_Details];
            pt["GeoInfo"] = Container.GetService<IBusinessFacade>().GetProject().CoordinateSystem.Coordinate.Id.ToString();
            pt["WarningCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)pt["WarningCount"]).Add("DataObject", 0);
            pt["ErrorCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)pt["ErrorCount"]).Add("DataObject", 0);
            pt["RecordIgnoredCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)pt["RecordIgnoredCount"]).Add("DataObject", 0);
        }

        /// <summary>
        /// A snapshot taken at first creation. Because of m_generalSettingsCreated, later changes
        /// to Caption or Description do not reach these entries during this instance's lifetime.
        /// </summary>
        private void CreateGeneralInfoSettings(PropertyTable general)
        {
            PropertyTable pt = (PropertyTable)general[StringKey.Path_General_Info];
            pt["Name"] = Caption;
            pt["Type"] = "PEST Observations Collection";
            pt["DataSource"] = AquaModResourceManager.GetResStringNoThrow("Label_UserCreated");
            pt["Description"] = Description;
            pt["Id"] = m_id.ToString();
        }

        /// <summary>
        /// Builds the tree General with Info, Details and Statistics, where Statistics has its own
        /// General node, and replaces any existing template along with its viewer node.
        /// </summary>
        private void InitDataSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate template = new GuiTemplate();

            TNode general = template.General;
            template.Add(general, AquaModResourceManager.GetResString("DataSettings_InfoNode"), "/Info");
            template.Add(general, AquaModResourceManager.GetResString("DataSettings_DetailsNode"), "/Details");

            TNode statistics = template.Add(general, AquaModResourceManager.GetResString("DataSettings_StatisticsNode"), "/Statistics");
            template.Add(statistics, AquaModResourceManager.GetResString("DataSettings_GeneralNode"), "/General");

            settings.GuiTemplate = template;
        }

        /// <summary>
        /// The path given by the caller prefixes the default path. NumOfClass is first set to 7 and
        /// then overwritten by the class count of the "Elevation" color template. For example, a
        /// template with 10 classes yields color and value arrays of length 10, filled by
        /// InterpolateColors. If the category is not in the sorted list, the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private void InitColorSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsColor colorSettings = new SettingsColor();
            colorSettings.Path = path + colorSettings.Path;
            s4v.Properties.Add(new PropertySpec(colorSettings.Path, colorSettings.GetType(), "Style", "Color"));

            colorSettings[StringKey.Attribute] = 0;
            colorSettings[StringKey.Category] = "Elevation";
            colorSettings[StringKey.GlobalTemplate] = false;
            colorSettings[StringKey.Stretched] = true;
            colorSettings[StringKey.NumOfClass] = 7;

            SortedList<string, ColorTemplate> colorTable = ServiceManager.Services.Get<RenderService>().ColorTemplates;
            int numberOfClass = colorTable[colorSettings[StringKey.Category].ToString()].NumberOfClass;
            colorSettings[StringKey.NumOfClass] = numberOfClass;
            Color[] colorArray = new Color[numberOfClass];
            float[] ds = new float[numberOfClass];
            colorTable[colorSettings[StringKey.Category].ToString()].InterpolateColors(ref ds, ref colorArray, (int)colorSettings[StringKey.NumOfClass]);
            colorSettings[StringKey.ColorTable] = colorArray;
            s4v[colorSettings.Path] = colorSettings;
        }

        /// <summary>
        /// Registers a legend under the prefixed default path with fixed defaults: white colors,
        /// size 12, font size 10, position 5,5, 8 classes and 2 decimals.
        /// </summary>
        private void InitColorLegendSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridColorLegend legendSettings = new SettingsGridColorLegend();
            legendSettings.Path = path + legendSettings.Path;
            s4v.Properties.Add(new PropertySpec(legendSettings.Path, legendSettings.GetType(), "Style", "Legend"));
            legendSettings[StringKey.Color] = Color.White;
            legendSettings[StringKey.Size] = 12;
            legendSettings[StringKey.FontColor] = Color.White;
            legendSettings[StringKey.FontSize] = 10;
            legendSettings[StringKey.X] = 5;
            legendSettings[StringKey.Y] = 5;
            legendSettings[StringKey.NumOfClass] = 8;
            legendSettings[StringKey.NumOfDecimal] = 2;
            s4v[legendSettings.Path] = legendSettings;

        }

        /// <summary>
        /// Isolines are placed at the prefix plus "/Isolines" rather than a default path, with one
        /// solid single-color line, 8 contours, labels with 2 decimals, and all cutoffs off.
        /// </summary>
        private void InitIsolinesSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridIsolines iso = new SettingsGridIsolines();
            iso.Path = path + @"/Isolines";
            s4v.Properties.Add(new PropertySpec(iso.Path, iso.GetType(), "Style", "Isolines"));
            iso[StringKey.ShowAllOption] = false;
            iso[StringKey.ColorOption] = ColorOption.Single;
            iso[StringKey.Transparency] = 0;
            iso[StringKey.Color] = Color.Wheat;
            iso[StringKey.ShowActiveZone] = false;
            iso[StringKey.ShowInCutaway] = false;
            iso[StringKey.UseVirtualGrid] = true;
            iso[StringKey.NumberOfContour] = 8;
            iso[StringKey.StartValue] = 0.0;
            iso[StringKey.AttributeName] = string.Empty;
            iso[StringKey.Interval] = 0.0;
            iso[StringKey.SliceOption] = SliceOption.Single;
            iso[StringKey.SliceNumber] = 0;
            iso[StringKey.Polylines] = Guid.Empty;
            iso[StringKey.PolylinesName] = string.Empty;
            iso[StringKey.LineWidth] = 1;
            iso[StringKey.LineTypeOption] = LineSymbol.Solid;
            iso[StringKey.Interval] = 0.0;

            //Additional Labels
            iso[StringKey.UseNumberOfContours] = true;
            iso[StringKey.NumOfDecimal] = 2;
            iso[StringKey.ShowLabelOption] = true;
            iso[StringKey.FontSize] = 14;
            iso[StringKey.FontColor] = Color.White;
            iso[StringKey.UpperCutoffsLevel] = 0.0;
            iso[StringKey.UseUpperCutoffs] = false;
            iso[StringKey.LowerCutoffsLevel] = 0.0;
            iso[StringKey.UseLowerCutoffs] = false;
            iso[StringKey.Ax] = 0.0;
            iso[StringKey.Ay] = 0.0;
            iso[StringKey.Az] = 0.0;
            iso[StringKey.Ad] = 0.0;

            s4v[iso.Path] = iso;
        }

        /// <summary>
        /// A missing template is created first, so a viewer node is never attached to a null
        /// template. An existing "/Style" node is removed before a new empty viewer node is set, so
        /// registering the same viewer twice does not stack style nodes.
        /// </summary>
        private void InitViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate template = settings.GuiTemplate;
            if (template == null)
            {
                InitDataSettingsGuiTemplate(settings);
                template = settings.GuiTemplate;
            }

            if (template.Viewer != null)
            {
                template.RemoveNode("/Style");
            }
            template.Viewer = new TNode();
         
        }
        #region IPluginContainer Members
        /// <summary>
        /// Recreates the list when deserialization has left the field null, so the container
        /// members never see null.
        /// </summary>
        private List<Guid> ChildObjects
        {
            get
            {
                if (m_childObjects == null)
                {
                    m_childObjects = new List<Guid>();
                }
                return m_childObjects;
            }
        }
        int IPluginContainer.ItemCount
        {
            get { return ChildObjects.Count; }
        }

        IEnumerator<Guid> IPluginContainer.GetEnumerator()
        {
            return ChildObjects.GetEnumerator();
        }

        /// <summary>
        /// List semantics apply: the same id can be added twice, and Remove then drops only the
        /// first occurrence and returns false when the id is absent.
        /// </summary>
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
         #region IPluginModel Members

        /// <summary>
        /// Iterates from the last index down to 0, so each removal does not shift items that are
        /// still to be visited. With Count 3, the indexes visited are 2, 1 and 0. Each plugin is
        /// removed from the list before Util.DeletePlugin deletes it by its saved id.
        /// </summary>
        public void ClearCollection()
        {
            for (int i = m_obsGroupList.Count - 1; i >= 0; i--)
            {
                ObservationsDataPlugin plugin = ((EditableChildWrapper)m_obsGroupList.GetObjectByIndex(i)).RealObject as ObservationsDataPlugin;
                Guid pluginId = plugin.Id;
                m_obsGroupList.Remove(plugin.Id);
                Util.DeletePlugin(pluginId, true);
            }
        }

        /// <summary>
        /// Only SetCmId writes this value. It is not NonSerialized, so it is stored and restored
        /// with the other fields.
        /// </summary>
        private Guid m_cmId;
        public void SetCmId(Guid id)
        {
            this.m_cmId = id;
        }

        [NonSerialized]
        IObservationGroupGenerator m_obsGroupGenerator;
        
        /// <summary>
        /// Returns the id that the underlying model assigns to the added item.
        /// </summary>
        public Guid Add(object item)
        {
            return m_obsGroupList.Add(item);
        }

        public void Remove(Guid id)
        {
            m_obsGroupList.Remove(id);
        }

        /// <summary>
        /// Unwraps the stored EditableChildWrapper to return the observation plugin itself. When
        /// the id is unknown, or the stored item is not a wrapper, the result is null.
        /// </summary>
        public object GetObjectById(Guid id)
        {
            EditableChildWrapper ecw = m_obsGroupList.GetObjectById(id) as EditableChildWrapper;
            if (ecw != null)
            {
                return ecw.RealObject;
            }
            else
            {
                return ecw;
            }            
        }
        /// <summary>
        /// Indexes outside 0 to Count-1 return null instead of throwing. For example, with Count 3,
        /// index 3 returns null.
        /// </summary>
        public object GetObjectByIndex(int index)
        {
            if ((index >= 0) && (index < m_obsGroupList.Count))
            {
                return ((EditableChildWrapper)m_obsGroupList.GetObjectByIndex(index)).RealObject;
            }
            return null;
        }

        public int Count
        {
            get { return m_obsGroupList.Count; }
        }

        /// <summary>
        /// Opens the same settings flow as the "Object Settings" action, including its error
        /// handling.
        /// </summary>
        public void ShowSettingsWindow()
        {
            Settings();
        }

        public string GetSchemaFor2DView()
        {
            throw new NotImplementedException();
        }
        #endregion IPluginModel Members
    }
}

/*
 * Implements a CSLA business object for an optimization model node that holds child items keyed by
 * Guid, offers settings pages and attributed actions, and persists through the shared Persistence
 * service. Instances come from the CSLA DataPortal (create, fetch through an object cache, insert,
 * update, delete) or from the Unity factory methods, and a static constructor loads the type's
 * embedded manifest before any instance exists. Methods marked with ActionAttribute are bound into
 * an ActionList when the object is built, and again after a fetch that loads from persistence.
 * Settings are built on demand inside the shared settings store entry for this object's Id, and
 * that entry must already exist before CreateSettings runs. Child items live in m_items and answer
 * lookups such as PestParameters and Observations, while m_childObjects holds the Guids served
 * through IPluginContainer.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Backbone;
using Csla;
using System.IO;
using System.Runtime.Serialization;
using System.Reflection;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Unity;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Interface;
using System.Drawing;
using Velroren.Welnenex.AquaMod.I18n;
using System.ComponentModel;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Business.Managers;

using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Business.PEST.Gui;
using Velroren.Welnenex.AquaMod.Business.PEST;
using System.Data;
using WH.Common;

using WH.Routing;
using System.Text;
using Container = Portal.Infrastructure.Interface.Container;
namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
    [Serializable]
    public class PestOptimizationModelPlugin : BusinessBase<PestOptimizationModelPlugin>,
            IMultiModeSerialization, IPersistable, IPlugin, IIdentifiable, IModule, ISerializable,
            IListener, IMinMax, IManifest, IGeometry, ISettings, IStyleSettings, IPluginContainer,
            IPestOptimizationModel, IModel
    {
        #region Fields &  member variables

        /// <summary>
        /// The field initializer gives a fresh Guid, but the private constructor replaces it with
        /// AutoNumber.NextId(), and the deserializing constructor overwrites it with the stored
        /// value.
        /// </summary>
        private Guid m_id = Guid.NewGuid();  
        /// <summary>
        /// Ids served through the IPluginContainer members. Deserialization can leave this null
        /// when the key is missing from the stream, which is why every access goes through
        /// ChildObjects.
        /// </summary>
        private  List<Guid> m_childObjects = new List<Guid>();
        /// <summary>
        /// Child items keyed by the Id each one reports through IIdentifiable. The lookup
        /// properties further down scan these values in dictionary order.
        /// </summary>
        private Dictionary<Guid, Object> m_items = new Dictionary<Guid, Object>();
        [NonSerialized]
        PestDispatcher m_disp = PestDispatcher.Instance;
        #endregion

        #region Init & Object Authorization

        /// <summary>
        /// Stays ByValue except while Save(string) runs, when it is ByReference. The deserializing
        /// constructor reads it to decide whether fields marked SkipSerialization are restored.
        /// </summary>
        SerializationMode m_serializationMode;
        /// <summary>
        /// Starts as Guid.Empty and changes only through PESTWorkflowModelId or the deserializing
        /// constructor.
        /// </summary>
        Guid m_pestWorkflowModelId = Guid.Empty;
        Guid m_cmId;
        bool m_pestTranslation;

        /// <summary>
        /// Non-public constructor used by DataPortal.Create. It sets the serialization mode, the id
        /// and the action list before the Geometry check.
        /// </summary>
        private PestOptimizationModelPlugin()
        {
            m_serializationMode = SerializationMode.ByValue;
            m_id = AutoNumber.NextId();
            // Binds the attributed actions to this instance. DataPortal_Fetch rebinds them after
            // loading an object from persistence.
            InfrastructureInit();

            // m_manifest is already loaded by the static constructor at this point. The delegate
            // reads the Geometry property on every GetSchema call rather than copying it once
            // here.
            if (m_manifest.Properties.Contains("Geometry"))
                m_getSchema = () => { return (String)m_manifest.Properties["Geometry"]; };
        }

        /// <summary>
        /// Shared by every instance and loaded once by the static constructor. It is read by the
        /// IManifest members and by the Geometry check in the private constructor.
        /// </summary>
        [NonSerialized, NotUndoable]
        static Manifest m_manifest;

        /// <summary>
        /// Set by Register. Unregister tests it for null, so calling Unregister before Register
        /// does nothing.
        /// </summary>
        [NonSerialized, NotUndoable]
        private IMessageBus m_messageBus;

        /// <summary>
        /// Ensures CreateGeneralSettings writes the info, details and statistics defaults only on
        /// the first CreateSettings call. It is not NonSerialized, so the deserializing constructor
        /// restores it along with the other fields.
        /// </summary>
        bool m_generalSettingsCreated = false;

        [NonSerialized, NotUndoable]
        ActionList m_actionList;

        [NonSerialized, NotUndoable]
        DataObjectSettings m_dataSettings;
        /// <summary>
        /// Set only when the manifest has a Geometry property. Otherwise GetSchema returns null.
        /// </summary>
        [NonSerialized, NotUndoable]
        private Func<string> m_getSchema;
        /// <summary>
        /// Each IGeometry getter below calls its matching delegate when one is set and returns null
        /// otherwise.
        /// </summary>
        [NonSerialized, NotUndoable]
        private Func<string, double[]> m_getDouble;
        [NonSerialized, NotUndoable]
        private Func<string, int[]> m_getInteger;
        [NonSerialized, NotUndoable]
        private Func<string, string[]> m_getString;
        [NonSerialized, NotUndoable]
        private Func<string, object[]> m_getObject;
        [NonSerialized, NotUndoable]
        private Func<string, IEnumerable<IGeometry>> m_getGeometries;

        void DoShowSettings()
        {
        }

        /// <summary>
        /// MakeActionList binds this method because of its Action attribute. It takes no
        /// parameters, so it is wrapped as an ActionHandler.
        /// </summary>
        [Action(Action_Type.Settings, "Object Settings"),]
        internal void Settings()
        {
            try
            {
                // Must come first: it makes sure the store entry has its General and Operations
                // settings, templates and pages before a viewer prepares style settings on top of
                // them.
                CreateSettings();

                // Container here is the Portal.Infrastructure.Interface.Container alias from the
                // using directives, not System.ComponentModel.Container.
                IViewer activeViewer = Container.GetService<IPluginManager>().CurrentView as IViewer;
                if (activeViewer != null)
                {
                    // A viewer that is not also an IModel gives null here and gets no style
                    // settings.
                    IModel cv = activeViewer as IModel;
                    // Style settings are prepared only when the active view's model already
                    // resolves this object's id.
                    if (cv != null && cv.GetObjectById(m_id) != null)
                    {
						activeViewer.PrepareStyleSettings(this);
                    }
                }
                DoShowSettings();
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown as a localized message, and nothing is rethrown
                // to the caller.
                Logger.LogException(ex);
                Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
            }
        }

        /// <summary>
        /// Created on first use. Because the field is NonSerialized, a restored object builds a new
        /// instance the first time it needs one.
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
        /// Scans every instance method of this type, public or not, that carries ActionAttribute,
        /// and binds it to this instance. Methods named Export or ViewEditDispersionParameters are
        /// skipped even when they carry the attribute. Zero-parameter methods become ActionHandler
        /// and one-parameter methods become ActionHandler2. Any other parameter count throws, so a
        /// badly shaped Action method fails while the object is being built.
        /// </summary>
        private void MakeActionList()
        {
            m_actionList = new ActionList("PestOptimizationModelPlugin", Assembly.GetExecutingAssembly());
            foreach (MethodInfo action in typeof(PestOptimizationModelPlugin).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(mi => mi.GetCustomAttributes(typeof(ActionAttribute), false).Length > 0))
            {
                if (action.Name == "Export" || action.Name == "ViewEditDispersionParameters") continue;
                if (action.GetParameters().Length == 0)
                    m_actionList.AddAction((ActionHandler)Delegate.CreateDelegate(typeof(ActionHandler), this, action));
                else if (action.GetParameters().Length == 1)
                    m_actionList.AddAction2((ActionHandler2)Delegate.CreateDelegate(typeof(ActionHandler2), this, action));
                else
                    throw new ApplicationException(String.Format("Incorrect number of parameters in Action method - expected: 0 or 1, actual {0}", action.GetParameters().Length));
            }
        }

        /// <summary>
        /// Drops the viewer-dependent /Style branch and detaches the viewer node. Settings without
        /// a GUI template are left as they are.
        /// </summary>
        void ClearViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate t = settings.GuiTemplate;
            if (t != null)
            {
                t.RemoveNode("/Style");
                t.Viewer = null;
            }
        }


        #endregion

        #region AddRules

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

        #region Build Methods
        /// <summary>
        /// Going through DataPortal.Create runs the private constructor and DataPortal_Create, and
        /// then the fixed name, caption and description are filled in.
        /// </summary>
        public static PestOptimizationModelPlugin NewPestOptimizationModelPlugin()
        {
            PestOptimizationModelPlugin _plugin = DataPortal.Create<PestOptimizationModelPlugin>();
            _plugin.Name = "PestModel";
            _plugin.Caption = "Pest";
            _plugin.Description = "Pest";
            return _plugin;
        }

        /// <summary>
        /// Set the id of the conceptual model the optimization model belongs to
        /// </summary>
        internal void SetCmId(Guid cmId)
        {
            m_cmId = cmId;
        }

        /// <summary>
        /// The fetch is handled by DataPortal_Fetch, which copies the fields of the cached object
        /// when the id is already in ObjectsCache.
        /// </summary>
        public static PestOptimizationModelPlugin GetPestOptimizationModelPlugin(Guid id)
        {
            return DataPortal.Fetch<PestOptimizationModelPlugin>(new SingleCriteria<PestOptimizationModelPlugin, Guid>(id));
        }


        
        /// <summary>
        /// Routes to the private DataPortal_Delete, which asks Persistence to remove the stored
        /// object by id.
        /// </summary>
        public static void DeletePestOptimizationModelPlugin(Guid id)
        {
            DataPortal.Delete(new SingleCriteria<PestOptimizationModelPlugin, Guid>(id));
        }

        /// <summary>
        /// Returns the instance registered under the name PestOptimizationModelPlugin when there is
        /// one. Otherwise it resolves a new instance and applies the Eager build-up. It registers
        /// that instance under the name only when the container has a parent, so in a root
        /// container every call resolves a fresh object.
        /// </summary>
        public static PestOptimizationModelPlugin GetModelAutoFactory(IUnityContainer container)
        {
            if (container.IsRegistered<PestOptimizationModelPlugin>("PestOptimizationModelPlugin"))
                return container.Resolve<PestOptimizationModelPlugin>("PestOptimizationModelPlugin");

            PestOptimizationModelPlugin model = container.Resolve<PestOptimizationModelPlugin>();
            container.BuildUp(model, "Eager");
            if (container.Parent != null)
                container.RegisterInstance("PestOptimizationModelPlugin", model);
            return model;
        }

        public static void RegisterAutoFactory(IUnityContainer container)
        {
            // Consumers that resolve Func<PestOptimizationModelPlugin> get the named-instance
            // lookup above. The type is also registered under the name Eager, which is the name
            // BuildUp uses.
            container.RegisterInstance<Func<PestOptimizationModelPlugin>>(() => GetModelAutoFactory(container));
            container.RegisterType<PestOptimizationModelPlugin>("Eager");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Runs once, before the type is first used, so m_manifest is ready before any instance
        /// constructor reads it. A manifest whose TypeName does not match this type throws
        /// InvalidDataException, which surfaces as a TypeInitializationException and leaves the
        /// type unusable.
        /// </summary>
        static PestOptimizationModelPlugin()
        {
            using (StreamReader sr = new StreamReader(
                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                "Velroren.Welnenex.AquaMod.Business.PEST.Manifests.PestOptimizationModelPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");
                m_manifest = new Manifest(sr.BaseStream);
                if (m_manifest.TypeName != typeof(PestOptimizationModelPlugin).ToString())
                    throw new InvalidDataException(String.Format(
                        "Invalid type in manifest. Expected:{0} Actual:{1}",
                        typeof(PestOptimizationModelPlugin).ToString(), m_manifest.TypeName));
            }
        }

        #region PropertyInfo declarations

        /// <value>The value of the Id field.</value>
        [System.ComponentModel.Browsable(true)]
        public Guid Id
        {
            get
            {
                // CSLA's private-backing-field pattern. SetProperty updates m_id and raises change
                // notification when the value differs, and GetIdValue relies on this property.
                return GetProperty(IdProperty, m_id);
            }
            set
            {
                SetProperty(IdProperty, ref m_id, value);
            }
        }
        static PropertyInfo<System.Guid> IdProperty = RegisterProperty<System.Guid>(new PropertyInfo<System.Guid>("Id"));

        string m_Name;
        [Category("General")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Plugin Name")]
        public string Name
        {
            get
            {
                return GetProperty(NameProperty, m_Name);
            }
            set
            {
                SetProperty(NameProperty, ref m_Name, value);
            }
        }
        static PropertyInfo<String> NameProperty = RegisterProperty<String>(new PropertyInfo<String>("Name"));

        string m_Caption;
        [Category("General")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Caption")] 
        public string Caption
        {
            get
            {
                return GetProperty(CaptionProperty, m_Caption);
            }
            set
            {
                SetProperty(CaptionProperty, ref m_Caption, value);
            }
        }
        static PropertyInfo<String> CaptionProperty = RegisterProperty<String>(new PropertyInfo<String>("Caption"));

        string m_Description;
        [Category("General")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Description")] 
        public string Description
        {
            get
            {
                return GetProperty(DescriptionProperty, m_Description);
            }
            set
            {
                SetProperty(DescriptionProperty, ref m_Description, value);
            }
        }
        static PropertyInfo<String> DescriptionProperty = RegisterProperty<String>(new PropertyInfo<String>("Description"));


        #endregion
        #endregion

        #region Data Access
         #region DataAccess
        /// <summary>
        /// RunLocal makes the data portal run creation in the calling process instead of routing it
        /// to a remote portal.
        /// </summary>
        [RunLocal]
        protected override void DataPortal_Create()
        {
            base.DataPortal_Create();
        }

        /// <summary>
        /// Keeps the persistence input stream for this id open for the whole fetch. If ObjectsCache
        /// already holds the object, its fields are copied into this new instance and the method
        /// returns early, so rebinding actions, forcing ownership and caching are all skipped on
        /// that path. Otherwise fields load from persistence, actions are rebound, ownership is
        /// forced and this instance is cached, so a later fetch of the same id takes the copy path.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<PestOptimizationModelPlugin, Guid> criteria)
        {

            using (Container.ProjectContainer.Resolve<IPersistence>().InStream(criteria.Value))
            {
                object found = ObjectsCache.Instance().GetObjectById(criteria.Value);
                if (found != null)
                {
                    Persistence.Instance.ObjectFieldsCopy(found, this);
                    return;
                }
                Persistence.Instance.DataPortal_Fetch(criteria.Value, this, ref found);
                MakeActionList();
                Parenter.ForceOwnership(criteria.Value, this, false);
                ObjectsCache.Instance().Add(this);
            }
        }

        /// <summary>
        /// Insert and update share one path inside a single TransactionScope: Persistence writes
        /// this object, then CSLA's field manager updates the managed children.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            Persistence.Instance.DoInsertUpdate("", this, null);
            base.FieldManager.UpdateChildren(this);
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Update delegates to insert, so an existing object is written by the same
            // DoInsertUpdate call.
            this.DataPortal_Insert();
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            // Self-delete reuses the criteria-based delete with the current Id.
            DataPortal_Delete(new SingleCriteria<PestOptimizationModelPlugin, Guid>(this.Id));
        }

        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(SingleCriteria<PestOptimizationModelPlugin, Guid> criteria)
        {

            Persistence.Instance.Delete(criteria.Value);

        }
        #endregion

        #endregion

        #region Serialization
        /// <summary>
        /// Writing is handed to Persistence. The constructor below reads the values back, using
        /// each field's name as its key.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Persistence.Instance.GetObjectData(info, context, this);
        }

        /// <summary>
        /// Restores this type's instance fields by reflection, using each field's name as its
        /// SerializationInfo key. NonSerialized fields are skipped, and SkipSerialization fields
        /// are skipped unless the mode is ByValue. A SerializeAsId field holds a Guid in the stream
        /// and is rebuilt by calling a static Get method named after the field's type; for example,
        /// a field of type Foo is loaded with Foo.GetFoo(id). Any failure is wrapped in an
        /// InternalException.
        /// </summary>
        public PestOptimizationModelPlugin(
            SerializationInfo info,
            StreamingContext context)
        {
            FieldInfo[] fields = typeof(PestOptimizationModelPlugin).GetFields(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                foreach (FieldInfo fi in fields)
                {
                    Type objType = fi.FieldType;
                    String name = fi.Name;

                    if (Attribute.IsDefined(fi, typeof(NonSerializedAttribute))) continue;
                    if (Attribute.IsDefined(fi, typeof(SkipSerializationAttribute)) && m_serializationMode != SerializationMode.ByValue) continue;
                    if (!Attribute.IsDefined(fi, typeof(SerializeAsIdAttribute)))
                    {
                        Object value = null;
                        try
                        {
                            value = info.GetValue(name, objType);
                        }
                        catch (SerializationException) { }  // Eat the exception as new serialization code may request items that not exist in old serialized objects
                        // When the key is missing, value stays null and that null is stored, so a
                        // reference field absent from older data ends up null instead of keeping
                        // its initializer. For m_childObjects, the ChildObjects property handles
                        // that case.
                        fi.SetValue(this, value);
                    }
                    else
                    {
                        Guid assocId = (Guid)info.GetValue(name, typeof(Guid));
                        string assocName = objType.Name;
                        // Looks up a public method named Get followed by the field type's simple
                        // name. Invoking it with a null target requires that method to be static.
                        MethodInfo getObjMI = objType.GetMethod("Get" + assocName);
                        object[] args = { assocId };
                        object assocObj = getObjMI.Invoke(null, args);
                        fi.SetValue(this, assocObj);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InternalException(
                    InternalException.Errors.Serialize,
                    "Error on instantiating and serializing PestOptimizationModelPlugin",
                    ex);
            }
        }
        #endregion

        #region IPlugin members

        public PluginType Type
        {
            get
            {
                return PluginType.PestOptimizationModel;
            }
        }

        #endregion

        #region IPersistable Members

        /// <summary>
        /// CSLA uses this value as the object's identity, so it always follows the Id property.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }

        /// <summary>
        /// Provides custom equals test that defers to the value returned
        /// for the entity.
        /// </summary>
        /// <param name="obj">Object to compare to the entity.</param>
        /// <returns>True if they're the same.</returns>
        public override bool Equals(object obj)
        {
            return this.IsEqualTo(obj);
        }


        #endregion

        #region IListener Members

        /// <summary>
        /// Keeps the bus so that Unregister can later unsubscribe from the same event type.
        /// </summary>
        public void Register(IMessageBus message_bus)
        {
            m_messageBus = message_bus;

            m_messageBus.Subscribe(this, Event_Type.Commadless);
        }

        public void Unregister()
        {
            if (m_messageBus != null)
                m_messageBus.Unsubscribe(this, Event_Type.Commadless);
        }
        #endregion

        #region IModel Members

        public IModel Model
        {
            get
            {
                return null;
            }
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

        #endregion

        #region IControler Members

        /// <summary>
        /// Activation builds the settings, so the store must already hold an entry for this Id, or
        /// CreateSettings throws.
        /// </summary>
        public void Activate()
        {
            CreateSettings();
        }

        /// <summary>
        /// Removes the /Style branch added for a viewer, so the next RegisterExternalSettings call
        /// starts from a template without it.
        /// </summary>
        public void Deactivate()
        {
            ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);

            ClearViewerSettingsGuiTemplate(settings);

        }

        #endregion

        #region IActionable Members

        public IActionList ActionList
        {
            get
            {
                return m_actionList;
            }
        }
        #endregion

        #region ICommander Members

        public void Command(IEvent eventArg)
        {
            switch (eventArg.Type)
            {
                case Event_Type.SelectionChanged:
                    break;
            }
        }

        #endregion

        bool HasChild(object parent, Guid childId)
        {
            IPluginContainer parentContainer = parent as IPluginContainer;
            if (parentContainer != null)
            {
                foreach (Guid id in parentContainer)
                {
                    if (id == childId) return true;

                    object item = ((IModel)Container.GetService<IPluginManager>()).GetObjectById(id);
                    if (HasChild(item, childId)) return true;
                }
            }
            return false;
        }

        #region IMinMax Members

        /// <summary>
        /// The extent is fixed and does not depend on the contents: X from 1 to 1000, Y from 2 to
        /// 2000, Z from 0 to 100.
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
        /// The explicit IManifest members forward to the static manifest, so every instance reports
        /// the same values.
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

        public string GetSchema()
        {
            if (m_getSchema != null) return m_getSchema();
            return null;
        }

        public double[] GetDouble(string key)
        {
            if (m_getDouble != null) return m_getDouble(key);
            return null;
        }

        public int[] GetInteger(string key)
        {
            if (m_getInteger != null) return m_getInteger(key);
            return null;
        }

        public string[] GetString(string key)
        {
            if (m_getString != null) return m_getString(key);
            return null;
        }

        public object[] GetObject(string key)
        {
            if (m_getObject != null) return m_getObject(key);
            return null;
        }

        public IEnumerable<IGeometry> GetGeometries(string key)
        {
            if (m_getGeometries != null) return m_getGeometries(key);
            return null;
        }

        #endregion

        #region ISettings Members

        /// <summary>
        /// Ensures the base settings exist, then finds or creates the ExternalSettings entry for
        /// this view. For a Viewer view, it adds a Settings4Viewer under Style when absent,
        /// rebuilds the viewer node of the GUI template and registers the page controls. A Local
        /// view gets only the external entry.
        /// </summary>
        public void RegisterExternalSettings(Guid viewId, string viewType)
        {
            CreateSettings();
            ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            ExternalSettings external = settings.GetExternalSettings(viewId);
			if (external == null)
	        {
				external = new ExternalSettings();
				settings.SetViewer(viewId, viewType, external);
            }

            if (viewType == ViewType.Viewer.ToString())
            {
                // A null result is taken to mean the style entry is not yet registered, which is
                // the same test CreateSettings uses for its paths.
                Settings4Viewer s4v = (Settings4Viewer)external.Value["/Style"];
                if (s4v == null)
                {
                    s4v = new Settings4Viewer();
                    settings.RegisterSettings(viewId, s4v, "Style", "Viewer Dependent Settings");
                }
                InitViewerSettingsGuiTemplate(settings);
                RegisterExternalSettingsPageControls(viewId, viewType);
            }
            else if (viewType == ViewType.Local.ToString())
            {
            }
        }

        void RegisterPageControl(PageBase c, ObjectSettings objectSettings, Guid viewId)
        {
            ExternalSettings es = objectSettings.GetExternalSettings(viewId);
            c.Register(null, page =>
            {
                es.Pages[page.Path] = page;
            }
            );
        }

        public void RegisterExternalSettingsPageControls(Guid viewId, string viewType)
        {
            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);

            if (viewType == ViewType.Viewer.ToString())
            {
            }
            else if (viewType == ViewType.Local.ToString())
            {
            }
        }

        public void Update(Guid viewId)
        {
        }

        /// <summary>
        /// The explicit ISettings entry point forwards to the private CreateSettings.
        /// </summary>
        void ISettings.CreateSettings()
        {
            CreateSettings();
        }

        #endregion

        #region IPersistable Members

        /// <summary>
        /// Saves with ByReference mode, then restores ByValue, also when Save throws. MarkDirty
        /// forces the save to run even when nothing has changed. The path argument is not used.
        /// </summary>
        public bool Save(string path)
        {
            MarkDirty();
            try
            {
                m_serializationMode = SerializationMode.ByReference;
                this.Save();
            }
            catch (SerializationException sex)
            {
                throw new InternalException(
                     InternalException.Errors.Unknown,
                    "Error serializing PestOptimizationModelPlugin!",
                    sex);
            }
            finally
            {
                m_serializationMode = SerializationMode.ByValue;
            }
            return true;
        }

        #endregion        

        #region DescriptorServices

        void MakeFixedFieldDescriptors()
        {
        }
        #endregion

        #region ISettings Members

        /// <summary>
        /// Builds this object's settings inside the shared store entry for its Id; a missing entry
        /// throws ArgumentNullException. The General and Operations tables are registered only when
        /// their paths are empty, so repeated calls do not duplicate them. Default values are
        /// written once per instance, while GUI templates and property pages are refreshed on every
        /// call.
        /// </summary>
        void CreateSettings()
        {
            ObjectSettings objSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);

            if (objSettings == null)
                throw new ArgumentNullException("StoreUserInputToSettings error");

            if (objSettings.Value[StringKey.Path_General] == null)
                objSettings.RegisterSettings(new SettingsGeneral(),
                    "General", "Viewer independent settings");

            if (objSettings.Value["/Operations"] == null)
            {
                objSettings.RegisterSettings(new SettingsOperations(),
                    "Operations", "Object operations");
            }
            // Must run after registration, because CreateGeneralSettings casts the General entry
            // to PropertyTable and indexes its sub-tables.
            if (!m_generalSettingsCreated)
            {
                CreateGeneralSettings(objSettings);
                m_generalSettingsCreated = true;
            }

            InitGeneralGuiTemplates(objSettings);
            AddGeneralPropertyPages(objSettings);
        }

        /// <summary>
        /// A data-settings template is built only when none exists, so a template that already
        /// carries a viewer node is kept.
        /// </summary>
        void InitGeneralGuiTemplates(ObjectSettings objSettings)
        {
            if (DataSettings.GetDataSettingsGuiTemplate(objSettings) == null)
            {
                InitDataSettingsGuiTemplate(objSettings);
            }
        }

        /// <summary>
        /// Registers the general pages through DataSettings, then hides panel2 on the two
        /// statistics pages when they are present. A page that is missing is skipped.
        /// </summary>
        void AddGeneralPropertyPages(ObjectSettings objSettings)
        {
            DataSettings.RegisterGeneralPages(objSettings, this);

            PageGeneralStatistics statPg = (PageGeneralStatistics)objSettings.Pages[StringKey.Path_GeneralStatistics];
            if (statPg != null)
            {
                statPg.GeneralInfoPage.panel2.Visible = false;
            }

            PageGeneralStatisticsGeneral statPgG = (PageGeneralStatisticsGeneral)objSettings.Pages[StringKey.Path_GeneralStatisticsGeneral];
            if (statPgG != null)
            {
                statPgG.panel2.Visible = false;
            }
        }

        /// <summary>
        /// Fills defaults in three sub-tables of the General table. Each helper casts its path
        /// entry to PropertyTable, so those sub-tables must already exist under General.
        /// </summary>
        void CreateGeneralSettings(ObjectSettings objSettings)
        {
            PropertyTable general = (PropertyTable)objSettings.Value[StringKey.Path_General];
            CreateGeneralInfoSettings(general);
            CreateGeneralDetailsSettings(general);
            CreateGeneralStatisticsSettings(general);
        }

        void CreateGeneralStatisticsSettings(PropertyTable general)
        {
            PropertyTable statistics = (PropertyTable)general[StringKey.Path_GeneralStatistics];
            PropertyTable statRichText = (PropertyTable)statistics[StringKey.Path_GeneralStatisticsGeneral];
            // Only the Summary text of the general statistics node is set here.
            statRichText[StringKey.Summary] = "Summary";
        }

        void CreateGeneralDetailsSettings(PropertyTable general)
        {
            String path = StringKey.Path_General_Details;
            PropertyTable generalDetails = (PropertyTable)general[path];

            // Stores the project's coordinate system id as text, so the business facade and an
            // open project must be available when this runs.
            String systemDefaultCoordinate = Container.GetService<IBusinessFacade>().GetProject().CoordinateSystem.Coordinate.Id.ToString();
            generalDetails["GeoInfo"] = systemDefaultCoordinate;

            // Each counter is a dictionary keyed by source, and this object starts with a single
            // DataObject entry set to 0 in each of the three.
            generalDetails["WarningCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)generalDetails["WarningCount"]).Add("DataObject", 0);
            generalDetails["ErrorCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)generalDetails["ErrorCount"]).Add("DataObject", 0);
            generalDetails["RecordIgnoredCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)generalDetails["RecordIgnoredCount"]).Add("DataObject", 0);
        }

        void CreateGeneralInfoSettings(PropertyTable general)
        {
            PropertyTable info = (PropertyTable)general[StringKey.Path_General_Info];
            // The Name entry takes Caption, not Name, so the dialog shows the display caption.
            info["Name"] = Caption;
            info["Type"] = "PEST Optimization Model";
            info["DataSource"] = AquaModResourceManager.GetResStringNoThrow("Label_UserCreated");
            info["Description"] = Description;

            // The id is stored as text, in the Guid's default string format.
            info["Id"] = this.m_id.ToString();
        }

        /// <summary>
        /// Builds the settings tree: Info, Details and Statistics under General, with a nested
        /// General node under Statistics. Node labels come from localized resources. Any template
        /// already on the settings is replaced.
        /// </summary>
        void InitDataSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate t = new GuiTemplate();

            TNode general = t.General;
            t.Add(general, AquaModResourceManager.GetResString("DataSettings_InfoNode"), "/Info");
            t.Add(general, AquaModResourceManager.GetResString("DataSettings_DetailsNode"), "/Details");
            TNode statistics = t.Add(general, AquaModResourceManager.GetResString("DataSettings_StatisticsNode"), "/Statistics");
            t.Add(statistics, AquaModResourceManager.GetResString("DataSettings_GeneralNode"), "/General");

            settings.GuiTemplate = t;
        }

        void InitColorSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsColor settingsColor = new SettingsColor();
            settingsColor.Path = path + settingsColor.Path;
            s4v.Properties.Add(
                new PropertySpec(settingsColor.Path, settingsColor.GetType(), "Style", "Color"));
            settingsColor[StringKey.Attribute] = 0;
            settingsColor[StringKey.Category] = "Elevation";
            settingsColor[StringKey.GlobalTemplate] = false;
            settingsColor[StringKey.Stretched] = true;
            settingsColor[StringKey.NumOfClass] = 7;

            SortedList<string, ColorTemplate> templates = ServiceManager.Services.Get<RenderService>().ColorTemplates;
            int dc = (templates[settingsColor[StringKey.Category].ToString()]).NumberOfClass;
            settingsColor[StringKey.NumOfClass] = dc;
            Color[] clrBrks = new Color[dc];
            float[] flBrks = new float[dc];
            templates[settingsColor[StringKey.Category].ToString()]
                .InterpolateColors(ref flBrks, ref clrBrks, (int)settingsColor[StringKey.NumOfClass]);
            settingsColor[StringKey.ColorTable] = clrBrks;

            s4v[settingsColor.Path] = settingsColor;
        }

        void InitColorLegendSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridColorLegend legend = new SettingsGridColorLegend();
            legend.Path = path + legend.Path;
            s4v.Properties.Add(
                new PropertySpec(legend.Path, legend.GetType(), "Style", "Legend"));
            legend[StringKey.Color] = Color.White;
            legend[StringKey.Size] = 12;
            legend[StringKey.FontColor] = Color.White;
            legend[StringKey.FontSize] = 10;
            legend[StringKey.X] = 5;
            legend[StringKey.Y] = 5;
            legend[StringKey.NumOfClass] = 8;
            legend[StringKey.NumOfDecimal] = 2;

            s4v[legend.Path] = legend;
        }

        void InitIsolinesSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridIsolines isolines = new SettingsGridIsolines();
            isolines.Path = path + "/Isolines";
            s4v.Properties.Add(
                new PropertySpec(isolines.Path, isolines.GetType(), "Style", "Isolines"));

            isolines[StringKey.ShowAllOption] = false;
            isolines[StringKey.ColorOption] = ColorOption.Cutting;
            isolines[StringKey.Transparency] = 0;
            isolines[StringKey.Color] = Color.Wheat;
            isolines[StringKey.ShowActiveZone] = false;
            isolines[StringKey.ShowInCutaway] = false;
            isolines[StringKey.UseVirtualGrid] = true;
            isolines[StringKey.NumberOfContour] = 8;
            isolines[StringKey.StartValue] = 0.0;
            isolines[StringKey.AttributeName] = "#";
            isolines[StringKey.Interval] = 0.0;
            isolines[StringKey.SliceOption] = SliceOption.All;
            isolines[StringKey.SliceNumber] = 0;
            isolines[StringKey.Polylines] = Guid.Empty;
            isolines[StringKey.PolylinesName] = "";
            isolines[StringKey.LineWidth] = 1;
            isolines[StringKey.LineTypeOption] = LineSymbol.Dash;
            isolines[StringKey.Interval] = 0.0;
            isolines[StringKey.UseNumberOfContours] = true;
            isolines[StringKey.NumOfDecimal] = 2;
            isolines[StringKey.ShowLabelOption] = true;
            isolines[StringKey.FontSize] = 14;
            isolines[StringKey.FontColor] = Color.White;
            isolines[StringKey.UpperCutoffsLevel] = 0.0;
            isolines[StringKey.UseUpperCutoffs] = false;
            isolines[StringKey.LowerCutoffsLevel] = 0.0;
            isolines[StringKey.UseLowerCutoffs] = false;
			isolines[StringKey.Ax] = 0.0;
			isolines[StringKey.Ay] = 0.0;
			isolines[StringKey.Az] = 0.0;
			isolines[StringKey.Ad] = 0.0;

            s4v[isolines.Path] = isolines;
        }

        /// <summary>
        /// Creates the data template first when none exists. If a viewer node is already attached,
        /// it drops the existing /Style branch, then attaches a fresh, empty viewer node. Calling
        /// it again for another view therefore replaces the previous viewer node instead of adding
        /// a second one.
        /// </summary>
        void InitViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate t = settings.GuiTemplate;

            if (t == null)
            {
                InitDataSettingsGuiTemplate(settings);
                t = settings.GuiTemplate;
            }

            if (t.Viewer != null)
            {
                t.RemoveNode("/Style");
            }

            TNode viewer = new TNode();
            t.Viewer = viewer;
        }
        #endregion
         #region ISettings Members
          /// <summary>
          /// Re-creates the list when deserialization has left it null. Every IPluginContainer
          /// member goes through this property rather than the field.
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

        int  IPluginContainer.ItemCount
        {
            get { return ChildObjects.Count; }
        }

        IEnumerator<Guid>  IPluginContainer.GetEnumerator()
        {
 	        return ChildObjects.GetEnumerator();
        }

        /// <summary>
        /// Duplicate ids are accepted. Remove takes out only the first matching Guid and returns
        /// false when there is none.
        /// </summary>
        void  IPluginContainer.Add(Guid id)
        {
 	         ChildObjects.Add(id);
        }

        bool  IPluginContainer.Remove(Guid id)
        {
 	        return ChildObjects.Remove(id);
        }

        void  IPluginContainer.Clear()
        {
 	        ChildObjects.Clear();
        }
            
        #endregion
      #region IPestOptimizationModel Members

            /// <summary>
            /// Precondition: the item implements IIdentifiable and its Id is not already present,
            /// because Dictionary.Add throws ArgumentException on a duplicate key.
            /// </summary>
            public Guid Add(object item)
            {
                IIdentifiable obj = item as IIdentifiable;
                m_items.Add(obj.Id, item);
                return obj.Id;
            }

            /// <summary>
            /// Removing an id that is not present leaves the dictionary unchanged.
            /// </summary>
            public void Remove(Guid id)
            {
                m_items.Remove(id);
            }

            /// <summary>
            /// Throws KeyNotFoundException for any id that was not added through Add.
            /// </summary>
            public object GetObjectById(Guid id)
            {
                return m_items[id];
            }

            /// <summary>
            /// The index follows the dictionary's enumeration order, which is not guaranteed to
            /// match insertion order. An index outside 0 to Count-1 throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public object GetObjectByIndex(int index)
            {
                return m_items.ElementAt(index).Value;
            }

            public int Count
            {
                get { return m_items.Count; }
            }

            public void ShowSettingsWindow()
            {
                Settings();
            }

            /// <summary>
            /// Returns the first item implementing IPilotPoints in enumeration order, cast to
            /// IModel, or null when there is none. Such items must also implement IModel, or the
            /// cast throws.
            /// </summary>
            public IModel PilotPoints
            {
                get
                {
                    IModel o = null;
                    foreach (object obj in m_items.Values)
                    {
                        if (obj is IPilotPoints)
                        {
                            o = (IModel)obj;
                            break;
                        }
                    }
                    return o;
                }
            }

            /// <summary>
            /// Same first-match search as PilotPoints, but it matches the concrete
            /// PestParamCollectionPlugin type rather than an interface.
            /// </summary>
            public IModel PestParameters
            {
                get
                {
                    IModel o = null;
                    foreach (object obj in m_items.Values)
                    {
                        if (obj is PestParamCollectionPlugin)
                        {
                            o = (IModel)obj;
                            break;
                        }
                    }
                    return o;
                }
            }
            /// <summary>
            /// Returns the first IPestZones item, cast to IModel as in PilotPoints.
            /// </summary>
            public IModel PestZones
            {
                get
                {
                    IModel o = null;
                    foreach (object obj in m_items.Values)
                    {
                        if (obj is IPestZones)
                        {
                            o = (IModel)obj;
                            break;
                        }
                    }
                    return o;
                }
            }
            /// <summary>
            /// Returns as soon as the first ObservationsCollectionPlugin is found, rather than
            /// breaking out of the loop. The result is the same first match, or null.
            /// </summary>
            public IModel Observations
            {
                get
                {
                    foreach (object o in m_items.Values)
                    {
                        if (o is ObservationsCollectionPlugin)
                            return (IModel)o;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Empties each recognized collection plugin but keeps the plugins themselves in
            /// m_items. The checks use the concrete collection classes, so an item that only
            /// implements IPilotPoints or IPestZones is not cleared.
            /// </summary>
            public void ClearOptimizationModel()
            {
                foreach (KeyValuePair<Guid, Object> item in m_items)
                {
                    object o = item.Value;
                    if (o is ObservationsCollectionPlugin) (o as ObservationsCollectionPlugin).ClearCollection();
                    if (o is PestParamCollectionPlugin) (o as PestParamCollectionPlugin).ClearCollection();
                    if (o is PilotPointsCollectionPlugin) (o as PilotPointsCollectionPlugin).ClearCollection();
                    if (o is PestZonesCollectionPlugin) (o as PestZonesCollectionPlugin).ClearCollection();
                }
            }

            /// <summary>
            /// Maps a wizard step to a state wrapping a new control bound to this model: 1 gives
            /// PestDataControl and 2 gives PestReviewControl. Any other index throws internally, is
            /// logged and yields null, as does a failure while building a control, so callers get
            /// null rather than an exception.
            /// </summary>
            public object TranslationPestState(int index)
            {
                PestWizardState controlState = null;

                try
                {
                    switch (index)
                    {

                        case 1:
                            controlState = new PestWizardState(new PestDataControl(this));
                            break;

                        case 2:
                            controlState = new PestWizardState(new PestReviewControl(this));
                            break;
                        default:
                            throw new Exception(AquaModResourceManager.Instance().GetString("PestControllNotExist"));
                    }

                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
                return controlState;
            }


            #region IPestOptimizationModel Members

            public bool IsForPestTranslation
            {
                get
                {
                   return m_pestTranslation;
                }
                set
                {
                    m_pestTranslation = value;
                }
            }

            #endregion

            #region IPestOptimizationModel Members

            /// <summary>
            /// A non-null argument must be a LightWeightSettings, or the cast throws
            /// InvalidCastException. Each call creates a new translator.
            /// </summary>
            public object GetTranslator(object settings)
            {
                return new PestTranslator((LightWeightSettings)settings, null);
            }

            #endregion

            #region IPestOptimizationModel Members


            public Guid PESTWorkflowModelId
            {
                get
                {
                    return m_pestWorkflowModelId;
                }
                set
                {
                    m_pestWorkflowModelId = value;
                }
            }

            #endregion



            #region IPestOptimizationModel Members

            /// <summary>
            /// Asks for confirmation, then removes the associated workflow, if there is one, before
            /// the model-run node. A failure in either step is logged and shown to the user, and a
            /// workflow already removed is not restored.
            /// </summary>
            [Action(Action_Type.Delete, "Delete PEST Optimization Run")]
            internal void DeletePestRun()
            {
                try
                {
                    // Only a Yes answer goes ahead. Any other answer returns without changing
                    // anything.
                    if (Util.ShowConfirmMsg2Code("DeletePESTRun") ==
                                                                    DialogResult.Yes)
                    {
                        RemoveWorkflow();
                        RemoveThisNode();
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    Util.ShowErrorMsg(ex.Message);
                }
            }

            private void RemoveWorkflow()
            {
                Guid wfId = FindAssociatedWorkflow();
                IWorkflowManager wm = Container.ProjectContainer.Resolve<IWorkflowManager>();
                if (wfId != Guid.Empty)
                    wm.RemoveWorkflow(wfId);
            
            }

            /// <summary>
            /// Sends a delete-model-run command through the API facade as a key-value request. The
            /// request carries the command id, a fresh request key for this call, and this object's
            /// Id as the run to delete.
            /// </summary>
            private void RemoveThisNode()
            {
                IApiFacade api = Container.ProjectContainer.Resolve<IApiFacade>();
                SortedList p = new SortedList() { 
                                                  { "action", (int)CommandID.CmdDeleteModelRun },
                                                  { "requestKey", Guid.NewGuid() },
                                                  { "modelRunId", this.Id }
                                                };
                api.RequestResponse(p);
                
            
            
            }

            private Guid FindAssociatedWorkflow()
            {
                IWorkflowManager wm = Container.ProjectContainer.Resolve<IWorkflowManager>();
                IModel model = (IModel)PluginQueries.GetObjectById(PluginQueries.FindAncestor(this.Id, PluginType.Project));

                Guid[] all = wm.GetProjectWorkflows(WorkflowFilter.Owned);
                foreach (Guid id in all)
                {
                    Guid[] associated=wm.AssociatedWith(id).ToArray();
                }
                // Returns the first owned project workflow associated with this run. When none
                // matches, the result is Guid.Empty, and RemoveWorkflow then removes none.
                return (from wfId in wm.GetProjectWorkflows(WorkflowFilter.Owned) where wm.AssociatedWith(this.Id, wfId) select wfId).FirstOrDefault();

            }

            #endregion

        #endregion
    }

}

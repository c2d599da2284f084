/*
 * Keeps one project-wide collection of PEST optimization zone plugins, as a CSLA business object
 * that is also a plugin, message-bus listener, settings owner and id-based model. It stores only
 * zone ids in `m_idList` and resolves each zone through the plugin manager when it is needed.
 * `AddParamZones` creates zones for every property of a given quantity found in the current
 * conceptual model's property zones. `GetZones` hands them back filtered by parameter type.
 * `DoCommand` drops zones whose property zone was deleted. Settings pages and GUI templates are
 * built lazily through `CreateSettings`, and persistence goes through the CSLA data portal and the
 * shared `Persistence` service.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Drawing;
using Csla;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.I18n;
using Unity;
using WH.Common;
using Velroren.Welnenex.AquaMod.Business.Plugins.ConceptualModelPlugin;



namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
    /// <summary>
    /// Binary serialization uses the `ISerializable` pair further down: `GetObjectData` delegates
    /// to `Persistence`, and a reflection-driven constructor restores the fields. Every field not
    /// marked `NonSerialized` is part of the saved state, including `m_idList`, `m_cmId` and
    /// `m_generalSettingsCreated`.
    /// </summary>
    [Serializable()]
    public class PestZonesCollectionPlugin : BusinessBase<PestZonesCollectionPlugin>, IMultiModeSerialization, IPersistable, IPlugin,
        IIdentifiable, IModule, ISerializable, IListener, IMinMax, IManifest, IGeometry, ISettings, IStyleSettings,
        IPluginContainer, IPestZones, IModel
    {
        #region fields, constants

        #region Constants

        /// <summary>
        /// The initializer runs first, but the private constructor replaces this value with
        /// `AutoNumber.NextId()`. Deserialization or a fetch can overwrite it again.
        /// </summary>
        Guid m_id = Guid.NewGuid();

        /// <summary>
        /// Decides, during deserialization, whether fields marked `SkipSerialization` are read.
        /// `Save` switches it to `BaseAndWinform` only for the duration of `base.Save()` and resets
        /// it to `BaseOnly` afterwards.
        /// </summary>
        SerializationMode m_serializationMode = SerializationMode.BaseOnly;
        /// <summary>
        /// Persisted flag that makes `CreateGeneralSettings` run once per object. Because it is
        /// saved, a reloaded object does not refill the General info, details and statistics
        /// tables.
        /// </summary>
        bool m_generalSettingsCreated = false;

        #endregion

        #region NonSerialized fields

        /// <summary>
        /// Static, so one manifest is shared by every instance. It is read from the embedded
        /// resource in the static constructor, before any instance exists.
        /// </summary>
        [NonSerialized()]
        [NotUndoable]
        private static Manifest m_manifest = null;

        /// <summary>
        /// Kept only so `Unregister` can unsubscribe from the bus that `Register` subscribed to.
        /// </summary>
        [NonSerialized()]
        [NotUndoable]
        IMessageBus m_messageBus = null;

        /// <summary>
        /// Not serialized, so it is rebuilt by `InfrastructureInit` in the private constructor and
        /// by `DataPortal_Fetch` after loading.
        /// </summary>
        [NonSerialized()]
        [NotUndoable]
        ActionList m_actionList = null;

        /// <summary>
        /// Not serialized and therefore null after deserialization; the `DataSettings` property
        /// recreates it on first use.
        /// </summary>
        [NonSerialized()]
        [NotUndoable]
        Backbone.WinForms.DataObjectSettings m_dataSettings;

        /// <summary>
        /// The only geometry delegate assigned here: the private constructor sets it when the
        /// manifest carries a "Geometry" property. While a delegate is null, its `IGeometry` getter
        /// returns null.
        /// </summary>
        [NonSerialized()]
        [NotUndoable]
        private Func<string> m_getSchema = null;

        [NonSerialized()]
        [NotUndoable]
        private Func<string, double[]> m_getDouble = null;

        [NonSerialized()]
        [NotUndoable]
        private Func<string, int[]> m_getInteger = null;

        [NonSerialized()]
        [NotUndoable]
        private Func<string, string[]> m_getString = null;

        [NonSerialized()]
        [NotUndoable]
        private Func<string, object[]> m_getObject = null;

        [NonSerialized()]
        [NotUndoable]
        private Func<string, IEnumerable<IGeometry>> m_getGeometries = null;

        #endregion

        #region Fields required by Business Object

        static PropertyInfo<Guid> IdProperty = RegisterProperty<Guid>(new PropertyInfo<Guid>("Id"));

        string m_Name;
        static PropertyInfo<string> NameProperty = RegisterProperty<string>(new PropertyInfo<string>("Name"));

        string m_Caption;
        static PropertyInfo<string> CaptionProperty = RegisterProperty<string>(new PropertyInfo<string>("Caption"));

        string m_Description;
        static PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(new PropertyInfo<string>("Description"));

        #endregion

        #region Specific Fields

        /// <summary>
        /// Ids of the zone plugins owned by this collection. The zone objects themselves live in
        /// the plugin manager and are looked up by id each time. The same id can appear more than
        /// once if `Add` is called twice with it.
        /// </summary>
        private List<Guid> m_idList = new List<Guid>();
        /// <summary>
        /// Conceptual model id stamped as `ParentCM` on every zone that `AddParamZones` creates; it
        /// must be set through `SetCmId` before that call to take effect.
        /// </summary>
        private Guid m_cmId;

        #endregion

        #region NonSerialized

        /// <summary>
        /// Cached by `DoCommand` on first use. The `PluginManager` getter reads it but does not
        /// store the service it falls back to.
        /// </summary>
        [NonSerialized()]
        IPluginManager m_pluginManager;

        /// <summary>
        /// Handles `DATA_OBJECT_DELETE` by deleting every zone whose `PropertyZoneId` equals the
        /// deleted object's id and removing its id from the list. Other event types are ignored.
        /// </summary>
        private void DoCommand(IEvent eventArg)
        {
            if (m_pluginManager == null)
                m_pluginManager = Container.GetService<IPluginManager>();
            Event_Type et = eventArg.Type;
            if (et == Event_Type.DATA_OBJECT_DELETE)
            {
                Guid propId = (Guid)eventArg.GetAttribute(Event_Attr_List.DATA_OBJECT_ID);
                bool done = false;
                // The scan restarts after each removal because `RemoveAt` shifts the later
                // entries. For example, with ids [A, B, C] where A and C point at the deleted
                // property zone, pass one removes A, pass two removes C, and pass three finds
                // nothing and ends the loop.
                while (!done)
                {
                    bool found = false;
                    for (int i = 0; i < m_idList.Count; i++)
                    {
                        // An id whose object no longer resolves yields null and is skipped. Such
                        // ids stay in the list.
                        IPestZone tmpPz = (IPestZone)((IModel)PluginManager).GetObjectById(m_idList[i]);
                        if (tmpPz != null)
                        {
                            if (tmpPz.PropertyZoneId == propId)
                            {
                                // The zone plugin is deleted before its id is removed, and the
                                // `break` leaves the for loop immediately, so the stale index `i`
                                // is not used again.
                                Util.DeletePlugin(tmpPz, true);
                                m_idList.RemoveAt(i);
                                found = true;
                                break;
                            }
                        }
                    }

                    if (!found)
                        done = true;
                }
            }                   
        }
        #endregion


        #endregion
        #region Actions

        #region SettingsAction

        /// <summary>
        /// The `Action` attribute is what makes `MakeActionList` register this zero-parameter
        /// method as an `ActionHandler`.
        /// </summary>
        [Action(Action_Type.NORMAL_ACTION, "Object Settings")]
        internal void Settings()
        {
            try
            {
                CreateSettings();
                // Style settings are prepared only when the current view is an `IModel` that
                // contains this object by id. Otherwise only the general settings built by
                // `CreateSettings` exist.
                IViewer viewer = Container.GetService<IPluginManager>().CurrentView as IViewer;
                if (viewer != null)
                {
                    if (viewer is IModel && ((IModel)viewer).GetObjectById(m_id) != null)
                        viewer.PrepareStyleSettings(this);
                }
            }
            catch (Exception exc)
            {
                // Any failure is logged and shown to the user as a localized message rather than
                // rethrown.
                Logger.LogException(exc);
                Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
            }
        }

        #endregion

        #endregion

        #region Data Settings

        /// <summary>
        /// Lazily creates the helper because the backing field is not serialized and is null after
        /// deserialization.
        /// </summary>
        private Backbone.WinForms.DataObjectSettings DataSettings
        {
            get 
            {
                if (m_dataSettings == null)
                    m_dataSettings = new Backbone.WinForms.DataObjectSettings(); 
                return m_dataSettings; 
            }
        }
        #endregion

        #region Initialization

        private void InfrastructureInit()
        {
            MakeActionList();
        }

        /// <summary>
        /// Builds the action list by reflecting over instance methods (public and non-public,
        /// including inherited ones) that carry `ActionAttribute`.
        /// </summary>
        private void MakeActionList()
        {
            m_actionList = new ActionList("PestZonesCollectionPlugin", Assembly.GetExecutingAssembly());

            foreach (MethodInfo mi in typeof(PestZonesCollectionPlugin).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (mi.GetCustomAttributes(typeof(ActionAttribute), false).Length > 0)
                {
                    // Methods named "Export" or "ViewEditDispersionParameters" are never exposed
                    // as actions, even when they carry the attribute.
                    if ((mi.Name == "Export")
                        || (mi.Name == "ViewEditDispersionParameters")
                        )
                        continue;

                    // Zero-parameter methods are bound as `ActionHandler` and one-parameter
                    // methods as `ActionHandler2`. Any other arity throws, so a misdeclared action
                    // method makes construction fail.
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
                        string Msg;
                        Msg = String.Format("Incorrect number of parameters in Action method - expected: 0 or 1, actual {0}",
                        mi.GetParameters().Length);
                        throw new ApplicationException(Msg);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses `InitViewerSettingsGuiTemplate`: it drops the "/Style" node and the viewer
        /// root. A null template is left untouched.
        /// </summary>
        private void ClearViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate tmpl = settings.GuiTemplate;
            if (tmpl != null)
            {
                tmpl.RemoveNode("/Style");
                tmpl.Viewer = null;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// This is the main Id of this object
        /// </summary>
        /// <remarks>This is the actual persistant Id, NOT the key used by the ObjectCache</remarks>
        [System.ComponentModel.Browsable(true)]
        public Guid Id
        {
            get
            {
                return GetProperty(IdProperty, m_id);
            }
            set
            {
                SetProperty(IdProperty, ref m_id, value);
            }
        }

        /// <summary>
        /// Plugin name
        /// </summary>
        [System.ComponentModel.Category("General")]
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

        /// <summary>
        /// Caption
        /// </summary>
        [System.ComponentModel.Category("General")]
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

        /// <summary>
        /// Description of the collection
        /// </summary>
        [System.ComponentModel.Category("General")]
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
       
        #endregion

        #region Authorization Rules

        protected override void AddBusinessRules()
        {
            // nothing special here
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
        /// Factory method. Creates a new <see cref="PestZonesCollectionPlugin"/> collection.
        /// </summary>
        /// <returns>A reference to the created <see cref="PestZonesCollectionPlugin"/> collection.</returns>
        public static PestZonesCollectionPlugin NewPestZonesCollectionPlugin()
        {
            // Because `DataPortal_Create` is `RunLocal`, creation happens in-process. The name,
            // caption and description are then all set to the same fixed string.
            PestZonesCollectionPlugin pestZonesCollection = DataPortal.Create<PestZonesCollectionPlugin>();
            pestZonesCollection.Name = "PestZonesCollection";
            pestZonesCollection.Caption = "PestZonesCollection";
            pestZonesCollection.Description = "PestZonesCollection";
            return pestZonesCollection;
        }

        /// <summary>
        /// Factory method. Loads a <see cref="PestZonesCollectionPlugin"/> collection.
        /// </summary>
        /// <param name="id">Guid id for this object --  from persistent source.</param>
        /// <returns>A reference to the fetched <see cref="PestZonesCollectionPlugin"/> collection.</returns>
        public static PestZonesCollectionPlugin GetPestZonesCollectionPlugin(Guid id)
        {
            // The `SingleCriteria` type routes this call to the private `DataPortal_Fetch` below.
            return DataPortal.Fetch<PestZonesCollectionPlugin>(new SingleCriteria<PestZonesCollectionPlugin, Guid>(id));
        }

        /// <summary>
        /// Factory method. Deletes the <see cref="PestZonesCollectionPlugin"/> collection.
        /// </summary>
        /// <param name="id"></param>
        public static void DeletePestZonesCollectionPlugin(Guid id)
        {
            DataPortal.Delete(new SingleCriteria<PestZonesCollectionPlugin, Guid>(id));
        }

        #endregion

        #region Factory Methods for Unity.Resolve

        /// <summary>
        /// Instance field initializers run before this body, so `m_id` first receives a random Guid
        /// and is then replaced. The static constructor has already loaded `m_manifest`, which this
        /// body reads.
        /// </summary>
        private PestZonesCollectionPlugin()
        {
            // Prevent direct creation
            // This is normal for Singletons
            m_id = Velroren.Welnenex.AquaMod.Backbone.AutoNumber.NextId();
            InfrastructureInit();
            if (m_manifest.Properties.Contains("Geometry"))
            {
                // The lambda reads the manifest property on every call instead of capturing its
                // value once.
                m_getSchema = () => { return m_manifest.Properties["Geometry"] as string; };
            }
        }

        /// <summary>
        /// Loads the embedded manifest resource once per application domain and checks that it
        /// describes this type.
        /// </summary>
        static PestZonesCollectionPlugin()
        {
            using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(
                "Velroren.Welnenex.AquaMod.Business.PEST.Manifests.PestZonesCollectionPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");

                m_manifest = new Manifest(sr.BaseStream);

                // A mismatch throws `InvalidDataException` from the type initializer. The type
                // then fails to initialize and no instance can be created.
                if (m_manifest.TypeName != typeof(PestZonesCollectionPlugin).ToString())
                    throw new InvalidDataException(
                        String.Format("Invalid type in manifest. Expected:{0} Actual:{1}",
                            typeof(PestZonesCollectionPlugin).ToString(),
                            m_manifest.TypeName));
            }
        }

        /// <summary>
        /// Returns the single per-project instance when one is registered under
        /// "PestZonesCollectionPlugin". Otherwise it resolves a new one and runs the "Eager"
        /// build-up on it.
        /// </summary>
        public static PestZonesCollectionPlugin GetModelAutoFactory(IUnityContainer container)
        {
            //Create a single instance of the PEST zones collection for the project and register it
            if (container.IsRegistered<PestZonesCollectionPlugin>("PestZonesCollectionPlugin"))
            {
                return container.Resolve<PestZonesCollectionPlugin>("PestZonesCollectionPlugin");
            }
            else
            {
                PestZonesCollectionPlugin pestZonesCollection = container.Resolve<PestZonesCollectionPlugin>();
                container.BuildUp(pestZonesCollection, "Eager");
                // The new instance is registered only when the container has a parent. In a root
                // container nothing is registered, so each call resolves a fresh instance.
                if (container.Parent != null)
                    container.RegisterInstance<PestZonesCollectionPlugin>("PestZonesCollectionPlugin", pestZonesCollection);
                return pestZonesCollection;
            }
        }

        /// <summary>
        /// Registers a factory delegate that defers to `GetModelAutoFactory` with the same
        /// container, plus the named "Eager" registration used by its `BuildUp` call.
        /// </summary>
        public static void RegisterAutoFactory(IUnityContainer container)
        {
            container.RegisterInstance<Func<PestZonesCollectionPlugin>>(() => GetModelAutoFactory(container));
            container.RegisterType<PestZonesCollectionPlugin>("Eager");
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Creates a new instance through the data portal.
        /// </summary>
        [RunLocal()]
        protected override void DataPortal_Create()
        {
            // there is no deferred loading involved for this object because
            // the objects loaded are value objects and not BusinessBase objects
            // so we don't have to complicate this code
            base.DataPortal_Create();
        }

        /// <summary>
        /// Loads by id inside an open persistence stream. When the object cache already holds that
        /// id, the fields are copied from the cached object instead.
        /// </summary>
        private void DataPortal_Fetch(SingleCriteria<PestZonesCollectionPlugin, Guid> criteria)
        {
            IPersistence persistence = Container.ProjectContainer.Resolve<IPersistence>();

            using (persistence.InStream(criteria.Value))
            {
                // The ObjectCache checks to see whether we've already loaded this object - and, if so, we just
                // copy the fields from that object into ourselves rather than use the persistence layer.  We
                // invoke the copying from within the object that's being populated rather than the other, existing
                // object so that there are no special access modifiers required for private fields in the other
                // object.  (e.g. copying FROM the existing object into "this" vs. copying FROM "this" into the
                // existing object.  Same effect, but it works with the access modifiers).  We continue
                // instantiating the object normally afterwards but discard the populated one if an object was
                // already cached.
                //
                object cachedObject = ObjectsCache.Instance().GetObjectById(criteria.Value);
                // On a cache hit the method returns early, so the persisted state is not read, the
                // action list is not rebuilt and this instance is not added to the cache.
                if (cachedObject != null)
                {
                    Persistence.Instance.ObjectFieldsCopy(cachedObject, this);
                    return;
                }

                // pass everything off to the persitence layer to fetch the state from persistent storage
                Persistence.Instance.DataPortal_Fetch(criteria.Value, this, ref cachedObject);
                // The action list is not serialized, so it is rebuilt after the persisted state
                // has been loaded.
                MakeActionList();
                Parenter.ForceOwnership(criteria.Value, this, false);

                // Adding to the cache last means a later fetch of the same id takes the
                // early-return path above.
                ObjectsCache.Instance().Add(this);
            }
        }

        /// <summary>
        /// This persists an object that was either created or updated - currently no calls to this API are
        /// made from within this package because serialization to disk is handled by an external service (PluginManager)
        /// </summary>
        /// <remarks>Could be used to save module to database table to be loaded as needed.  e.g. when a PEST Module is associated
        /// with a Model, the PEST plugin is written back to a database table.</remarks>
        [TransactionalAttribute(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Insert()
        {
            string shapefilePath = "";

            // An empty path is passed because this object has no shapefile data of its own.
            Persistence.Instance.DoInsertUpdate(shapefilePath, this, null);
            // Children tracked by the CSLA field manager are saved after this object.
            base.FieldManager.UpdateChildren(this);
        }

        /// <summary>
        /// This persists an object that was created - currently no calls to this API are
        /// made from within this package because serialization to disk is handled by an external service (PluginManager)
        /// </summary>
        /// <remarks>Could be used to save module to database table to be loaded as needed.  e.g. when a PEST Module is associated
        /// with a Model, the PEST plugin is written back to a database table.</remarks>
        [TransactionalAttribute(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_Update()
        {
            // Insert and update share one code path, so a new or a changed object is written the
            // same way.
            DataPortal_Insert();
        }

        /// <summary>
        /// This "self deletes" -- (SelfDelete is not currently used in this package so can't
        /// be sure this works)
        /// </summary>
        /// <remarks>SelfDelete forces the object to delete itself immediately and then mark itself
        /// as a deleted (and IsNew == true).  <see cref="DataPortal_Delete"/></remarks>
        [TransactionalAttribute(TransactionalTypes.TransactionScope)]
        protected override void DataPortal_DeleteSelf()
        {
            // Deletes by the current `Id` through the same criteria-based path as
            // `DeletePestZonesCollectionPlugin`.
            DataPortal_Delete(new SingleCriteria<PestZonesCollectionPlugin, Guid>(Id));
        }

        /// <summary>
        /// This persists a commit for an object that has been deleted - Currently no calls to this API are
        /// made from within this package because serialization to disk is handled by an external service (PluginManager)
        /// </summary>
        [TransactionalAttribute(TransactionalTypes.TransactionScope)]
        private void DataPortal_Delete(SingleCriteria<PestZonesCollectionPlugin, Guid> criteria)
        {
            Persistence.Instance.Delete(criteria.Value);
        }
        #endregion

        #region Interface Implementations

        #region ISerializable

        /// <summary>
        /// Writing is handled entirely by the shared `Persistence` service. The constructor below
        /// only reads the `SerializationInfo` entries back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Persistence.Instance.GetObjectData(info, context, this);
        }

        // This is the special constructor.  It is called by Serializaton and will restore 
        // all of the fields 
        public PestZonesCollectionPlugin(SerializationInfo info, StreamingContext context)
        {
            // Only instance fields declared on this type are returned, because private fields of
            // the base classes are not included by `GetFields` on a derived type. Static fields
            // such as the manifest are never restored here.
            FieldInfo[] fi = typeof(PestZonesCollectionPlugin).GetFields(
                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            Type t;
            string fieldName;
            try
            {
                foreach (FieldInfo f in fi)
                {
                    t = f.FieldType;
                    fieldName = f.Name;

                    // do not load non-serialized fields; load fields with Skip attribute
                    // only when performing Base Only serialization
                    if (!Attribute.IsDefined(f, typeof(NonSerializedAttribute))
                        && (!Attribute.IsDefined(f, typeof(SkipSerializationAttribute)) ||
                            (m_serializationMode == SerializationMode.BaseOnly)))
                    {
                        // Fields marked `SerializeAsId` are rebuilt by calling a static
                        // `Get<TypeName>(Guid)` factory. For a field of type
                        // `PestZonesCollectionPlugin` that would be
                        // `GetPestZonesCollectionPlugin(id)`.
                        if (Attribute.IsDefined(f, typeof(SerializeAsIdAttribute)))
                        {
                            // get the id
                            Guid id = (Guid)info.GetValue(fieldName, typeof(Guid));
                            string name = t.Name;
                            MethodInfo mi = t.GetMethod("Get" + name);
                            object[] parameters = { id };
                            object o = mi.Invoke(null, parameters);
                            f.SetValue(this, o);
                        }
                        else
                        {
                            object tmpval = null;
                            try
                            {
                                // A missing entry throws `SerializationException`, which is
                                // swallowed. `tmpval` stays null and null is written to the field,
                                // which is why the lazy getters such as `ChildObjects` guard
                                // against null.
                                tmpval = info.GetValue(fieldName, t);
                            }
                            catch (SerializationException)
                            {
                            }
                            f.SetValue(this, tmpval);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including a missing `Get` factory method, is wrapped in an
                // `InternalException` that keeps the original exception as its inner exception.
                throw new InternalException(InternalException.Errors.Serialization_InstantiateClass, "Error on instantiating and serializing PestZonesCollectionPlugin", ex);
            }
        }

        #endregion

        #region IIdentifiable

        protected override object GetIdValue()
        {
            return Id;
        }

        #endregion

        #region Equals

        /// <summary>
        /// Equality comes from the `IsEqualTo` extension rather than from CSLA's own comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.IsEqualTo(obj);
        }

        #endregion

        #region IPlugin

        public PluginType Type
        {
            get
            {
                return PluginType.LicePest;
            }
        }

        /// <summary>
        /// Only `DATA_OBJECT_DELETE` is subscribed. Those events arrive through `Command` and are
        /// handled in `DoCommand`.
        /// </summary>
        public void Register(IMessageBus message_bus)
        {
            m_messageBus = message_bus;
            message_bus.Subscribe(this, Event_Type.DATA_OBJECT_DELETE);
        }

        /// <summary>
        /// Safe to call before `Register`, since a null bus is skipped.
        /// </summary>
        public void Unregister()
        {
            if (m_messageBus != null)
                m_messageBus.Unsubscribe(this, Event_Type.DATA_OBJECT_DELETE);
        }

        public IModel Model
        {
            get { return null; }
        }

        /// <summary>
        /// Should we serialize fields declared with the SkipSerializationAttribute?
        /// </summary>
        /// <remarks>
        /// The client library does not have visibiliy into the aqualego class library 
        /// so it passes the "BaseOnly" flag when serializing to pass information about
        /// what members to serialize.
        /// </remarks>
        public SerializationMode SerializationMode { get { return m_serializationMode; } set { m_serializationMode = value; } }

        /// <summary>
        /// Activation only builds the settings; no view-dependent style settings are created here.
        /// </summary>
        public void Activate()
        {
            CreateSettings();
        }

        /// <summary>
        /// Looks up the object settings by `m_id` and removes the viewer part of the GUI template.
        /// </summary>
        public void Deactivate()
        {
            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
            ClearViewerSettingsGuiTemplate(objectSettings);
        }

        #endregion

        #region IModule

        public IActionList ActionList
        {
            get { return m_actionList; }
        }

        #endregion

        #region IListener

        public void HandleEvent(IEvent event_arg)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Bus commands are routed to `DoCommand`, which acts only on `DATA_OBJECT_DELETE`.
        /// </summary>
        public void Command(IEvent eventArg)
        {
                DoCommand(eventArg);
        }

        private bool HasChild(object parent, Guid childId)
        {
            IPluginContainer pc = parent as IPluginContainer;
            if (pc != null)
            {
                foreach (Guid id in pc)
                {
                    if (id == childId)
                        return true;
                    object o = ((IModel)Container.GetService <IPluginManager>()).GetObjectById(id);
                    if (HasChild(o, childId))
                        return true;
                }
            }
            return false;
        }

        #endregion


        #region IMinMax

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

        #region IManifest

        /// <summary>
        /// Each `IManifest` member forwards to the shared static manifest, so every instance
        /// reports the same values.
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

        #region IGeometry

        /// <summary>
        /// Returns the manifest's "Geometry" entry when the constructor installed a reader for it,
        /// and null otherwise.
        /// </summary>
        public string GetSchema()
        {
            if (m_getSchema != null)
                return m_getSchema();
            return null;
        }

        public double[] GetDouble(string key)
        {
            if (m_getDouble != null)
                return m_getDouble(key);
            return null;
        }

        public int[] GetInteger(string key)
        {
            if (m_getInteger != null)
                return m_getInteger(key);
            return null;
        }

        public string[] GetString(string key)
        {
            if (m_getString != null)
                return m_getString(key);
            return null;
        }

        public object[] GetObject(string key)
        {
            if (m_getObject != null)
                return m_getObject(key);
            return null;
        }

        public IEnumerable<IGeometry> GetGeometries(string key)
        {
            if (m_getGeometries != null)
                return m_getGeometries(key);
            return null;
        }

        #endregion


        #region ISettings

        /// <summary>
        /// Makes sure the general settings exist, then gets or creates the external settings for
        /// this view id. Only the three-dimensional view type goes on to register style settings.
        /// </summary>
        public void RegisterExternalSettings(Guid viewId, string viewType)
        {
            CreateSettings();

            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            // A view id seen for the first time gets a new, empty `ExternalSettings` attached
            // under its view type.
            ExternalSettings es = objectSettings.GetExternalSettings(viewId);
            if (es == null)
            {
                es = new ExternalSettings();
                objectSettings.SetViewer(viewId, viewType, es);
            }

            if (viewType == ViewType.ThreeDimensional.ToString())
            {
                // create external settings for viewType if viewType has not been imported
                Settings4Viewer s4v = (Settings4Viewer)es.Value["/Style"];
                // The "/Style" settings are registered once per view. A later call with the same
                // view id finds them and keeps the existing values.
                if (s4v == null)
                {
                    s4v = new Settings4Viewer();
                    objectSettings.RegisterSettings(viewId, s4v, "Style", "Viewer Dependent Settings");
                }

                // Resets the viewer branch of the GUI template before the page controls are
                // registered for this view.
                InitViewerSettingsGuiTemplate(objectSettings);
                RegisterExternalSettingsPageControls(viewId, viewType);

            }
            else if (viewType == ViewType.Planar.ToString())
            {
            }
        }

        /// <summary>
        /// Add the settings page control to the object settings
        /// </summary>
        private void RegisterPageControl(PageBase c, ObjectSettings objectSettings, Guid viewId)
        {
            ExternalSettings es = objectSettings.GetExternalSettings(viewId);

            // register page control in ObjecctSettings external setttings
            c.Register(null, page => es.Pages[page.Path] = page);
        }

        /// <summary>
        /// Register the page controls that can't/shouldn't be serialized
        /// </summary>
        public void RegisterExternalSettingsPageControls(Guid viewId, string viewType)
        {
            ObjectSettings objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);

            if (viewType == ViewType.ThreeDimensional.ToString())
            {
                ExternalSettings es = objectSettings.GetExternalSettings(viewId);

            }
            else if (viewType == ViewType.Planar.ToString())
            {
            }
        }

        /// <summary>
        /// This is always called by the viewer when it closes (when settings are saved)
        /// </summary>
        public void Update(Guid viewId)
        {
        }

        void ISettings.CreateSettings()
        {
            CreateSettings();
        }

        #endregion


        #region IPersistable

        /// <summary>
        /// Saves this object to persistent storage 
        /// </summary>
        /// <param name="path">Root path to where shapefiles are located.</param>
        /// <returns></returns>
        public bool Save(string path)
        {
            // CSLA's `Save` skips the data portal for an object that is not dirty, so the object
            // is marked dirty to force a write on every call.
            MarkDirty();
            try
            {
                // BaseAndWinform is active only for the duration of base.Save(), so GetObjectData
                // can include the SkipSerialization fields. The mode is reset afterwards, also
                // when Save throws.
                m_serializationMode = SerializationMode.BaseAndWinform;
                // The returned object is discarded, so the caller keeps working with this
                // instance.
                base.Save();
            }
            catch (SerializationException ex)
            {
                // Only `SerializationException` is wrapped. Other exceptions from `base.Save()`
                // propagate unchanged, after the `finally` block has run.
                throw new InternalException(InternalException.Errors.Persistence_SavePlugin, "Error serializing PestZonesCollectionPlugin!", ex);
            }
            finally
            {
                m_serializationMode = SerializationMode.BaseOnly;
            }

            // Returns true whenever `base.Save()` completed without throwing.
            return true;
        }

        public bool Load(string path)
        {
            throw new NotImplementedException();
        }

        #endregion


        #endregion

        #region The Plugin's Private functions

        #region Settings

        /// <summary>
        /// Add property style category and style panel settings page
        /// Strore the properties and viewid/external settings pairs
        /// </summary>
        private void MakeFixedFieldDescriptors()
        {
        }

        /// <summary>
        /// Ensures that the settings store entry for `Id` has the General and Operations sections,
        /// filled General tables, a GUI template and registered general pages. It is called from
        /// the settings action, `Activate`, `RegisterExternalSettings` and
        /// `ISettings.CreateSettings`.
        /// </summary>
        private void CreateSettings()
        {
            ObjectSettings os = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);

            // The store entry must already exist; this method never creates it, and a missing
            // entry throws here.
            if (os == null)
                throw new ArgumentNullException("StoreUserInputToSettings error");

            // only register settings and pages once
            if (os.Value[StringKey.Path_General] == null)
            {
                // Registration depends on whether the path is present, so repeated calls do not
                // register the sections twice.
                os.RegisterSettings(new SettingsGeneral(), "General", "Viewer independent settings");
            }
            if (os.Value["/Operations"] == null)
            {
                os.RegisterSettings(new SettingsOperations(), "Operations", "Object operations");
            }
            // `SettingsGeneral` must be registered before this point, because
            // `CreateGeneralSettings` casts the nested tables that it provides.
            if (!m_generalSettingsCreated)
            {
                CreateGeneralSettings(os);
                m_generalSettingsCreated = true;
            }

            // The template and the pages are checked on every call, since they belong to the
            // settings store and not to this object's state.
            InitGeneralGuiTemplates(os);

            AddGeneralPropertyPages(os);

        }

        /// <summary>
        /// Builds the default data-settings template only when the store has none, so an existing
        /// template, including its viewer branch, is kept.
        /// </summary>
        private void InitGeneralGuiTemplates(ObjectSettings objSettings)
        {
            if (DataSettings.GetDataSettingsGuiTemplate(objSettings) == null)
                InitDataSettingsGuiTemplate(objSettings);
        }

        /// <summary>
        /// After the standard general pages are registered, `panel2` is hidden on the two
        /// statistics pages whenever they are present.
        /// </summary>
        private void AddGeneralPropertyPages(ObjectSettings objSettings)
        {
           DataSettings.RegisterGeneralPages(objSettings, this);

            // hide the broken tabs 
            PageGeneralStatistics generalstatistics = (PageGeneralStatistics)objSettings.Pages[StringKey.Path_GeneralStatistics];
            if (generalstatistics != null)
            {
                generalstatistics.GeneralInfoPage.panel2.Visible = false;
            }
            PageGeneralStatisticsGeneral generalstatisticsgeneral = (PageGeneralStatisticsGeneral)objSettings.Pages[StringKey.Path_GeneralStatisticsGeneral];
            if (generalstatisticsgeneral != null)
            {
                generalstatisticsgeneral.panel2.Visible = false;
            }
        }

        /// <summary>
        /// The order of the three calls does not matter; each fills its own sub-table of the
        /// General table.
        /// </summary>
        private void CreateGeneralSettings(ObjectSettings objSettings)
        {
            PropertyTable general = (PropertyTable)objSettings.Value[StringKey.Path_General];

            CreateGeneralInfoSettings(general);
            CreateGeneralDetailsSettings(general);
            CreateGeneralStatisticsSettings(general);
        }

        /// <summary>
        /// Assumes the nested statistics tables exist under General. A missing path gives a null
        /// table and then throws on indexing.
        /// </summary>
        private void CreateGeneralStatisticsSettings(PropertyTable general)
        {
            PropertyTable generalStatistics = (PropertyTable)general[StringKey.Path_GeneralStatistics];

            PropertyTable GeneralStatisticsGeneral = (PropertyTable)generalStatistics[StringKey.Path_GeneralStatisticsGeneral];

            GeneralStatisticsGeneral[StringKey.Summary] = "Summary";
        }

        private void CreateGeneralDetailsSettings(PropertyTable general)
        {
            PropertyTable generalDetails = (PropertyTable)general[StringKey.Path_General_Details];

            // Stores the id of the project's coordinate system as a string, read from the business
            // facade when this method runs.
            generalDetails["GeoInfo"] = Container.GetService<IBusinessFacade>().GetProject().
                CoordinateSystem.Coordinate.Id.ToString();

            // Each counter is a new dictionary that starts with a single "DataObject" entry set to
            // 0, so `Add` never meets a duplicate key here.
            generalDetails["WarningCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)generalDetails["WarningCount"]).Add("DataObject", 0);

            generalDetails["ErrorCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)generalDetails["ErrorCount"]).Add("DataObject", 0);

            generalDetails["RecordIgnoredCount"] = new Dictionary<string, int>();
            ((Dictionary<string, int>)generalDetails["RecordIgnoredCount"]).Add("DataObject", 0);
        }


        /// <summary>
        /// Caption and description are copied when this runs. Because `CreateGeneralSettings` runs
        /// once per object, a later rename does not change these entries.
        /// </summary>
        private void CreateGeneralInfoSettings(PropertyTable general)
        {
            PropertyTable p = (PropertyTable)general[Backbone.Utility.StringKey.Path_General_Info];
            // The caption, not `Name`, is shown as the name.
            p["Name"] = Caption;
            p["Type"] = "Cell Zone";

            p["DataSource"] = AquaModResourceManager.GetResStringNoThrow("Label_UserCreated");
            p["Description"] = Description;
            p["Id"] = m_id.ToString();
        }

        /// <summary>
        /// Initial the overall Gui template for this object 
        /// </summary>
        private void InitDataSettingsGuiTemplate(ObjectSettings settings)
        {
            // Builds the tree General → Info, Details, Statistics → General with localized labels,
            // and replaces any template the settings already had.
            GuiTemplate tmpl = new GuiTemplate();

            // Default settings gui
            TNode general = tmpl.General;
            tmpl.Add(general, AquaModResourceManager.GetResString("DataSettings_InfoNode"), "/Info");
            tmpl.Add(general, AquaModResourceManager.GetResString("DataSettings_DetailsNode"), "/Details");

            TNode stat = tmpl.Add(general, AquaModResourceManager.GetResString("DataSettings_StatisticsNode"), "/Statistics");
            tmpl.Add(stat, AquaModResourceManager.GetResString("DataSettings_GeneralNode"), "/General");

            settings.GuiTemplate = tmpl;
        }

        #region Zonebudget settings


        private void InitColorSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsColor colors = new SettingsColor();
            colors.Path = path + colors.Path;
            s4v.Properties.Add(new PropertySpec(colors.Path, colors.GetType(), "Style", "Color"));

            colors[StringKey.Attribute] = AttributeType.Value;
            colors[StringKey.Category] = "Elevation";
            colors[StringKey.GlobalTemplate] = false;
            colors[StringKey.Stretched] = true;
            colors[StringKey.NumOfClass] = 7;

            SortedList<string, ColorTemplate> colorTemplates = ServiceManager.Services.Get<RenderService>().ColorTemplates;

            // ajust this for stretched color templates
            int totalClasses = colorTemplates[colors[StringKey.Category].ToString()].NumberOfClass;
            colors[StringKey.NumOfClass] = totalClasses;

            Color[] colorTable = new Color[totalClasses];
            float[] positions = new float[totalClasses];
            colorTemplates[colors[StringKey.Category].ToString()].InterpolateColors(ref positions, ref colorTable, (int)(colors[StringKey.NumOfClass]));

            colors[StringKey.ColorTable] = colorTable;

            s4v[colors.Path] = colors;
        }

        private void InitColorLegendSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridColorLegend cg = new SettingsGridColorLegend();
            cg.Path = path + cg.Path;

            s4v.Properties.Add(new PropertySpec(cg.Path, cg.GetType(), "Style", "Legend"));

            cg[StringKey.Color] = Color.White;
            cg[StringKey.Size] = 12;
            cg[StringKey.FontColor] = Color.White;
            cg[StringKey.FontSize] = 10;
            cg[StringKey.X] = 5;
            cg[StringKey.Y] = 5;

            cg[StringKey.NumOfClass] = 8;
            cg[StringKey.NumOfDecimal] = 2;

            s4v[cg.Path] = cg;
        }

        private void InitIsolinesSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
        {
            SettingsGridIsolines isolines = new SettingsGridIsolines();
            isolines.Path = path + "/Isolines";

            s4v.Properties.Add(new PropertySpec(isolines.Path, isolines.GetType(), "Style", "Isolines"));

            isolines[StringKey.ShowAllOption] = false;
            isolines[StringKey.ColorOption] = ColorOption.FixedColor;
            isolines[StringKey.Transparency] = 0;
            isolines[StringKey.Color] = Color.Wheat;
            isolines[StringKey.ShowActiveZone] = false;
            isolines[StringKey.ShowInCutaway] = false;

            isolines[StringKey.UseVirtualGrid] = true;
            isolines[StringKey.NumberOfContour] = 8;
            isolines[StringKey.StartValue] = (double)0;
            isolines[StringKey.AttributeName] = "";
            isolines[StringKey.Interval] = (double)0;
            isolines[StringKey.SliceOption] = SliceOption.OrthogonalZ;
            isolines[StringKey.SliceNumber] = 0;


            isolines[StringKey.Polylines] = Guid.Empty;
            isolines[StringKey.PolylinesName] = "";


            isolines[StringKey.LineWidth] = 1;
            isolines[StringKey.LineTypeOption] = LineSymbol.Solid;
            isolines[StringKey.Interval] = (double)0; // no used
            isolines[StringKey.UseNumberOfContours] = true;
            isolines[StringKey.NumOfDecimal] = 2;

            isolines[StringKey.ShowLabelOption] = true;

            isolines[StringKey.FontSize] = 14;
            isolines[StringKey.FontColor] = Color.White;

            isolines[StringKey.UpperCutoffsLevel] = (double)0;
            isolines[StringKey.UseUpperCutoffs] = false;
            isolines[StringKey.LowerCutoffsLevel] = (double)0;
            isolines[StringKey.UseLowerCutoffs] = false;

            isolines[StringKey.Ax] = .0;
            isolines[StringKey.Ay] = .0;
            isolines[StringKey.Az] = .0;
            isolines[StringKey.Ad] = .0;

            s4v[isolines.Path] = isolines;
        }

        #endregion

        /// <summary>
        /// Initial the overall Gui template for viewer settings
        /// </summary>
        private void InitViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            // Makes sure a data template exists, drops the "/Style" node left by an earlier
            // viewer, and installs a new, empty viewer root. Repeated calls therefore never stack
            // viewer nodes.
            GuiTemplate tmpl = settings.GuiTemplate;
            if (tmpl == null)
            {
                InitDataSettingsGuiTemplate(settings);
                tmpl = settings.GuiTemplate;
            }

            if (tmpl.Viewer != null)
                tmpl.RemoveNode("/Style");

            tmpl.Viewer = new TNode();
        }

    #endregion


        #endregion
        #region IPluginContainer Members

        /// <summary>
        /// Child ids for the `IPluginContainer` contract. This list is separate from `m_idList`, so
        /// zones added through `Add` or `AddParamZones` do not show up in it.
        /// </summary>
        private List<Guid> m_childObjects = new List<Guid>();

        /// <summary>
        /// Recreates the list when it is null, which can happen after the serialization constructor
        /// met a missing entry.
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

        /// <summary>
        /// Must be called before `AddParamZones`, which copies this id into each new zone's
        /// `ParentCM`.
        /// </summary>
        internal void SetCmId(Guid cmId)
        {
            m_cmId = cmId;
        }

        /// <summary>
        /// For the current conceptual model, takes the first `Properties` object found and looks
        /// through every property zone plugin in it. A new PEST optimization zone is created for
        /// each property whose quantity id equals `parType`.
        /// </summary>
        public void AddParamZones(string parType)
        {          
            IModel model = ((IPlugin)Container.GetService<ICMManager>().CurrentCM).Model;

            Properties ppp = null;

            // Only one ppp is allowed
            for (int i = 0; i < model.Count; i++)
            {
                // The search stops at the first match, so a model with several `Properties`
                // objects uses only the first. With none, nothing is created.
                object o = model.GetObjectByIndex(i);
                if (o is Properties)
                {
                    ppp = (Properties)o;
                    break;
                }
            }

            if (ppp != null)
            {
                // enumerate all PropertyZonePlugins
                for (int i = 0; i < ((IModel)ppp).Count; i++)
                {
                    PropertyZonePlugin.PropertyZonePlugin propertyZonePlugin = ((IModel)ppp).GetObjectByIndex(i) as PropertyZonePlugin.PropertyZonePlugin;

                    // Enumerate all properties in the property sets
                    foreach (IPropertySet properties in propertyZonePlugin.Properties.Values)
                    {
                        for (int j = 0; j < properties.Count; j++)
                        {
                            IProperty prop = properties.GetProperty(j);
                            // Matches are not checked against existing zones. Calling this twice
                            // for the same `parType` creates a second set and appends its ids as
                            // well.
                            if (prop.Quantity.ID.Equals(parType))
                            {
                                // Each match creates its own plugin. Two property zones holding a
                                // matching property each, for example, give two new zones.
                                IPestZone pestZonePlugin = Container.GetService<IBusinessFacade>().
                                    InstantiatePlugin(PluginType.PEST_OPTIMIZATION_ZONE) as IPestZone;
                                pestZonePlugin.ParamType = prop.Quantity.ID;
                                pestZonePlugin.PropertyZoneId = propertyZonePlugin.Id;
                                pestZonePlugin.ParentCM = m_cmId;

                                // Only the id is kept; the zone object is reached later through
                                // the plugin manager.
                                m_idList.Add(((IIdentifiable)pestZonePlugin).Id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the zones whose `ParamType` equals `parType`, in list order, keeping only the
        /// first zone for each caption.
        /// </summary>
        public List<IPestZone> GetZones(string parType)
        {
            List<string> names = new List<string>();
            List<IPestZone> zones = new List<IPestZone>();

            foreach (Guid id in m_idList)
            {
                try
                {
                    // An id that no longer resolves leaves `pz` null, and reading its caption
                    // throws. The catch below logs this and moves on to the next id.
                    IPestZone pz = (IPestZone)((IModel)PluginManager).GetObjectById(id);
                    string name = ((IIdentifiable)pz).Caption;
                    if (pz.ParamType != parType)
                        continue;                    

                    // there still may be duplicates
                    if (names.Contains(name))
                        continue;

                    zones.Add(pz);
                    names.Add(name);
                }
                catch (Exception ex)
                {
                    // A failing zone is logged and skipped, so the method returns a possibly
                    // shorter list instead of throwing.
                    Logger.LogException(ex, "Exception in PestZoneCollection.GetZones()");
                }
            }
            return zones;
        }

        /// <summary>
        /// An `IPlugin` item is added to the plugin manager unless an object with its id is already
        /// there, and its id is then appended to `m_idList`. Any other item is not recorded.
        /// </summary>
        public Guid Add(object item)
        {
            if (item is IPlugin)
            {
                if (((IModel)PluginManager).GetObjectById(((IIdentifiable)item).Id) == null)
                {
                    ((IModel)PluginManager).Add(item);
                }
                m_idList.Add(((IIdentifiable)item).Id);
            }

            // The id is returned in both cases, so the item must be `IIdentifiable` or the cast
            // throws.
            return ((IIdentifiable)item).Id;
        }

        /// <summary>
        /// Deletes the plugin first, then removes the first occurrence of its id from the list. An
        /// id that is not listed is still passed to the delete.
        /// </summary>
        public void Remove(Guid id)
        {            
            Util.DeletePlugin(id, true);
            m_idList.Remove(id);
        }

        /// <summary>
        /// Resolves any object known to the plugin manager, not only the ids listed in this
        /// collection.
        /// </summary>
        public object GetObjectById(Guid id)
        {
            return ((IModel)PluginManager).GetObjectById(id);
        }

        /// <summary>
        /// This should not be used! (it's still a member of IModel...
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public object GetObjectByIndex(int index)
        {
            // The index addresses `m_idList`, so it must lie between 0 and `Count - 1`; otherwise
            // `List` throws `ArgumentOutOfRangeException`.
            Guid id = m_idList[index];
            return ((IModel)PluginManager).GetObjectById(id);
        }

        /// <summary>
        /// Counts listed ids, which includes duplicates and ids whose objects no longer resolve.
        /// </summary>
        public int Count
        {
            get { return m_idList.Count; }
        }

        public void ShowSettingsWindow()
        {
            Settings();
        }

        /// <summary>
        /// Deletes every listed plugin and then empties the list.
        /// </summary>
        public void ClearCollection()
        {
            foreach (Guid id in m_idList)
            {
                Util.DeletePlugin(id, true);
            }
            m_idList.Clear();
        }

        /// <summary>
        /// The setter lets a plugin manager be supplied directly. When none is set, the getter asks
        /// the container each time without caching the result.
        /// </summary>
        public Velroren.Welnenex.AquaMod.Interface.IPluginManager PluginManager 
        {
            get
            {
                if (m_pluginManager == null)
                    return Container.GetService<IPluginManager>();
                return m_pluginManager;
            }
            set
            {
                m_pluginManager = value;
            }
        }

        public string GetSchemaFor2DView()
        {
           throw new NotImplementedException();
        }
    }
}

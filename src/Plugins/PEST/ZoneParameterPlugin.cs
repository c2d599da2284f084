/*
 * Defines the CSLA business object for a zone parameter plugin: its Id, Name, Caption and
 * Description properties, its data-portal create, fetch, save and delete operations, and its
 * custom serialization. The static constructor loads the embedded manifest once per type. The
 * private constructor assigns an id, builds the action list from methods tagged with
 * ActionAttribute and may bind the schema delegate from the manifest. Fetch either copies fields
 * from a cached instance or loads through Persistence and caches itself; insert and update write
 * the same way. Deserialization fills fields by reflection, skipping NonSerialized fields and,
 * outside Normal mode, SkipSerialization fields. DoCommand takes run results in as child objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Csla;
using Unity;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using SettingsColor = Velroren.Welnenex.AquaMod.Backbone.WinForms.SettingsColor;
using Velroren.Welnenex.AquaMod.Business.Utils;
using WH.Common;
using Portal.Infrastructure.Interface;
using Container = Portal.Infrastructure.Interface.Container;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;


namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
	[System.Serializable]
    public partial class ZoneParameterPlugin : BusinessBase<ZoneParameterPlugin>
    , IMultiModeSerialization
    , IPersistable
    , IIdentifiable
    , IModule
    , ISerializable
    , IListener
    , IMinMax
    , IManifest
    , IGeometry
    , ISettings
    , IStyleSettings
    , IPluginContainer
	{

		#region Data members
		/// <summary>
		/// The NewGuid initializer runs in every constructor but is then overwritten: by
		/// AutoNumber.NextId in the private constructor, or by the stored value during
		/// deserialization.
		/// </summary>
		private System.Guid m_id = System.Guid.NewGuid();

        /// <summary>
        /// Set to File only for the duration of Save(path). The deserialization constructor checks
        /// it to decide whether SkipSerialization fields are read.
        /// </summary>
        SerializationMode m_serializationMode;
        /// <summary>
        /// Set after CreateGeneralSettings has filled the General tables, so later CreateSettings
        /// calls do not overwrite them.
        /// </summary>
        bool m_generalSettingsCreated;

        #region non serialized data members
        /// <summary>
        /// Static and shared by all instances. The static constructor loads it before any instance
        /// exists, and the private constructor and the IManifest members read it.
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        private static Backbone.Manifest m_manifest;

		/// <summary>
		/// Assigned by Register and used by Unregister.
		/// </summary>
		[NonSerialized]
		[NotUndoable]
		private IMessageBus m_messageBus;

		/// <summary>
		/// Serialized with the object. It holds the ids of child objects, such as run results that
		/// DoCommand adopts.
		/// </summary>
		private List<System.Guid> m_childObjects = new List<System.Guid>();

        /// <summary>
        /// Built by MakeActionList. Being NonSerialized, it is null after deserialization until the
        /// list is rebuilt.
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        private ActionList m_actionList;

		/// <summary>
		/// Created lazily by the DataSettings property, because it is not restored with the object.
		/// </summary>
		[NonSerialized]
		[NotUndoable]
		private DataObjectSettings m_dataSettings;

        /// <summary>
        /// Bound at construction time and never serialized. Each Get* accessor returns null when
        /// its delegate is unset.
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        private Func<string> m_getSchema;

        [NonSerialized]
        [NotUndoable]
        private Func<string, double[]> m_getDouble;

        [NonSerialized]
        [NotUndoable]
        private Func<string, int[]> m_getInteger;

        [NonSerialized]
        [NotUndoable]
        private Func<string, string[]> m_getString;

        [NonSerialized]
        [NotUndoable]
        private Func<string, object[]> m_getObject;

        [NonSerialized]
        [NotUndoable]
        private Func<string, IEnumerable<IGeometry>> m_getGeometries;
        
        #endregion

        /// <summary>
        /// These default to empty strings. An empty ParamType makes DataPluginId throw until a
        /// known type is assigned.
        /// </summary>
        private string m_paramType = string.Empty;
        private string m_transformation = string.Empty;
        private string m_tiedTo = string.Empty;
        #endregion
        
        private void DoCommand(IEvent eventArg)
        {
            // Any event type other than these two is ignored.
            switch (eventArg.Type)
            {
                case Event_Type.ModelRunResultReady:
                    var modelManager = Container.GetService<IPluginManager>();
                    var runId = (System.Guid) eventArg.AttributeList[Event_Attr_List.RUNID];
                    var runObject = modelManager.GetObjectById(runId);
                    // A result is taken only when the run exists and reports this object as its
                    // child; results of other runs are ignored.
                    if (runObject == null)
                        return;
                    if ( !((IModelRun) runObject).IsChild(Id) )
                        return;
                    // RESULTRETURNIDS maps a producer id to the ids it produced. For {Id: [a, b]},
                    // a and b are each added once, and one AddPluginObject event with this object
                    // as parent is sent per listed id, even for an id already held.
                    if (eventArg.AttributeList.Contains(Event_Attr_List.RESULTRETURNIDS))
                    {
                        var ids2SubIds = (Dictionary<Guid, List<Guid>>)eventArg.AttributeList[Event_Attr_List.RESULTRETURNIDS];
                        if (ids2SubIds.ContainsKey(Id))
                        {
                            foreach (var subId in ids2SubIds[Id])
                            {
                                if (!ChildObjects.Contains(subId))
                                    ChildObjects.Add(subId);

                                var cmdEvent = new Event(this, Event_Type.AddPluginObject);
                                cmdEvent.SetAttribute(Event_Attr_List.OBJECT_ID, subId);
                                cmdEvent.SetAttribute(Event_Attr_List.PARENT_ID, Id);

                                // Sends through the MessageBus singleton rather than the
                                // m_messageBus field, so it does not rely on Register having run.
                                MessageBus.Instance().SendEvent(cmdEvent);
                            }
                        }
                    }
                    break;
                    
                case Event_Type.DeletePluginObject:
                    var deleteId = (System.Guid) eventArg.GetAttribute(Event_Attr_List.DELETE_ID);
                    // Any deleted id is passed to Remove; List.Remove returns false and changes
                    // nothing when the id is not a direct child.
                    ChildObjects.Remove(deleteId);
                    break;
            }
        }

        /// <summary>
        /// The ActionAttribute makes MakeActionList expose this as a parameterless action. It makes
        /// sure the settings exist. It then asks the current view to prepare style settings only
        /// when that view is a model that contains this object. Any exception is logged and shown
        /// as an error message instead of being passed on.
        /// </summary>
        [Action(Action_Type.Image, "Object Settings")]
        internal void Settings()
        {
            try
            {
                CreateSettings();
                var viewer = Container.GetService<IPluginManager>().CurrentView as IViewer;
                if (viewer != null)
                {
                    var objInModel = viewer is IModel ? ((IModel) viewer).GetObjectById(m_id) : null;
                    if (objInModel != null)
                    {
                        viewer.PrepareStyleSettings(this);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                Utils.Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
            }
        }

        #region Private properties

        /// <summary>
        /// Created on first use, because the field is NonSerialized and so is null after
        /// deserialization.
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
        #endregion

        #region private methods

        private void InfrastructureInit()
		{
			// sets up the dynamic action list based on the manifest file
			MakeActionList();
		}

        /// <summary>
        /// Gathers the public and non-public instance methods marked with ActionAttribute, skipping
        /// two by name. Zero-parameter methods become ActionHandler and one-parameter methods
        /// ActionHandler2, bound to this instance; any other arity throws. CreateDelegate also
        /// throws if a signature does not fit its delegate. Each call replaces the whole list.
        /// </summary>
        private void MakeActionList()
        {
            m_actionList = new ActionList("ZoneParameterPlugin", Assembly.GetExecutingAssembly());
            var methods = typeof(ZoneParameterPlugin).GetMethods(BindingFlags.Public |
                                                                  BindingFlags.NonPublic |
                                                                  BindingFlags.Instance).Where(mi => mi.GetCustomAttributes(typeof(Backbone.ActionAttribute), false).Length != 0);
            foreach (var methodInfo in methods)
            {
                if (methodInfo.Name == "Export" || methodInfo.Name == "ViewEditDispersionParameters")
                    continue;
                if (methodInfo.GetParameters().Length == 0)
                    m_actionList.AddAction((ActionHandler) Delegate.CreateDelegate(typeof(ActionHandler), this, methodInfo));
                else if (methodInfo.GetParameters().Length == 1)
                    m_actionList.AddAction2((ActionHandler2) Delegate.CreateDelegate(typeof (ActionHandler2), this, methodInfo));
                else
                    throw new ApplicationException(string.Format("Incorrect number of parameters in Action method - expected: 0 or 1, actual {0}",
                                                                 methodInfo.GetParameters().Length));
            }
        }


        /// <summary>
        /// Undoes InitViewerSettingsGuiTemplate by removing /Style and clearing the viewer node. A
        /// null template is left as it is.
        /// </summary>
        private void ClearViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            var template = settings.GuiTemplate;
            if (template != null)
            {
                template.RemoveNode("/Style");
                template.Viewer = null;
            }
        }
        #endregion
        #region Factory Methods

        /// <summary>
        /// DataPortal.Create builds the object through the private constructor and runs
        /// DataPortal_Create locally. The Caption and Description set here later feed the Info
        /// settings.
        /// </summary>
        public static ZoneParameterPlugin NewZoneParameterPlugin()
        {
            ZoneParameterPlugin zoneParameterPlugin = Csla.DataPortal.Create<ZoneParameterPlugin>();

			// all objects CSLA must be named correctly
			zoneParameterPlugin.Name = "ZoneParameterPlugin";
			zoneParameterPlugin.Caption = "ZoneParameterPlugin";
			zoneParameterPlugin.Description = "ZoneParameterPlugin";

            return zoneParameterPlugin;
        }

        public static ZoneParameterPlugin GetZoneParameterPlugin(System.Guid id)
        {
            // Goes to DataPortal_Fetch with the id wrapped as SingleCriteria.
            return DataPortal.Fetch<ZoneParameterPlugin>(new SingleCriteria<ZoneParameterPlugin, Guid>(id));
        }
        public static void DeleteZoneParameterPlugin(System.Guid id)
        {
            // Goes to DataPortal_Delete, which removes the stored object from Persistence.
            Csla.DataPortal.Delete(new SingleCriteria<ZoneParameterPlugin, Guid>(id));
        }

        #endregion

        #region Private constructor

        /// <summary>
        /// Runs when the data portal creates an instance. The static constructor has loaded
        /// m_manifest before this runs, so m_manifest.Properties can be read here.
        /// </summary>
        private ZoneParameterPlugin()
        {
			m_serializationMode = SerializationMode.Normal;

		    m_id = AutoNumber.NextId();

			InfrastructureInit();
            // A manifest without a Geometry property leaves m_getSchema null, and GetSchema then
            // returns null.
            if (m_manifest.Properties.Contains("Geometry"))
            {
                m_getSchema = () => { return (string) m_manifest.Properties["Geometry"]; };
            }
		}

        /// <summary>
        /// Reads the embedded manifest once per type. A TypeName that differs from this class's
        /// full name throws InvalidDataException, and the runtime reports it as a
        /// TypeInitializationException on the first use of the class.
        /// </summary>
        static ZoneParameterPlugin()
        {
            using (var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Velroren.Welnenex.AquaMod.Business.PEST.Manifests.ZoneParameterPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");
                m_manifest = new Backbone.Manifest(sr.BaseStream);
                if (m_manifest.TypeName != typeof(ZoneParameterPlugin).ToString())
                {
                    throw new InvalidDataException(string.Format("Invalid type in manifest. Expected:{0} Actual:{1}",
                                                                 typeof(ZoneParameterPlugin).ToString(), m_manifest.TypeName));
                }
            }
        }

        /// <summary>
        /// Returns the instance registered under the name ZoneParameterPlugin when there is one.
        /// Otherwise it resolves a new instance and builds it up with the Eager registration. Only
        /// in a child container is that instance registered under the name, so later calls return
        /// it; in a root container each call resolves a new instance.
        /// </summary>
        public static ZoneParameterPlugin GetModelAutoFactory(IUnityContainer container)
        {
            if (container.IsRegistered<ZoneParameterPlugin>("ZoneParameterPlugin"))
            {
                return container.Resolve<ZoneParameterPlugin>("ZoneParameterPlugin");
            }
            var zoneParameterPlugin = container.Resolve<ZoneParameterPlugin>();
            container.BuildUp(zoneParameterPlugin, "Eager");
            if (container.Parent != null)
            {
                container.RegisterInstance("ZoneParameterPlugin", zoneParameterPlugin);
            }
            return zoneParameterPlugin;
        }

        public static void RegisterAutoFactory(IUnityContainer container)
        {
            // The factory captures this container, so resolving Func<ZoneParameterPlugin> always
            // goes through GetModelAutoFactory with it.
            container.RegisterInstance<Func<ZoneParameterPlugin>>(() => GetModelAutoFactory(container));
            container.RegisterType<ZoneParameterPlugin>("Eager");
        }

		#endregion

		#region private csla properties

		// csla name convention must be obeyed

		// identification properties

		private static PropertyInfo<System.Guid> IdProperty = RegisterProperty<System.Guid>(new PropertyInfo<System.Guid>("Id"));
		[Browsable(true)]
		public System.Guid Id
		{
			get
			{
				// The value comes through CSLA property management from m_id, the same field the
				// plugin methods read directly.
				return GetProperty<System.Guid>(IdProperty, m_id);
			}
			set
			{
				SetProperty<System.Guid>(IdProperty, ref m_id, value);
			}

		}


		private string m_Name;
		private static PropertyInfo<string> NameProperty = RegisterProperty<string>(new PropertyInfo<string>("Name"));
		[Category("General"), Browsable(true), Description("Plugin Name")]
		public string Name
		{
			get
			{
				return GetProperty(NameProperty, m_Name);
			}
			set
			{
				this.SetProperty(NameProperty, ref m_Name, value);
			}
		}

		private string m_Caption;
		private static PropertyInfo<string> CaptionProperty = RegisterProperty<string>(new PropertyInfo<string>("Caption"));
		[Category("General"), Browsable(true), Description("Caption")]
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

		private string m_Description;
		private static PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(new PropertyInfo<string>("Description"));
		[Category("General"), Browsable(true), Description("Description")]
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
		#endregion

		#region csla business rules and authorization
        protected override void AddBusinessRules()
        {
			// include additional Csla Business rules.
        }

        protected override void AddAuthorizationRules()
		{
			// Include Csla Authorization rules
        }

		private void AddObjectAuthorizationRules()
		{
			// Include Custom Authorization rules here. These are rules that must be tested 
			// against an actual instance of the object.

		}
		#endregion

		#region n-tier factory methods

		/***********************************************************************************
		 *	The following methods have been identified as the most common operations      * 
		 *  that will need to be performed by the client object. These methods mimic the    *
		 *	factory, DataPortal, and other methods that trigger code in the data access     *
		 *	layer. Update these methods to do as little work as necessary within the        *
		 *  client proxy object in an n-tier environment.                                   *
		 ***********************************************************************************/


		[RunLocal()]
		protected override void DataPortal_Create()
		{
            base.DataPortal_Create();
		}

		private void DataPortal_Fetch(SingleCriteria<ZoneParameterPlugin, System.Guid> criteria)
		{
			// The persistence stream for the id stays open for the whole fetch.
			using (Container.ProjectContainer.Resolve<IPersistence>().InStream(criteria.Value))
			{
				// When an object with this id is cached, its field values are copied into this
				// instance. Otherwise the fields are loaded from persistence, the action list is
				// rebuilt, ownership is set and this instance is cached, so the next fetch of the
				// same id copies from it.
				object objinCache = ObjectsCache.Instance().GetObjectById(criteria.Value);
				if (objinCache != null)
				{
					Persistence.Instance.ObjectFieldsCopy(objinCache, this);
				}
				else
				{
					object obj = null;
					Persistence.Instance.DataPortal_Fetch(criteria.Value, this, ref obj);
                    MakeActionList();
					// make sure object has its owner identified as the id in the persistence layer
					Parenter.ForceOwnership(criteria.Value, this);

					ObjectsCache.Instance().Add(this);
				}
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
            // Writes the whole object through Persistence, then lets CSLA update any child
            // objects.
            Persistence.Instance.DoInsertUpdate("", this, null);
			FieldManager.UpdateChildren(this);
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// Update and insert store the object the same way.
			DataPortal_Insert();
		}

		
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
			// Deleting itself uses the same criteria path as DeleteZoneParameterPlugin, with the
			// current Id.
			DataPortal_Delete(new SingleCriteria<ZoneParameterPlugin, Guid>(Id));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(SingleCriteria<ZoneParameterPlugin, Guid> criteria)
		{
			Persistence.Instance.Delete(criteria.Value);
		}



		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The fields written here are read back by the deserialization constructor below.
			Persistence.Instance.GetObjectData(info, context, this);
		}
		#endregion

		#region ISerializable

		// The special constructor is used to deserialize values. 
		public ZoneParameterPlugin(SerializationInfo info, StreamingContext context)
		{
			
			// GetFields does not return private fields declared in base classes, so only fields of
			// this type are restored. Static fields are excluded by the Instance flag.
			FieldInfo[] fields = typeof(ZoneParameterPlugin).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

			try
			{
				foreach (FieldInfo field in fields)
					// for all the fields ....
				{
					System.Type ft = field.FieldType;	// get field Type
					string s = field.Name;				// get field Name

					// allow the field to say that it does not want to be serialized, in which case, get out of here
					if (System.Attribute.IsDefined(field, typeof(System.NonSerializedAttribute)))
					{
						continue;
					}

					// skip if SkipSerializationAttribute is defined and this isn't the normal serialization mode
					if (Attribute.IsDefined(field, typeof(SkipSerializationAttribute)) )
					{
						if (m_serializationMode != SerializationMode.Normal)
						{
							continue;
						}
					}

					// A SerializeAsId field is stored as a Guid and rebuilt by calling a static
					// Get<TypeName>(Guid) method on the field's type: a field of type T uses
					// T.GetT(id). If the type has no such method, the call fails and the error is
					// wrapped as an InternalException below.
					if (Attribute.IsDefined(field, typeof(SerializeAsIdAttribute)) )
					{
						// get the id from the serialized value, and turn it into the value of the field
						object id = info.GetValue(s, typeof(System.Guid));
						string fieldTypeName = ft.Name;
						System.Reflection.MethodInfo getMethod = ft.GetMethod("Get" + fieldTypeName);
						object[] parameters = new object[] {id};
						object result = getMethod.Invoke(null, parameters);
						field.SetValue(this, result);
						continue;
					}

					object value = null;
					// A field missing from the stream raises SerializationException, which is
					// swallowed. The field is then set to null instead of keeping its initializer
					// value; m_childObjects, for example, becomes null.
					try
					{
						value = info.GetValue(s, ft);
					}
					catch (SerializationException )
					{

					}
					field.SetValue(this, value);

				}
			}
			catch (Exception e)
			{
				// Any other failure, including a failed SerializeAsId lookup, aborts
				// deserialization with an InternalException.
				throw new InternalException(InternalException.Errors.TaskSerializationError__s, "Error on instantiating and serializing ZoneParameterPlugin", e);
			}

		}
		#endregion

		#region Get/SetObject

        /// <summary>
        /// CSLA uses this value as the object's identity.
        /// </summary>
        protected override object GetIdValue()
        {
            return Id;
        }

        public override bool Equals(object obj)
        {
            return this.IsEqualTo(obj);
        }
     
		#endregion

    }
}

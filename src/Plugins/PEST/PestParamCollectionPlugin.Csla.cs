/*
 * CSLA half of the plugin class: it registers the CSLA properties, loads and checks an embedded
 * manifest, and routes create, fetch, update and delete through DataPortal into the shared
 * Persistence and ObjectsCache singletons. The static constructor always runs before the private
 * instance constructor, so m_manifest is loaded by the time the instance constructor reads its
 * Properties. A Unity helper resolves instances and caches them only in child containers. Binary
 * deserialization rebuilds fields by reflection, and fields marked SerializeAsId are reloaded
 * through a static getter on the field's type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Unity;

using Csla;
using CSLA = Csla;

using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;

using Portal.Infrastructure.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
	public partial class PestParamCollectionPlugin : BusinessBase<PestParamCollectionPlugin>
	{
		#region Properties for CSLA Implementation

		[System.ComponentModel.Browsable(true)]
		public Guid		Id
		{
			get { return GetProperty(IdProperty, m_id); }
			set { SetProperty(IdProperty, ref m_id, value); }
		}

		[System.ComponentModel.Category("General")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Plugin Name")]
		public string	Name
		{
			get{ return GetProperty(NameProperty, m_Name); }
			set{ SetProperty(NameProperty, ref m_Name, value); }
		}

		[System.ComponentModel.Category("General")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Caption")]
		public string	Caption
		{
			get{ return GetProperty(CaptionProperty, m_Caption); }
			set{ SetProperty(CaptionProperty, ref m_Caption, value); }
		}

		[System.ComponentModel.Category("General")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Description")]
		public string	Description
		{
			get{ return GetProperty(DescriptionProperty, m_Description); }
			set{ SetProperty(DescriptionProperty, ref m_Description, value); }
		}

		#endregion

		#region Business and Validation Rules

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

		public static PestParamCollectionPlugin NewPestParamCollectionPlugin()
		{
			PestParamCollectionPlugin list = DataPortal.Create<PestParamCollectionPlugin>();
            // Name, Caption and Description are set after DataPortal.Create returns, so they
            // override any values the create path assigned.
            list.Name = "PestParamCollection";
			list.Caption = "PestParamCollection";
            list.Description = "PestParamCollection";
			return list;
		}

		public static PestParamCollectionPlugin GetPestParamCollectionPlugin(Guid id)
		{
			return DataPortal.Fetch<PestParamCollectionPlugin>(new CSLA.SingleCriteria<PestParamCollectionPlugin, Guid>(id));
		}

		public static void DeletePestParamCollectionPlugin(Guid id)
		{
            DataPortal.Delete(new CSLA.SingleCriteria<PestParamCollectionPlugin, Guid>(id));
		}

        #endregion

        Guid m_id = Guid.NewGuid();
		List<Guid> m_childObjects = new List<Guid>();

        List<Guid> m_idList = new List<Guid>();

		#region Csla Object Persistance
		private PestParamCollectionPlugin()
		{ 
			m_serializationMode = SerializationMode.Visual;
			// Replaces the Guid.NewGuid value from the field initializer, so a newly constructed
			// object takes its id from AutoNumber.
			m_id = AutoNumber.NextId();

			InfrastructureInit();

			// The schema getter is installed only when the manifest has a "Geometry" entry;
			// otherwise GetSchema returns null. The lambda reads the manifest on every call
			// instead of copying the value once.
			if (m_manifest.Properties.Contains("Geometry"))
				m_getSchema = () => (String)m_manifest.Properties["Geometry"];
		}

		/// <summary>
		/// If the manifest type name check fails, the exception escapes a static constructor. The
		/// runtime then raises a TypeInitializationException, and the type stays unusable for the
		/// rest of the process.
		/// </summary>
		static PestParamCollectionPlugin()            
		{
			// CSLA .NET Properties for read and write access [begin]
			IdProperty = RegisterProperty<Guid>(new CSLA.PropertyInfo<Guid>("Id"));
			NameProperty = RegisterProperty<string>(new CSLA.PropertyInfo<string>("Name"));
            CaptionProperty = RegisterProperty<string>(new CSLA.PropertyInfo<string>("Caption"));
            DescriptionProperty = RegisterProperty<string>(new CSLA.PropertyInfo<string>("Description"));
            // CSLA .NET Properties for read and write access [end]

            // get manifest and check for the consistency
            using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Velroren.Welnenex.AquaMod.Business.PEST.Manifests.PestParamCollectionPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");

                m_manifest = new Manifest(sr.BaseStream);

                if (m_manifest.TypeName != typeof(PestParamCollectionPlugin).ToString())
                {
                    throw new InvalidDataException(String.Format("Invalid type in manifest. Expected:{0} Actual:{1}",
                        typeof(PestParamCollectionPlugin).ToString(), m_manifest.TypeName));
                }
            }
        }

        public static PestParamCollectionPlugin GetModelAutoFactory(IUnityContainer container)
        {
            // A named registration acts as a per-container cache, so a second call on the same
            // child container returns the same instance.
            if (container.IsRegistered<PestParamCollectionPlugin>("PestParamCollectionPlugin"))
            {
                return container.Resolve<PestParamCollectionPlugin>("PestParamCollectionPlugin");
            }

            PestParamCollectionPlugin plugin = container.Resolve<PestParamCollectionPlugin>();
            // After resolving, the named "Eager" registration from RegisterAutoFactory is used to
            // run injection on the new instance.
            container.BuildUp(plugin, "Eager");

            // The root container has no parent, so nothing is cached there, and each call on the
            // root resolves and builds a new plugin.
            if (container.Parent != null) // prevent caching in the projecs container
            {
                container.RegisterInstance("PestParamCollectionPlugin", plugin);
            }

            return plugin;
        }

        public static void RegisterAutoFactory(IUnityContainer container)
        {
            // The delegate captures the container, so every call of the registered Func goes
            // through GetModelAutoFactory and its caching rule.
            container.RegisterInstance<Func<PestParamCollectionPlugin>>(() => GetModelAutoFactory(container));
            container.RegisterType<PestParamCollectionPlugin>("Eager");
        }
		#endregion Csla

		#region Data Access

		/// <summary>
		/// Insert/Update are handled by Persistence heavy functions DataPortal_Fetch(), DataPortal_Insert() and DataPortal_Delete(), to avoid the complications of Csla Framework
		/// </summary>

		[RunLocal]
		protected override void DataPortal_Create()
		{
			base.DataPortal_Create();
		}

		private void DataPortal_Fetch(CSLA.SingleCriteria<PestParamCollectionPlugin, Guid> criteria)
		{
			// ctx is held until the using block ends, so both the cache-hit copy and the
			// persistence load run inside it.
			using (IDisposable ctx = Container.ProjectContainer.Resolve<IPersistence>().InStream(criteria.Value))
			{
				object objFromCache = ObjectsCache.Instance().GetObjectById(criteria.Value);
				if (objFromCache != null)
				{
					// On a cache hit the fields are copied and the method returns. MakeActionList,
					// ForceOwnership and cache registration are skipped for this instance.
					Persistence.Instance.ObjectFieldsCopy(objFromCache, this);

					return;
				}

				object additionalData = null;

				Persistence.Instance.DataPortal_Fetch(criteria.Value, this, ref additionalData);

				MakeActionList();

				Parenter.ForceOwnership(criteria.Value, this);

				// Adding to the cache makes the next fetch of the same id take the copy path
				// above.
				ObjectsCache.Instance().Add(this);
			}
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			Persistence.Instance.DoInsertUpdate("", this, null);
			// Children are updated only after this object has been written, within the same
			// transaction scope.
			FieldManager.UpdateChildren(this);
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			// Insert and update share one path, so a change to DataPortal_Insert affects both.
			this.DataPortal_Insert();
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_DeleteSelf()
		{
			// Deletes by the object's current Id through the same criteria-based method used by
			// the static DeletePestParamCollectionPlugin.
			DataPortal_Delete(new CSLA.SingleCriteria<PestParamCollectionPlugin, Guid>(Id));
		}

		[Transactional(TransactionalTypes.TransactionScope)]
		private void DataPortal_Delete(CSLA.SingleCriteria<PestParamCollectionPlugin, Guid> criteria)
		{
			Persistence.Instance.Delete(criteria.Value);
		}

		#endregion

		#region ISerializable binary persistence implementation
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Persistence.Instance.GetObjectData(info, context, this);
		}

		public PestParamCollectionPlugin(SerializationInfo info, StreamingContext context)
		{

            // Collects both public and non-public instance fields, so every field is visited
            // unless an attribute excludes it.
            FieldInfo[] fi = typeof(PestParamCollectionPlugin).GetFields(BindingFlags.NonPublic |
                    BindingFlags.Instance | BindingFlags.Public);

            try
            {
                // Deserialization Code:
                //   When an object is deserialized, the runtime calls the object's serialization
                //   constructor after automatically assigning its static fields and any fields that were serialized.

				foreach (FieldInfo tmpFi in fi)
                {
                    //
                    // Attempt to deserialize member using reflection method.
                    //

                    Type t = tmpFi.FieldType;
                    string memberName = tmpFi.Name;

					if (Attribute.IsDefined(tmpFi, typeof(NonSerializedAttribute)))
                        continue;
					// The mode test reads m_serializationMode as it stands during the loop. Field
					// initializers set it to Visual, and it changes only if its own field has
					// already been restored.
					if (Attribute.IsDefined(tmpFi, typeof(SkipSerializationAttribute)) && (m_serializationMode != SerializationMode.Visual))
						continue;

                    if (!Attribute.IsDefined(tmpFi, typeof(SerializeAsIdAttribute)))
                    {
                        Object obj = null;
                        try
                        {
                            // A member missing from the stream throws SerializationException,
                            // which is swallowed. SetValue then receives null, which leaves
                            // reference fields null and sets value-type fields to their defaults.
                            obj = info.GetValue(memberName, t);
                        }
                        catch (SerializationException)
                        {
                        }

                        tmpFi.SetValue(this, obj);
                    }
                    else
                    {
                        Guid objId = (Guid)info.GetValue(memberName, typeof(Guid));
                        String typeName = t.Name;
                        // For a field of type Foo, this looks up a public method named GetFoo and
                        // invokes it with no target, so it must be static and take the Guid as its
                        // only argument.
                        MethodInfo method = t.GetMethod("Get" + typeName);
                        object[] args = { objId};
                        object obj = method.Invoke(null, args);
                        tmpFi.SetValue(this, obj);
                    }
                }

            }
            catch (Exception e)
            {
				// Any failure in the loop is rethrown as a single InternalException with the
				// original as inner exception, including failures raised by the invoked getter.
				throw new InternalException(Exceptions.InternalException.Errors.PluginCollectionDeserialize, "Error on instantiating and serializing PestParamCollectionPlugin", e);
            }

		}
		#endregion

		/// <summary>
		/// CSLA uses this value for object identity, so two instances with the same Id count as the
		/// same object.
		/// </summary>
		protected override object GetIdValue()
		{
			return Id;
		}

		public override bool Equals(object obj)
		{
			return CslaEntityExensions.IsEqualTo(this, obj);
		}

		[Serializable()]
		private class Criteria
		{
			private Guid m_id;

			public Guid Id
			{
				get { return m_id; }
			}

			/// <summary>
			/// Unboxing throws InvalidCastException for a non-Guid argument and
			/// NullReferenceException for null.
			/// </summary>
			public Criteria(object id)
			{
				m_id = (Guid)id;
			}
		}
	}
}

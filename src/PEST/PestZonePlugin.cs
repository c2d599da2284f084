using Csla;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// CSLA business object for an estimation zone; most IPlugin behaviour is forwarded to the
    /// property zone named by PropertyZoneId.
    /// </summary>
    [Serializable]
    public class PestZonePlugin : BusinessBase<PestZonePlugin>, IPestZone
    {
        /// <summary>
        /// NotUndoable keeps these fields out of CSLA's undo snapshots, so cancelling an edit does
        /// not restore them.
        /// </summary>
        [NotUndoable]
        private SerializationMode m_serializationMode;
        [NotUndoable]
        private Guid m_id;

        [NotUndoable]
        private string m_name;

        [NotUndoable]
        private string m_description;
        /// <summary>
        /// Looked up on every access, with no caching; with no matching zone the cast gives null
        /// and forwarding members throw NullReferenceException.
        /// </summary>
        private PropertyZonePlugin PropertyZone
        {
            get
            {
                IModel propertyZoneManager = Container.GetService<IPluginManager>();
                return (PropertyZonePlugin)propertyZoneManager.GetObjectById(m_propertyZoneId);
            }
        }
        private string m_paramType;
        private int m_kriggin;
        private double m_max;
        private double m_min;
        private bool m_usedInOpt;
        private bool m_usedInView;
        private Guid m_propertyZoneId;
        private Guid m_cmId;

        public PestZonePlugin()
        {
            // Each new instance gets a unique id; fetch or deserialization can overwrite it.
            m_id = Guid.NewGuid();
        }

        public Guid PropertyZoneId
        {
            get { return m_propertyZoneId; }
            set { m_propertyZoneId = value; }
        }
        public string ParamType
        {
            get { return m_paramType; }
            set { m_paramType = value; }
        }

        public bool UsedInOpt
        {
            get { return m_usedInOpt; }
            set { m_usedInOpt = value; }
        }
        public void Kriggin()
        {
        }

        public double Minimum
        {
            get { return m_min; }
            set { m_min = value; }
        }
        public double Maximum
        {
            get { return m_max; }
            set { m_max = value; }
        }
        public Guid ParentCM
        {
            get { return m_cmId; }
            set { m_cmId = value; }
        }
        public bool UsedInView
        {
            get { return m_usedInView; }
            set { m_usedInView = value; }
        }
        #region IPlugin Members
        public void Deactivate()
        {
            PropertyZone.Deactivate();
        }

        public void Activate()
        {
            PropertyZone.Activate();
        }

        public IActionList ActionList
        {
            get { return PropertyZone.ActionList; }
        }

        public void HandleEvent(IEvent event_arg)
        {
            PropertyZone.HandleEvent(event_arg);
        }

        public void Command(IEvent event_arg)
        {
        }

        public PluginType Type
        {
            get { return PluginType.PEST_OPTIMIZATION_ZONE; }
        }
        #endregion

        #region IListener Members
        /// <summary>
        /// The passed bus is ignored; the subscription always goes to the MessageBus singleton for
        /// every command event.
        /// </summary>
        public void Register(IMessageBus message_bus)
        {
            MessageBus.Instance().Subscribe(this, Event_Type.CMD_ANY);
        }

        public void Unregister()
        {
            MessageBus.Instance().Unsubscribe(this, Event_Type.CMD_ANY);
        }
        #endregion
        #region IModule Members
        public IModel Model
        {
            get { return null; }
        }
        #endregion
        #region IIdentifiable
        public Guid Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// The property zone's caption takes precedence and overwrites the stored name on each
        /// read; the stored name is returned only when no zone is found.
        /// </summary>
        public string Caption
        {
            get
            {
                IIdentifiable pz = Container.GetService<IPluginManager>().GetObjectById(m_propertyZoneId) as IIdentifiable;
                if (pz != null)
                    m_name = pz.Caption;
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }
        #endregion
        #region Factory Methods

        /// <summary>
        /// Factory method. 
        /// Creates a new pest zone and marks it as new.
        /// </summary>
        /// <returns>the new pest zone</returns>
        public static PestZonePlugin NewPestZonePlugin()
        {
            return DataPortal.Create<PestZonePlugin>();
        }

        /// <summary>
        /// Factory method. 
        /// loads a new pest zone from the db
        /// </summary>        
        /// <returns>the newly loaded pest zone</returns>
        public static PestZonePlugin GetPestZonePlugin(object id)
        {
            // The id must be a Guid, or the Criteria cast throws InvalidCastException.
            return DataPortal.Fetch<PestZonePlugin>(new Criteria(id));
        }

        /// <summary>
        /// Removes a pest zone
        /// </summary>
        /// <param name="id">Parameter to be removed</param>
        public static void DeletePestZonePlugin(object id)
        {
            DataPortal.Delete(new Criteria(id));
        }
        #endregion



        #region DataAccess

        /// <summary>
        /// Id for this pest zone
        /// </summary>
        /// <returns>The id</returns>
        protected override System.Object GetIdValue()
        {
            return m_id;
        }

        /// <summary>
        ///  Creates a new PEST zone; no defaults are set
        /// </summary>
        private void DataPortal_Create(Criteria criteria)
        {  // Do nothing.
        }

        /// <summary>
        /// Loads a PEST zone from the db. 
        /// It checks first whether the data exists in the cache, otherwise it retrieves
        /// it from the persistence layer.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            try
            {
                object dataObj = null;

                // check if data exists in the global cache
                dataObj = ObjectsCache.Instance().GetObjectById(criteria.Id);
                if (dataObj != null)
                {
                    // Data exist in the global cache, just copy the fetched data
                    Persistence.Instance.ObjectFieldsCopy(dataObj, this);
                }
                else
                {
                    // Get the data from the database
                    Persistence.Instance.DataPortal_Fetch(criteria.Id, this, ref dataObj);

                    // add a copy of the data in the global cache
                    ObjectsCache.Instance().Add(this);
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the exception's stack trace to this line.
                throw ex;
            }
        }

        /// <summary>
        /// Insert a new Pest zone into the DB
        /// </summary>
        protected override void DataPortal_Insert()
        {
            // a new Pest zone is added to the DB through
            // insert/update functionality

            Persistence.Instance.DoInsertUpdate(string.Empty, this, null);
        }

        /// <summary>
        /// Updates the Pest zone
        /// </summary>
        protected override void DataPortal_Update()
        {
            Persistence.Instance.DoInsertUpdate(string.Empty, this, null);
        }


        /// <summary>
        /// Self deletion
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(m_id));
        }

        /// <summary>
        /// Deletion
        /// </summary>
        /// <param name="criteria">the criteria</param>
        private void DataPortal_Delete(Criteria criteria)
        {
            Persistence.Instance.Delete(criteria.Id);
        }

        /// <summary>
        /// Criteria class
        /// </summary>
        /// <remarks>
        /// CSLA uses serialization to serialize the criteria object into the persistence objects
        /// </remarks>
        [Serializable()]
        private class Criteria
        {
            private Guid m_id;

            public Guid Id
            {
                get { return m_id; }
            }

            public Criteria(System.Object id)
            {
                // Throws InvalidCastException for anything that is not a boxed Guid.
                m_id = (Guid)id;
            }
        }
        /// <summary>
        /// Creates a new PEST zone out of the serialization info stream.
        /// </summary>
        /// <param name="info">serialization stream</param>
        /// <param name="context">context</param>
        /// <remarks>
        /// Deserializes/creates all elements in the composition tree of a plugin
        /// </remarks>
        protected PestZonePlugin(SerializationInfo info, StreamingContext context)
        {
            Persistence.Instance.SetObjectData(info, context, this);
        }

        /// <summary>
        /// Implementation of ISerializable interface
        /// Provides the necessary persistence support for this plugin to be persisted in binary format
        /// </summary>
        /// <remarks>
        /// Serializes/saves all elements in the composition tree of a plugin
        /// </remarks>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Persistence.Instance.GetObjectData(info, context, this);
        }
        #endregion

        #region IPersistable Members
        /// <summary>
        /// IPersistable Interface Implementation.
        /// </summary>
        /// <param name="path">Defunct parameter.</param>
        /// <returns>false when the rules are broken or serialization fails</returns>
        public bool Save(string path)
        {
            // this is necessary to enforce the outcome of the Check Rules command
            // depending on error or not, the plugin is either dirty or not
            MarkDirty();

            try
            {
                // first, check for broken rules (error is thrown if there are some)
                ValidationRules.CheckRules();

                // The mode tells persistence to write both plugin and domain objects; it is reset
                // afterwards, also after an exception.
                SerializationMode = SerializationMode.PlugInAndDomainObjects;

                base.Save();
            }
            catch (SerializationException)
            {
                // IN THE EVENT OF AN ERROR THEN THIS OBJECT +                 
                // ALL CHILD OBJECTS REMAINS DIRTY
                return false;
            }
            catch (Csla.Validation.ValidationException)
            {
                // this object remains dirty
                return false;
            }
            finally
            {
                SerializationMode = AquaMod.Interface.SerializationMode.Undefined;
            }
    
            return true;
        }

        /// <summary>
        /// IPersistable Interface Implementation. Not used. Use GetPestZonePlugin(id) method.
        /// </summary>
        /// <param name="path">Defunct parameter.</param>
        /// <returns>always true</returns>
        public bool Load(string path)
        {
            // Does nothing; loading goes through GetPestZonePlugin(id).
            return true;
        }
        #endregion
        #region IMultiModeSerialization
        /// <summary>
        /// Indicates the Serialization mode currently in use. 
        /// </summary>
        public SerializationMode SerializationMode
        {
            get { return m_serializationMode; }
            set { m_serializationMode = value; }
        }
        #endregion

        public string GetSchema()
        {
            return PropertyZone.GetSchema();
        }

        public string GetSchemaFor2DView()
        {
            throw new NotImplementedException();
        }

        public double[] GetDouble(string key)
        {
            return PropertyZone.GetDouble(key);
        }

        public int[] GetInteger(string key)
        {
            return PropertyZone.GetInteger(key);
        }

        public string[] GetString(string key)
        {
            return PropertyZone.GetString(key);
        }

        public object[] GetObject(string key)
        {
            return PropertyZone.GetObject(key);
        }

        public IEnumerable<IGeometry> GetGeometries(string key)
        {
            return PropertyZone.GetGeometries(key);
        }
        public override string ToString()
        {
            return Caption;
        }
    }

}

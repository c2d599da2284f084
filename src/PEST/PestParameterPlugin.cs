/*
 * Represents one PEST optimization parameter, identified by its type string m_type, inside a
 * conceptual model whose id is m_cmId. Most lookups resolve that model through a service from
 * Container and scan it for an IPestOptimizationModel, then read zones or pilot points filtered by
 * the type. Pilot points made in memory, by gap infilling or through AddPoints, wait in
 * m_generatedPilotPoints. Until they are saved they are added to what PilotPoints() returns.
 * SaveGeneratedPilotPoint moves them into the optimization model and raises an event for each, and
 * CleanGeneratedPilotPoints drops them. Each change to that list resets the
 * m_pestParametersPilotPoints cache, and the object is stored through the CSLA DataPortal methods
 * and the Persistence singleton.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Csla;
using Csla.Validation;

using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.GeoCalc;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Portal.Infrastructure.Interface;
using WH.Common;
using System.Collections.Generic;


namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    /// <summary>
    /// Model returns this object itself, so Add, Remove, GetObjectById, GetObjectByIndex and Count
    /// act as a list view of the model's pilot points that define this parameter's type.
    /// </summary>
    [Serializable]
    public class PestParameterPlugin:BusinessBase<PestParameterPlugin>,
        IPestParameter, IPlugin, IIdentifiable, IModule, IListener, IPersistable,
        ISerializable, IMultiModeSerialization, IModel
    {
        #region Criteria and Denominations
        /// <summary>
        /// Carries the parameter id to the DataPortal, which picks the matching private
        /// DataPortal_Fetch or DataPortal_Delete overload by this type.
        /// </summary>
        [Serializable]
        private class Criteria
        {
            #region Fields and Properties

            private Guid m_id;

            /// <summary>
            /// Gets the Id of the PestParameter
            /// </summary>
            public Guid Id
            {
                get
                {
                    return m_id;
                }
            }

            #endregion

            #region Constructors
            /// <summary>
            /// Constructs a new Criteria to be passed to the DataPortal.
            /// </summary>
            /// <param name="id">The id of the PestParameter</param>
            public Criteria(object id)
            {
                // Unboxing cast: an id that is not a boxed Guid throws InvalidCastException here,
                // before any data access starts.
                m_id = (Guid)id;
            }
            #endregion
        }

        /// <summary>
        /// Save sets this to MainModel for the length of the save and then puts it back to
        /// Reference; Persistence reads it through the SerializationMode property.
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
        /// The key for every filter in this class: it is matched against property quantity ids in
        /// AddParamZone, passed to GetZones, GetPilotPoints and IsParamDefined, and returned by
        /// ToString.
        /// </summary>
        private string m_type;//parameter type

        /// <summary>
        /// Rebuilt by MakeActionList in the constructor and again after a fetch, so its handler
        /// always targets this instance.
        /// </summary>
        private ActionList m_actionList;

        private bool m_usedInOpt;

        [NotUndoable]
        private string m_transformation;
        [NotUndoable]
        private bool m_regularization = true;
        /// <summary>
        /// Holds whatever was assigned through IsTiedTo; no code in this class reads it.
        /// </summary>
        [NotUndoable]
        private IPestParameter m_isTied;
        /// <summary>
        /// Id of the owning conceptual model; every lookup that scans for the optimization model
        /// starts from this id, so it must be set through ParentCM before those members are used.
        /// </summary>
        private Guid m_cmId;

        /// <summary>
        /// Lazily filled by PestParametersPilotPoints; null means stale. It is not serialized, so
        /// it is rebuilt on first read after deserialization.
        /// </summary>
        [NonSerialized]
        private List<ParametersPilotPoint> m_pestParametersPilotPoints;

        /// <summary>
        /// Set only by Register; GeneratePilotPoints sends through it, so Register has to run
        /// before that action is invoked.
        /// </summary>
        [NotUndoable]
        [NonSerialized]
        private IMessageBus m_messageBus = null;

        /// <summary>
        /// Resolved from Container on first use by each member that needs it, then reused.
        /// </summary>
        [NonSerialized]
        private IPluginManager m_plgManager = null;
        /// <summary>
        /// Pilot points that exist only in memory. PilotPoints() appends them to the stored ones,
        /// and SaveGeneratedPilotPoint moves them into the optimization model and empties this
        /// list.
        /// </summary>
        [NonSerialized]
        private List<IPilotPoint> m_generatedPilotPoints = new List<IPilotPoint>();

        #endregion

        #region Actions
        /// <summary>
        /// Does no generation itself: it only sends a GENERATE_PILOT_POINTS event with this
        /// parameter's id through the bus stored by Register, and the event's subscribers do the
        /// work.
        /// </summary>
        [Action(Action_Type.ACTION_GENERATE_PILOT_POINT, "Generate PilotPoints for zones")]
        internal void GeneratePilotPoints()
        {
            IEvent event_arg = new Event(this, Event_Type.GENERATE_PILOT_POINTS);
            event_arg.SetAttribute(Event_Attr_List.ATTR_PEST_PARAMETER_ID, m_id);

            m_messageBus.SendEvent(event_arg);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// type of the parameter
        /// </summary>
        public string ParamType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        /// <summary>
        /// transformation of the parameter
        /// </summary>
        public string  Transformation
        {
            get { return m_transformation; }
            set { m_transformation=value; }
        }
        
        /// <summary>
        /// Regularization of the parameter
        /// </summary>
        public bool  Regularization
        {
            get { return m_regularization; }
            set { m_regularization = value; }
        }
        
        /// <summary>
        /// Tied to another parameter
        /// </summary>
        public IPestParameter IsTiedTo
        {
            get { return m_isTied; }
            set { m_isTied = value; }
        }

        /// <summary>
        /// Indicates if the paramter is for PEST use
        /// </summary>
        public bool IsForPEST
        {
            get { return m_usedInOpt; }
            set { m_usedInOpt = value; }
        }

        #endregion

        #region IPestParameter Members

        /// <summary>
        /// Resolves the model through ICMManager, while the pilot point members use IPluginManager.
        /// It takes the first IPestOptimizationModel found in the model and returns its zones of
        /// this parameter's type.
        /// </summary>
        public List<IPestZone> Zones()
        {
            IPlugin plugin = (IPlugin)Container.GetService<ICMManager>().GetObjectById(m_cmId);
            IModel model = plugin.Model;
            IPestOptimizationModel pestOptimizationPlugin = null;
            for (int i = 0; i < model.Count; i++)
            {
                object plg = model.GetObjectByIndex(i);
                if (plg is IPestOptimizationModel)
                {
                    pestOptimizationPlugin = (IPestOptimizationModel)plg;
                    break;
                }
            }
            return ((IPestZones)pestOptimizationPlugin.PestZones).GetZones(m_type);
        }

        /// <summary>
        /// Returns the stored pilot points of this type followed by the unsaved generated ones. For
        /// example, 3 stored and 2 generated give a list of 5.
        /// </summary>
        public List<IPilotPoint> PilotPoints()
        {
            List<IPilotPoint> ppps;
            if (m_plgManager == null)
                m_plgManager = Container.GetService<IPluginManager>();

            // When the model id does not resolve to a plugin, the result holds only the generated
            // points.
            IPlugin plugin = m_plgManager.GetObjectById(m_cmId) as IPlugin;
            if (plugin != null)
            {
                IModel model = plugin.Model;
                IPestOptimizationModel pestOptimizationPlugin = null;
                for (int i = 0; i < model.Count; i++)
                {
                    object plg = model.GetObjectByIndex(i);
                    if (plg is IPestOptimizationModel)
                    {
                        pestOptimizationPlugin = (IPestOptimizationModel)plg;
                        break;
                    }
                }
                ppps = ((IPilotPoints)pestOptimizationPlugin.PilotPoints).GetPilotPoints(m_type);
            }
            else
            {
                ppps = new List<IPilotPoint>();
            }

            // Clearing the cache here makes PestParametersPilotPoints rebuild from a list that
            // includes the generated points.
            if (m_generatedPilotPoints != null && m_generatedPilotPoints.Count > 0)
            {
                ppps.AddRange(m_generatedPilotPoints);
                m_pestParametersPilotPoints = null;
            }

            return ppps;
        }

        /// <summary>
        /// Wraps each pilot point in a ParametersPilotPoint once and keeps the result until one of
        /// the members that change pilot points resets it.
        /// </summary>
        internal List<ParametersPilotPoint> PestParametersPilotPoints
        {
            get
            {
                if (m_pestParametersPilotPoints == null)
                {
                    // PilotPoints() clears the cache when generated points exist, so it is read
                    // before the new list is set.
                    List<IPilotPoint> pilotPoints = PilotPoints();
                    m_pestParametersPilotPoints = new List<ParametersPilotPoint>();
                    // The foreach casts each element to PilotPointPlugin, so any other IPilotPoint
                    // in the list throws InvalidCastException.
                    foreach (PilotPointPlugin ppp in pilotPoints)
                    {
                        m_pestParametersPilotPoints.Add(new ParametersPilotPoint(ppp));
                    }
                }
                return m_pestParametersPilotPoints;
            }
        }

        /// <summary>
        /// The guid of the CM containing this PestParameterPlugin
        /// </summary>
        public Guid ParentCM
        {
            get
            {
                return m_cmId;
            }
            set
            {
                m_cmId = value;
            }
        }

        /// <summary>
        /// Check IPestParameter's definition.
        /// </summary>
        /// <param name="zone"></param>
        public void AddParamZone(IPropertyZone zone)
        {
            // Each property in each property set of the zone whose quantity id equals this
            // parameter's type produces a new PEST zone. The zone is linked to the property zone
            // and the model and added to the first optimization model found. Two matching
            // properties give two zones, and when no optimization model exists the new zone is
            // dropped.
            PropertyZonePlugin zonePlg = (PropertyZonePlugin)zone;
            foreach (IPropertySet propertySet in zonePlg.Properties.Values)
            {
                for (int i = 0; i < propertySet.Count; i++)
                {
                    IProperty prop = propertySet.GetProperty(i);
                    if (prop.Quantity.ID.Equals(m_type))
                    {
                        IPestZone pestZone
                            = Container.GetService<IBusinessFacade>().InstantiatePlugin(PluginType.PEST_OPTIMIZATION_ZONE)
                            as IPestZone;
                        pestZone.ParamType = prop.Quantity.ID;
                        pestZone.PropertyZoneId = zonePlg.Id;
                        pestZone.ParentCM = m_cmId;
                        IModel model = ((IPlugin)Container.GetService<ICMManager>().GetObjectById(m_cmId)).Model;
                        IPestOptimizationModel pestOptimizationModel = null;
                        for (int j = 0; j < model.Count; j++)
                        {
                            object plg = model.GetObjectByIndex(j);
                            if (plg is IPestOptimizationModel)
                            {
                                pestOptimizationModel = (IPestOptimizationModel)plg;
                                break;
                            }
                        }
                        if (pestOptimizationModel != null)
                        {
                            pestOptimizationModel.PestZones.Add(pestZone);
                        }
                    }
                }
            }
        }

        #endregion

        #region IPilotPoints Members

        /// <summary>
        /// Accepts only objects that are both IIdentifiable and IPilotPoint; anything else returns
        /// Guid.Empty and changes nothing.
        /// </summary>
        public Guid Add(object item)
        {
            Guid retId = Guid.Empty;
            
            if (item is IIdentifiable && item is IPilotPoint)
            {
                if (m_plgManager == null)
                {
                    m_plgManager = Container.GetService<IPluginManager>();
                }

                IPlugin plugin = m_plgManager.GetObjectById(m_cmId) as IPlugin;
                IModel model = plugin.Model;
                // Unlike the other scans this loop does not stop at the first match: each
                // optimization model in the model receives the item, and the id from the last one
                // is returned.
                for (int i = 0; i < model.Count; i++)
                {
                    object plg = model.GetObjectByIndex(i);
                    if (plg is IPestOptimizationModel)
                    {
                        retId = ((IPestOptimizationModel)plg).PilotPoints.Add(item);
                    }
                }
                
                m_pestParametersPilotPoints = null;
            }
            return retId;
        }

        /// <summary>
        /// Removes the id from the pilot point list of each optimization model in the model, not
        /// only the first one.
        /// </summary>
        public void Remove(Guid id)
        {
            if (m_plgManager == null)
            {
                m_plgManager = Container.GetService<IPluginManager>();
            }
            IPlugin plugin = m_plgManager.GetObjectById(m_cmId) as IPlugin;
            IModel model = plugin.Model;
            for (int i = 0; i < model.Count; i++)
            {
                object plg = model.GetObjectByIndex(i);
                if (plg is IPestOptimizationModel)
                {
                    ((IPestOptimizationModel)plg).PilotPoints.Remove(id);
                }
            }
        }

        /// <summary>
        /// Looks the id up across all plugins, not only within this model, and returns the object
        /// only when it is a pilot point that defines this parameter's type; otherwise null.
        /// </summary>
        public Object GetObjectById(Guid id)
        {
            if (m_plgManager == null)
            {
                m_plgManager = Container.GetService<IPluginManager>();
            }
            object plugin = m_plgManager.GetObjectById(id);
            if (plugin is IPilotPoint)
            {
                if (((IPilotPoint)plugin).IsParamDefined(m_type))
                {
                    return plugin;
                }
            }
            return null;
        }

        /// <summary>
        /// Indexes the filtered stored list of the first optimization model, without the generated
        /// points. With 4 matching points, index 4 returns null, while a negative index reaches
        /// list[index] and throws ArgumentOutOfRangeException.
        /// </summary>
        public Object GetObjectByIndex(int index)
        {
            if (m_plgManager == null)
            {
                m_plgManager = Container.GetService<IPluginManager>();
            }
            IPlugin plugin = m_plgManager.GetObjectById(m_cmId) as IPlugin;
            IModel model = plugin.Model;
            for (int i = 0; i < model.Count; i++)
            {
                object plg = model.GetObjectByIndex(i);
                if (plg is IPestOptimizationModel)
                {
                    List<IPilotPoint> list = ((IPilotPoints)((IPestOptimizationModel)plg).PilotPoints).GetPilotPoints(m_type);
                    if (index < list.Count)
                        return list[index];
                    else return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Counts the same filtered stored list that GetObjectByIndex indexes, so the two agree;
        /// generated points are not counted, and a model without an optimization model gives 0.
        /// </summary>
        public int Count
        {
            get 
            {
                if (m_plgManager == null)
                {
                    m_plgManager = Container.GetService<IPluginManager>();
                }
                IPlugin plugin = m_plgManager.GetObjectById(m_cmId) as IPlugin;
                IModel model = plugin.Model;
                for (int i = 0; i < model.Count; i++)
                {
                    object plg = model.GetObjectByIndex(i);
                    if (plg is IPestOptimizationModel)
                    {
                        return ((IPilotPoints)(((IPestOptimizationModel)plg).PilotPoints)).GetPilotPoints(m_type).Count;
                    }
                }
                return 0;
            }
        }
        #endregion

        #region IModule Members

        public void Deactivate()
        {
            throw new Exception("IModule.Deactivate PilotPointPlugin  not yet implemented!");
        }

        public void Activate()
        {
            throw new Exception("IModule.Activate PilotPointPlugin  not yet implemented!");
        }

        /// <summary>
        /// The list built by MakeActionList, holding the single GeneratePilotPoints action.
        /// </summary>
        public IActionList ActionList
        {
            get { return m_actionList; }
        }

        public void HandleEvent(IEvent event_arg)
        {
            throw new Exception("IModule.HAndleEvent PilotPointPlugin  not yet implemented!");
        }

        public void Command(IEvent event_arg)
        {
        }

        #endregion

        #region IPlugin Members

        /// <summary>
        /// Fixed value; instances of this class always report themselves as PEST optimization
        /// parameters.
        /// </summary>
        public PluginType Type
        {
            get
            {
                return PluginType.PEST_OPTIMIZATION_PARAMETER;
            }
        }

        /// <summary>
        /// Stores the bus for GeneratePilotPoints and subscribes this object to
        /// EVT_DELETED_SELECTED events.
        /// </summary>
        public void Register(IMessageBus message_bus)
        {
            m_messageBus = message_bus;
            m_messageBus.Subscribe(this, Event_Type.EVT_DELETED_SELECTED);
        }

        /// <summary>
        /// Does nothing when Register was never called, since the bus is still null.
        /// </summary>
        public void Unregister()
        {
            if (m_messageBus != null)
            {
                m_messageBus.Unsubscribe(this, Event_Type.EVT_DELETED_SELECTED);
            }
        }

        /// <summary>
        /// Returning this is what lets callers treat the parameter as its own pilot point model.
        /// </summary>
        public IModel Model
        {
            get { return this; }
        }

        #endregion

        #region IIdentifiable Members

        /// <summary>
        /// Also the value GetIdValue returns, so CSLA identity and the DataPortal criteria use the
        /// same Guid.
        /// </summary>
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
        /// Caption and Description are separate fields. SaveGeneratedPilotPoint uses Description,
        /// not Caption, as the prefix for generated pilot point names.
        /// </summary>
        public string Caption
        {
            get
            {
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
        /// Each new instance gets a fresh Guid. A fetch then overwrites the fields from the cache
        /// or from storage.
        /// </summary>
        public PestParameterPlugin()
        {
            m_id = Guid.NewGuid();
            MakeActionList();
        }

        /// <summary>
        /// The CSLA DataPortal creates the instance and calls the private DataPortal_Create,
        /// DataPortal_Fetch or DataPortal_Delete that matches the criteria.
        /// </summary>
        public static PestParameterPlugin NewPestParameterPlugin()
        {
            return DataPortal.Create<PestParameterPlugin>();
        }

        public static PestParameterPlugin GetPestParameterPlugin(object id)
        {
            return DataPortal.Fetch<PestParameterPlugin>(new Criteria(id));
        }

        public static void DeletePestParameterPlugin(object id)
        {
            DataPortal.Delete(new Criteria(id));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Registers GeneratePilotPoints as action 0 and enables it; the handler is a delegate
        /// bound to this instance.
        /// </summary>
        private void MakeActionList()
        {
            m_actionList = new ActionList("PestParameterPlugin",
                Assembly.GetExecutingAssembly());
            m_actionList.AddAction(
                new ActionHandler(GeneratePilotPoints));
            
            m_actionList.GetAction(0).Enabled = true;
        }

        /// <summary>
        /// Picks, among the structural zones of the property zone, the top surface that lies
        /// highest. The first zone is taken as is. Each later one is compared at the middle of its
        /// own x and y extent. For example, if the current top gives 120 at that point and the
        /// candidate gives 135, the candidate wins. With no structural zones the result is null.
        /// </summary>
        private ISurface GetTopSurface(PropertyZonePlugin propertyZonePlugin)
        {
            ISurface topSurface = null;

            foreach (Guid id in propertyZonePlugin.StructZones)
            {
                StructuralZonePlugin structural = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(id);
                if (topSurface == null)
                {
                    topSurface = structural.TopSurface;
                }
                else
                {
                    // When a comparison throws, the exception is logged and the current choice is
                    // kept, so one bad surface does not stop the search.
                    try
                    {
                        double x = (structural.TopSurface.GetMinX() + structural.TopSurface.GetMaxX()) / 2;
                        double y = (structural.TopSurface.GetMinY() + structural.TopSurface.GetMaxY()) / 2;
                        if (structural.TopSurface.GetValue(x, y) > topSurface.GetValue(x, y))
                        {
                            topSurface = structural.TopSurface;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
            return topSurface;
        }

        /// <summary>
        /// Mirror of GetTopSurface for bottom surfaces. The first zone is taken as is, later ones
        /// are compared at their own centre, and a property zone with no structural zones gives
        /// null.
        /// </summary>
        private ISurface GetBottomSurface(PropertyZonePlugin propertyZonePlugin)
        {
            ISurface bottomSurface = null;

            foreach (Guid id in propertyZonePlugin.StructZones)
            {
                StructuralZonePlugin structural = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(id);
                if (bottomSurface == null)
                {
                    bottomSurface = structural.BottomSurface;
                }
                else
                {
                    try
                    {
                        double x = (structural.BottomSurface.GetMinX() + structural.BottomSurface.GetMaxX()) / 2;
                        double y = (structural.BottomSurface.GetMinY() + structural.BottomSurface.GetMaxY()) / 2;
                        // Lower wins here, so the bottom surface chosen is the lowest bottom
                        // surface.
                        if (structural.BottomSurface.GetValue(x, y) < bottomSurface.GetValue(x, y))
                        {
                            bottomSurface = structural.BottomSurface;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
            return bottomSurface;
        }

        /// <summary>
        /// Collects single points from all pilot points, stored and generated, that fall inside the
        /// box with the edges included. Note that the maximum comes before the minimum in the
        /// argument order.
        /// </summary>
        private List<IPoint> PointsInsideOfGrid(double maxX, double minX, double maxY, double minY)
        {
            List<IPilotPoint> ppps = PilotPoints();
            List<IPoint> newPoints = new List<IPoint>();

            // The foreach casts each pilot point to IPoints, so every pilot point must also be a
            // point set.
            foreach (IPoints pts in ppps)
            {
                for (int i = 0; i < pts.Count; i++)
                {
                    IPoint point = pts.GetPoint(i);
                    if (point.X >= minX && point.X <= maxX
                        && point.Y >= minY && point.Y <= maxY)
                    {
                        newPoints.Add(point);
                    }
                }
            }
            return newPoints;
        }

        #endregion

        #region Base overrides
        /// <summary>
        /// Returns the PestParameter Id column value
        /// </summary>
        protected override object GetIdValue()
        {
            return m_id;
        }
        #endregion

        #region Data Access

        private void DataPortal_Create(Criteria criteria)
        {
        }

        /// <summary>
        /// A cached object with the same id is copied into this instance instead of being read
        /// again. Otherwise the data is loaded from storage and this instance goes into the cache,
        /// so later fetches of the id copy from it.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            try
            {
                Object o = null;
                o = ObjectsCache.Instance().GetObjectById(criteria.Id);
                if (o != null)
                    Persistence.Instance.ObjectFieldsCopy(o, this);
                else
                {
                    Persistence.Instance.DataPortal_Fetch(criteria.Id, this, ref o);
                    ObjectsCache.Instance().Add(this);
                }
                // Rebuilt after the fields are filled so the action's handler targets this
                // instance.
                MakeActionList();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Insert and update go through the same Persistence call, so a new object and a changed
        /// one are written the same way.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            Persistence.Instance.DoInsertUpdate("", this, null);
        }

        protected override void DataPortal_Update()
        {
            Persistence.Instance.DoInsertUpdate("", this, null);
        }

        /// <summary>
        /// Deletes by this object's own id through the same path as the static
        /// DeletePestParameterPlugin.
        /// </summary>
        protected override void DataPortal_DeleteSelf()
        {
            DataPortal_Delete(new Criteria(m_id));
        }

        private void DataPortal_Delete(Criteria criteria)
        {
            Persistence.Instance.Delete(criteria.Id);
        }

        #endregion

        /// <summary>
        /// Deserialization constructor: Persistence fills the fields, and GetObjectData below is
        /// its counterpart.
        /// </summary>
        protected PestParameterPlugin(SerializationInfo info, StreamingContext context)
        {
            Persistence.Instance.SetObjectData(info, context, this);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Persistence.Instance.GetObjectData(info, context, this);
        }

        /// <summary>
        /// The property setters in this class never mark the object dirty, so Save marks it first
        /// to make CSLA run the save. Serialization and validation failures return false. Other
        /// exceptions propagate, and in every case the finally block restores Reference mode.
        /// </summary>
        public bool Save(string path)
        {
            base.MarkDirty();
            /// Persists Adapter object and all of its children
            try
            {
                /// Set this object as the main Adapter
                this.SerializationMode = SerializationMode.MainModel;

                base.Save();
            }
            catch (SerializationException)
            {
                return false;
            }
            catch (ValidationException)
            {
                return false;
            }
            finally
            {
                /// Restore mode
                this.SerializationMode = SerializationMode.Reference;
            }
            return true;
        }
        public bool Load(string path)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #region IMultiModeSerialization Members

        /// <summary>
        /// Read by Persistence to choose between writing this object in full, as MainModel, or as a
        /// Reference.
        /// </summary>
        public SerializationMode SerializationMode
        {
            get { return m_serializationMode; }
            set { m_serializationMode = value; }
        }

        #endregion

        #region IPestParameter Members
        /// <summary>
        /// Fills gaps for each zone. It lays a grid of square tiles, each maxDistance/2 wide, over
        /// the property zone's bounding box. Each structural zone boundary is then walked in turn.
        /// A tile that has no existing point inside the boundary and inside the zone's vertical
        /// range gets a new point at its centre. The new points of one zone become one
        /// PilotPointPlugin in the unsaved list.
        /// </summary>
        public bool GeneratePilotPoints_GapInfilling(ProgressBarHelper progressBarHelper, List<IPestZone> zones, double maxDistance)
        {
            bool initializeProgressBar = false;
            if (zones != null && zones.Count > 0)
            {
                foreach (IPestZone zone in zones)
                {
                    try
                    {
                        PointListData pnts = new PointListData();

                        PropertyZonePlugin propertyZonePlugin = (PropertyZonePlugin)Container.GetService<IPluginManager>().GetObjectById(zone.PropertyZoneId);

                        double minX = propertyZonePlugin.GetMinX();
                        double maxX = propertyZonePlugin.GetMaxX();
                        double minY = propertyZonePlugin.GetMinY();
                        double maxY = propertyZonePlugin.GetMaxY();

                        // With maxDistance 100 the tiles are 50 wide and their centres lie 25 in
                        // from the tile corner; for a box from x 0 to 200 and y 0 to 100 the tile
                        // corners are x 0, 50, 100, 150 and y 0, 50, giving 8 tiles.
                        double tileHalf = maxDistance / 2;
                        double tileQuarter = maxDistance / 4;
                        // Expected progress steps: box area over tile area, times the number of
                        // zones. The 200 by 100 box with tiles 50 wide gives 8 steps per zone.
                        double totalSteps = (((maxX - minX) * (maxY - minY)) / (tileHalf * tileHalf)) * zones.Count;

                        // The bar is set up once, from the first zone that gets this far, and
                        // later zones only advance it.
                        if (!initializeProgressBar)
                        {
                            progressBarHelper.Init(0, totalSteps);
                            progressBarHelper.Visible = true;
                            initializeProgressBar = true;
                        }

                        // Built through PilotPoints(), so it also holds points generated for zones
                        // handled earlier in this call, and those count as existing points here.
                        List<IPoint> pppsInsideBox = PointsInsideOfGrid(maxX, minX, maxY, minY);

                        IPolygon polygon = null;
                        foreach (Guid structZoneId in propertyZonePlugin.StructZones)
                        {
                            StructuralZonePlugin structZonePlugin = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(structZoneId);
                            // A structural zone whose boundary is not a polygon shows an error and
                            // ends the whole run with false. Pilot points already made for earlier
                            // zones stay in the unsaved list.
                            polygon = structZonePlugin.Boundary as IPolygon;
                            if (polygon != null)
                            {
                                // Every structural zone of the property zone walks the same
                                // bounding-box grid against its own boundary. The points added
                                // for earlier boundaries count as existing ones, so a tile inside
                                // more than one boundary gets one point only.
                                for (double x = minX; x < maxX; x += tileHalf)
                                {
                                    // Grid corners start at the minimum and step while below the
                                    // maximum, so a box edge that is not a whole number of tiles
                                    // away still gets a last, partial tile.
                                    for (double y = minY; y < maxY; y += tileHalf)
                                    {
                                        try
                                        {
                                            progressBarHelper.Increase();

                                            //check if has user Pilot Point in this grid
                                            bool has_ppp_inside = false;
                                            foreach (IPoint point in pppsInsideBox)
                                            {
                                                // The half-open test places a point on a shared tile
                                                // edge in one tile only.
                                                if (point.X >= x && point.X < (x + tileHalf)
                                                    && point.Y >= y && point.Y < (y + tileHalf))
                                                {
                                                    if (Algorithms.PointInsidePolygon2D(point, polygon, (IMinMax)polygon))
                                                    {
                                                        // With a definition method other than ZoneExtents or
                                                        // ElevationSurfaces no existing point counts, so
                                                        // each tile inside the boundary gets a new point.
                                                        if (propertyZonePlugin.Method == DefinitionMethod.ZoneExtents)
                                                        {
                                                            if (propertyZonePlugin.UpperExtent is ISurface)//surface, surface
                                                            {
                                                                double zMax = ((ISurface)propertyZonePlugin.UpperExtent).GetValue(point.X, point.Y);
                                                                if (propertyZonePlugin.LowerExtent is ISurface)
                                                                {
                                                                    double zMin = ((ISurface)propertyZonePlugin.LowerExtent).GetValue(point.X, point.Y);
                                                                    // The two-sided test works whichever extent is
                                                                    // higher. With upper 10, lower 20 and z 15, the
                                                                    // second clause matches.
                                                                    if ((point.Z <= zMax && point.Z >= zMin)
                                                                        || (point.Z >= zMax && point.Z <= zMin))
                                                                    {
                                                                        has_ppp_inside = true;
                                                                        break;
                                                                    }
                                                                }
                                                                else if (propertyZonePlugin.LowerExtent is double)
                                                                {
                                                                    double zMin = (double)propertyZonePlugin.LowerExtent;
                                                                    if ((point.Z <= zMax && point.Z >= zMin)
                                                                        || (point.Z >= zMax && point.Z <= zMin))
                                                                    {
                                                                        has_ppp_inside = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            else if (propertyZonePlugin.UpperExtent is double)//real, surface
                                                            {
                                                                double zMax = (double)propertyZonePlugin.UpperExtent;
                                                                if (propertyZonePlugin.LowerExtent is ISurface)
                                                                {
                                                                    double zMin = ((ISurface)propertyZonePlugin.LowerExtent).GetValue(point.X, point.Y);
                                                                    if ((point.Z <= zMax && point.Z >= zMin)
                                                                        || (point.Z >= zMax && point.Z <= zMin))
                                                                    {
                                                                        has_ppp_inside = true;
                                                                        break;
                                                                    }
                                                                }
                                                                else if (propertyZonePlugin.LowerExtent is double)
                                                                {
                                                                    double zMin = (double)propertyZonePlugin.LowerExtent;
                                                                    if ((point.Z <= zMax && point.Z >= zMin)
                                                                        || (point.Z >= zMax && point.Z <= zMin))
                                                                    {
                                                                        has_ppp_inside = true;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else if (propertyZonePlugin.Method == DefinitionMethod.ElevationSurfaces)
                                                        {
                                                            // Here the test is one-sided: z must lie between the
                                                            // bottom surface value and the top surface value, so
                                                            // the top has to be the higher one.
                                                            ISurface topSurface = GetTopSurface(propertyZonePlugin);
                                                            ISurface bottomSurface = GetBottomSurface(propertyZonePlugin);
                                                            double topZ = topSurface.GetValue(point.X, point.Y);
                                                            double bottomZ = bottomSurface.GetValue(point.X, point.Y);
                                                            if (point.Z >= bottomZ && point.Z <= topZ)
                                                            {
                                                                has_ppp_inside = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            // Only a tile whose centre lies inside the boundary
                                            // gets a new point, so tiles cut by the boundary edge
                                            // may stay empty.
                                            if (!has_ppp_inside)
                                            {
                                                double centerX = x + tileQuarter;
                                                double centerY = y + tileQuarter;
                                                if (Algorithms.PointInsidePolygon2D(centerX, centerY, polygon, (IMinMax)polygon, null))
                                                {
                                                    // An extent that is neither a surface nor a double,
                                                    // or a method outside the two handled ones, leaves
                                                    // that bound at 0.
                                                    double lowerExtent = 0;
                                                    double upperExtent = 0;
                                                    if (propertyZonePlugin.Method == DefinitionMethod.ZoneExtents)
                                                    {
                                                        if (propertyZonePlugin.UpperExtent is ISurface)//surface, surface
                                                        {
                                                            upperExtent = ((ISurface)propertyZonePlugin.UpperExtent).GetValue(centerX, centerY);
                                                        }
                                                        else if (propertyZonePlugin.UpperExtent is double)//real
                                                        {
                                                            upperExtent = (double)propertyZonePlugin.UpperExtent;
                                                        }
                                                        if (propertyZonePlugin.LowerExtent is ISurface)
                                                        {
                                                            lowerExtent = ((ISurface)propertyZonePlugin.LowerExtent).GetValue(centerX, centerY);
                                                        }
                                                        else if (propertyZonePlugin.LowerExtent is double)
                                                        {
                                                            lowerExtent = (double)propertyZonePlugin.LowerExtent;
                                                        }
                                                    }
                                                    else if (propertyZonePlugin.Method == DefinitionMethod.ElevationSurfaces)
                                                    {
                                                        ISurface topSurface = GetTopSurface(propertyZonePlugin);
                                                        lowerExtent = GetBottomSurface(propertyZonePlugin).GetValue(centerX, centerY);
                                                        upperExtent = topSurface.GetValue(centerX, centerY);
                                                    }
                                                    // The new point sits halfway between the two bounds
                                                    // at the tile centre; for example, upper 50 and
                                                    // lower 10 give z 30.
                                                    double zValue = (upperExtent + lowerExtent) / 2;
                                                    PointData newPoint = new PointData(centerX, centerY, zValue);
                                                    newPoint.Id = Guid.NewGuid();
                                                    // The caption uses the default ToString of the
                                                    // coordinates, so its format follows the current
                                                    // culture.
                                                    newPoint.Caption = "point(" + centerX.ToString() + ", " + centerY.ToString() + ")";
                                                    pnts.Add(newPoint);
                                                    // Adding the point here makes later boundaries of
                                                    // the same zone treat this tile as filled.
                                                    pppsInsideBox.Add(newPoint);
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.LogException(ex, "Error generating Pilot Points using gap infilling: ");
                                            //ignore and go to the next tile.
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Shows the error through Util.ShowErrorMsg before the run returns
                                // false.
                                Util.ShowErrorMsg(AquaModResourceManager.Instance().GetString("PilotPointsGenerationError_MissingZonePolygon"));
                                return false;
                            }
                        }
                        // Zones that needed no new point add no pilot point plugin.
                        if (pnts.Count > 0)
                        {
                            PilotPointPlugin pilotPoint = new PilotPointPlugin();
                            pilotPoint.Id = Guid.NewGuid();
                            pilotPoint.Caption = ((IIdentifiable)zone).Caption + AquaModResourceManager.Instance().GetString("GapInfillingGenerated");
                            pilotPoint.InitializeSettings();
                            // The range set here is replaced by the type-aware range when
                            // SaveGeneratedPilotPoint runs.
                            pilotPoint.AddParameter(this.ParamType, PestRangeMethod.ManuallySpecified , 0.1, 100000);
                            pilotPoint.Add(pnts);
                            m_generatedPilotPoints.Add(pilotPoint);
                            m_pestParametersPilotPoints = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error in one zone is shown with that zone's caption and logged, and
                        // the loop goes on with the next zone; only the missing polygon case ends
                        // the run early.
                        Util.ShowErrorMsg(string.Format(AquaModResourceManager.Instance().GetString("PilotPointsGenerationError_PPGenerationException"), ((IIdentifiable)zone).Caption));
                        Logger.LogException(ex, "Error generating Pilot Points using gap infilling at PestParameter " + m_type);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// A null argument is refused with false; any other pilot point is queued with the
        /// generated ones and the cache is reset.
        /// </summary>
        public bool AddPoints(IPilotPoint pilotPoint)
        {
            if (pilotPoint == null)
                return false;
            m_generatedPilotPoints.Add(pilotPoint);
            m_pestParametersPilotPoints = null;
            return true;
        }

        /// <summary>
        /// When the model id does not resolve to a plugin, nothing is saved and the generated
        /// points stay queued.
        /// </summary>
        public void SaveGeneratedPilotPoint()
        {
            if (m_plgManager == null)
            {
                m_plgManager = Container.GetService<IPluginManager>();
            }
            IPlugin plugin = m_plgManager.GetObjectById(m_cmId) as IPlugin;
            if (plugin != null)
            {
                IModel model = plugin.Model;
                IPestOptimizationModel pestOMod = null;
                for (int i = 0; i < model.Count; i++)
                {
                    object plg = model.GetObjectByIndex(i);
                    if (plg is IPestOptimizationModel)
                    {
                        pestOMod = (IPestOptimizationModel)plg;
                        break;
                    }
                }

                // The pilot point list of the first optimization model found; both the name checks
                // and the additions use it.
                IModel pilotPoints = pestOMod.PilotPoints;

                foreach (IPilotPoint newPPoint in m_generatedPilotPoints)
                {
                    // The parameter is added again when saving. This also covers pilot points that
                    // came in through AddPoints.
                    // Specific storage and specific yield are fractions, so their range is 0 to 1.
                    bool fraction = ParamType.Equals("ss") || ParamType.Equals("sy");
                    newPPoint.AddParameter(this.ParamType, PestRangeMethod.ManuallySpecified, fraction ? 0 : 0.1, fraction ? 1 : 100000); 
                    newPPoint.Caption = Description + "_" + newPPoint.Caption; 
                    // Gives the caption a unique name among the model's pilot points. A final
                    // digit is raised by one. For example, a taken "Desc_Zone1" becomes
                    // "Desc_Zone2", and a taken "Desc_Zone9" becomes "Desc_Zone10". A caption with
                    // no final digit gets "0" appended, as in "Desc_A" to "Desc_A0" and then
                    // "Desc_A1".
                    while (CheckNameExist(pilotPoints, newPPoint.Caption))
                    {
                        string caption = newPPoint.Caption;
                        int iRight = caption.Length;
                        // The caption always holds at least the "_" added above, so it is never
                        // empty when its last character is read.
                        if (Char.IsDigit(caption.ToCharArray(iRight - 1, 1)[0]))
                        {
                            short num = Convert.ToInt16(caption.Substring(iRight - 1));
                            num++;
                            caption = caption.Substring(0, iRight - 1) + num.ToString();
                        }
                        else
                        {
                            caption += "0";
                        }
                        newPPoint.Caption = caption;
                    }
                    // Each event carries the pilot point, this parameter, the id of the
                    // optimization model's PestParameters node and the model id.
                    pilotPoints.Add(newPPoint);
                    Event event_arg = new Event(this, Event_Type.PEST_PARAMETER_PPOINT_ADDED);
                    event_arg.SetAttribute(Event_Attr_List.ATTR_PEST_PARAM_ID_PPOINT, newPPoint);
                    event_arg.SetAttribute(Event_Attr_List.ATTR_PEST_PARAM_ID_PARAM, this);
                    event_arg.SetAttribute(Event_Attr_List.ATTR_PEST_PARAM_ID_PERSISTABLE_NODE, ((IIdentifiable)pestOMod.PestParameters).Id);
                    event_arg.SetAttribute(Event_Attr_List.ATTR_ID, m_cmId);
                    // Sent through the MessageBus singleton, not the bus stored by Register, so
                    // these events go out even when Register was never called.
                    Velroren.Welnenex.AquaMod.Backbone.MessageBus.Instance().SendEvent(event_arg);
                }

                // Emptied only after all generated points have been added, and the cache is reset
                // so later reads see the saved points as stored ones.
                m_generatedPilotPoints.Clear();
                m_pestParametersPilotPoints = null;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison against the caption of each entry; each entry is cast
        /// to IIdentifiable.
        /// </summary>
        private bool CheckNameExist(IModel pilotPointList, string caption)
        {
            for (int i = 0; i < pilotPointList.Count; i++)
            {
                if (((IIdentifiable)pilotPointList.GetObjectByIndex(i)).Caption == caption)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Drops the unsaved pilot points without adding them to the model and resets the cache.
        /// </summary>
        public void CleanGeneratedPilotPoints()
        {
            m_generatedPilotPoints.Clear();
            m_pestParametersPilotPoints = null;
        }      
        #endregion
        
        /// <summary>
		/// For overriding ToString().
		/// </summary>
		/// <returns>Name of model.</returns>
		///  
		public override string ToString()
		{
            // Returns the parameter type, not the caption, so lists that show this object display
            // its type.
            return m_type;
		}
    }
}

/*
 * Implements the plugin's interface members: the zone parameter data, the container of child
 * object ids, message-bus registration, the lifecycle hooks and the hook-up of external settings
 * for viewers. DataPluginId climbs to the owning PEST run and picks the gridded input plugin that
 * matches the parameter type. Activate, ISettings.CreateSettings and RegisterExternalSettings all
 * go through CreateSettings. RegisterExternalSettings also attaches a Style table for
 * DataSetViewer views and rebuilds the viewer template, and Deactivate removes that template part
 * again. The data accessors such as GetDouble forward to delegate fields and return null when the
 * delegate is not set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Unity;
using Velroren.Welnenex.Aqualego.Infrastructure.Extensions;
using Velroren.Welnenex.AquaMod.I18n;
using WH.Common;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using System.Windows.Forms;
using CoordinateSystem = Velroren.Welnenex.AquaMod.Business.Utils.CoordinateSystem;
using PropertyTable = Velroren.Welnenex.AquaMod.Backbone.PropertyTable;


namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
	public partial class ZoneParameterPlugin : IPlugin
						, IZoneParameter
   {

		#region IZoneParameter interface implementation

        // these are the internal values calculated by the object
        private Dictionary<int, bool> m_zones;
        /// <summary>
        /// None of the zone dictionaries gets an initial value, so Zones, Value, MinValues and
        /// MaxValues return null until a caller assigns them. All four are keyed by int zone
        /// identifiers.
        /// </summary>
        private Dictionary<int, IList<double>> m_zoneValues;
        private Dictionary<int, double> m_minValues;
        private Dictionary<int, double> m_maxValue;
        #region public properties 

        public string ParamType
        {
            get { return m_paramType; }
            set { m_paramType = value; }
        }

        public string Transformation
        {
            get { return m_transformation; }
            set { m_transformation = value; }
        }

        public string TiedTo
        {
            get { return m_tiedTo; }
            set { m_tiedTo = value; }
        }

        public Dictionary<int, bool> Zones
        {
            get { return m_zones; }
            set { m_zones = value; }
        }

        public Dictionary<int, IList<double>> Value
        {
            get { return m_zoneValues; }
            set { m_zoneValues = value; }
        }

        public Dictionary<int, double> MinValues
        {
            get { return m_minValues; }
            set { m_minValues = value; }
        }

        public Dictionary<int, double> MaxValues
        {
            get { return m_maxValue; }
            set { m_maxValue = value; }
        }
        #endregion
        /// <summary>
        /// Finds the PEST run above this object and returns the first gridded input in that run
        /// whose InputPluginType matches the parameter. Conductivity is used for kx, ky and kz, and
        /// Storage for ss, sy, tp and ep. For example, ParamType "ky" in a run with a Conductivity
        /// gridded input returns that input's id.
        /// </summary>
        public System.Guid DataPluginId
        {
            get
            {
                // get the gridded input plugin from the run
                var dataPluginID = Guid.Empty;
                var runId = PluginQueries.FindAncestor(Id, PluginType.PestRun);
                // String switch cases compare ordinally, so "KX" or the default empty ParamType
                // falls to the default branch and throws NotImplementedException.
                switch (ParamType)
                {
                    case "kx":
                    case "ky":
                    case "kz":
                        dataPluginID = PluginQueries.GetInputPlugins(runId:runId, 
                                           inputPluginTypes:new[] {PluginType.GriddedInput})
                                       .Where(id => (PluginQueries.GetObjectById(id) is IGriddedInputPlugin)
                                            && ((PluginQueries.GetObjectById(id) as IGriddedInputPlugin).InputPluginType == "Conductivity"))
                                       .FirstOrDefault();
                        break;
                    case "ss":
                    case "sy":
                    case "tp":
                    case "ep":
                        dataPluginID = PluginQueries.GetInputPlugins(runId: runId,
                                                                     inputPluginTypes: new[] { PluginType.GriddedInput })
                                       .Where(id => (PluginQueries.GetObjectById(id) is IGriddedInputPlugin)
                                            && ((PluginQueries.GetObjectById(id) as IGriddedInputPlugin).InputPluginType == "Storage"))
                                       .FirstOrDefault();

                        break;
                    default: 
                        throw new NotImplementedException(string.Format("DataPluginId for Parameter type {0} not implemented", ParamType));
                }
                // FirstOrDefault gives Guid.Empty when no input in the run qualifies, and that
                // case is reported as an InternalException.
                if (dataPluginID == Guid.Empty)
                    throw new InternalException(AquaModResourceManager.GetResString("Error_PEST_NoZoneParameterAvailable"));
                return dataPluginID;
            }
        }
        #endregion

        #region IPluginContainer members

        /// <summary>
        /// The deserialization constructor sets m_childObjects to null when the stream has no value
        /// for it. This getter therefore recreates the list on demand, and every container member
        /// goes through it.
        /// </summary>
        private List<System.Guid> ChildObjects
        {
            get
            {
                if (m_childObjects == null)
                {
                    m_childObjects = new List<System.Guid>();
                }
                return m_childObjects;
            }
        }

        int IPluginContainer.ItemCount
        {
            get { return ChildObjects.Count; }
        }

        IEnumerator<System.Guid> IPluginContainer.GetEnumerator()
        {
            return ChildObjects.GetEnumerator();
        }

        void IPluginContainer.Add(System.Guid id)
        {
            // Duplicates are not filtered here, whereas DoCommand checks Contains before adding.
            ChildObjects.Add(id);
        }

        bool IPluginContainer.Remove(System.Guid id)
        {
            return ChildObjects.Remove(id);
        }

        void IPluginContainer.Clear()
        {
            ChildObjects.Clear();
        }

        #endregion

		#region IPlugin interface members

        public PluginType Type
        {
            get
            {
                return PluginType.ZoneInput;
            }
        }

        public void Register(IMessageBus message_bus)
		{
			// Hook up the message bus and set up the event list
			m_messageBus = message_bus;
			// Subscribes to every event type. The bus is kept in m_messageBus so that Unregister
			// can unsubscribe from the same bus.
			m_messageBus.Subscribe(this, Event_Type.All);
		}

		public void Unregister()
		{
			// Unhook up the message bus and set up the event list
			if (m_messageBus != null)
			{			
				// The reference is kept after unsubscribing, so a second Unregister call
				// unsubscribes again.
				m_messageBus.Unsubscribe(this, Event_Type.All);
			}
		}

        public IModel Model
		{
			get
			{
				return null;
			}
		}

        /// <summary>
        /// Specify whether serialization should be the normal mode, or just for hard drive save
        /// </summary>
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

		/// <summary>
		/// Activate this object - create initial settings
		/// </summary>
		public void Activate ()
		{
	        // set up the object settings for this model
	        CreateSettings();
        }

		/// <summary>
		/// Deactivate the object
		/// </summary>
		public void Deactivate()
		{
            // Removes /Style and the viewer node that InitViewerSettingsGuiTemplate added. The
            // store entry for m_id must exist, because the settings are used without a null check.
            var objSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
            ClearViewerSettingsGuiTemplate(objSettings);
        }

        public IActionList ActionList
		{
			get
			{
				return m_actionList;
			}
		}

		public void HandleEvent(IEvent event_arg)
		{
			throw new NotImplementedException();
		}

		public void ShowSettingsWindow()
		{
			Settings();
		}

		/// <summary>
		/// Receive command events 
		/// 
		/// </summary>
		public void Command( IEvent eventArg )
		{
            // DoCommand acts only on ModelRunResultReady and DeletePluginObject; all other events
            // pass through with no effect.
            DoCommand( eventArg);
            
		}

        /// <summary>
        /// Recursive search down the tree to find a descendant
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="childId"></param>
        /// <returns></returns>
        private bool HasChild(object parent, System.Guid childId)
        {
            // Searches depth first: each child id is compared with childId, and each child object,
            // looked up through the plugin manager, is searched in turn. An object that is not an
            // IPluginContainer ends that branch with false.
            if (parent is IPluginContainer)
            {
                foreach (var child in (IPluginContainer) parent)
                {
                    if (child == childId)
                    return true;
                    var obj = Container.GetService<IPluginManager>().GetObjectById(child);
                    if (HasChild(obj, childId))
                        return true;
                }
            }
            return false;
        }

        

        #region methods required to fill a legend with a value range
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
        #region methods required for self documentation

        /// <summary>
        /// The IManifest members all forward to the static manifest that the static constructor
        /// loads, so every instance reports the same values.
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

        IDictionary IManifest.Properties
        {
            get { return m_manifest.Properties; }
        }

        #endregion

        #region Get objects 
        /// <summary>
        /// The private constructor sets m_getSchema when the manifest has a Geometry property. The
        /// delegate fields are NonSerialized, so after deserialization they are null and each
        /// accessor returns null.
        /// </summary>
        public string GetSchema()
        {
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
        public string GetSchemaFor2DView()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region RegisterExternalSettings



		/// <summary>
		/// CreateSettings runs first so that the store entry and the general tables exist. An
		/// ExternalSettings for viewId is created and attached through SetViewer if absent. Only
		/// DataSetViewer views also get a Style table, a rebuilt viewer template and page controls;
		/// other view types get the bare ExternalSettings.
		/// </summary>
		public void RegisterExternalSettings(System.Guid viewId, string viewType)
		{
			CreateSettings();  
			
            
			var objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
			var es = objectSettings.GetExternalSettings(viewId);
			if (es == null)
			{
				es = new ExternalSettings();
				objectSettings.SetViewer(viewId, viewType, es);
			}

			if (viewType == ViewType.DataSetViewer.ToString())
			{
				// A missing Style entry gives null, and the cast of null succeeds, so the null
				// check below creates and registers a new Settings4Viewer.
				var pt = (Settings4Viewer) es.Value["/Style"];
				if (pt == null)
				{
					pt = new Settings4Viewer();
					objectSettings.RegisterSettings(viewId, pt, "Style", "Viewer Dependent Settings");
				}

                InitViewerSettingsGuiTemplate(objectSettings);

				RegisterExternalSettingsPageControls(viewId, viewType);
		
			}
		}
		/// <summary>
		/// The callback stores each page in the view's ExternalSettings.Pages under the page's
		/// path. es is looked up when this method runs, so the ExternalSettings for viewId must
		/// already exist.
		/// </summary>
		private void RegisterPageControl(PageBase pc, ObjectSettings objectSettings, System.Guid viewId)
		{
			// Register the property page control with the plugin.
			ExternalSettings es = objectSettings.GetExternalSettings(viewId);
		    pc.Register(null, page => { es.Pages[page.Path] = page; });
		}
		public void RegisterExternalSettingsPageControls(System.Guid viewId, string viewType)
		{
		    var objectSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);

			if (viewType == ViewType.DataSetViewer.ToString())
			{
                objectSettings.GetExternalSettings(viewId);
			}
		}
		#endregion
        /// <summary>
        /// responds to <c>SettingChanged</c> event of model object
        /// </summary>
        /// <param name="viewId"></param>
        public void Update(System.Guid viewId)
		{
		}

		/// <summary>
		/// The explicit ISettings implementation forwards to the private CreateSettings, so the
		/// same guards against repeated registration apply.
		/// </summary>
		void ISettings.CreateSettings()
		{
			CreateSettings();
		}

        #endregion
    }
}

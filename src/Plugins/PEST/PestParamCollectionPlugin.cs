using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Security.Cryptography;

using CSLA = Csla;

using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Backbone.Business.CommonObjects;
using Velroren.Welnenex.AquaMod.Storage;

using Velroren.Welnenex.AquaMod.Business.Plugins.ConceptualModelPlugin;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Utils;

using Portal.Infrastructure.Interface;
using Unity;
using WH.Common;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST
{
	/// <summary>
	/// This plugin serves as the main interface between AquaMod three-dimensional visualization and PEST
	/// It is the interface of choice for creating and interacting with PEST Pilot Points and Parameters
	/// </summary>
	[Serializable()]
	public partial class PestParamCollectionPlugin : CSLA.BusinessBase<PestParamCollectionPlugin>,
		IMultiModeSerialization, IPersistable, IPlugin, IIdentifiable, IModule, ISerializable, IListener,
		IMinMax, IManifest, IGeometry, ISettings, IStyleSettings, IPluginContainer, IModel
	{
		SerializationMode m_serializationMode = SerializationMode.Visual;
		Boolean				m_generalSettingsCreated = false;

		[NonSerialized, Csla.NotUndoableAttribute()]
		static Manifest m_manifest = null;

		[NonSerialized, Csla.NotUndoableAttribute()]
		IMessageBus m_messageBus = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		ActionList	m_actionList = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		DataObjectSettings m_dataSettings = null;


		[NonSerialized, Csla.NotUndoableAttribute()]
		private Func<String> m_getSchema = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		private Func<String, double[]> m_getDouble = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		private Func<String, int[]> m_getInteger = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		private Func<String, String[]> m_getString = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		private Func<String, object[]> m_getObject = null;
		[NonSerialized, Csla.NotUndoableAttribute()]
		private Func<string, IEnumerable<IGeometry>> m_getGeometries = null;

		#region Properties for CSLA Implementation
		static CSLA.PropertyInfo<Guid> IdProperty;
		private string m_Name;
		static CSLA.PropertyInfo<String> NameProperty;
		private string m_Caption;
		static CSLA.PropertyInfo<String> CaptionProperty;
		private string m_Description;
		static CSLA.PropertyInfo<String> DescriptionProperty;
		#endregion

		/// <summary>
		/// Identifier of associated conceptual model
		/// </summary>
		private Guid m_cmId;
		/// <summary>
		/// Manager for the plugin
		/// </summary>
		[NonSerialized]
		private IPluginManager m_pluginManager;

		/// <summary>
		/// Set the id of the associated conceptual model
		/// </summary>
		/// <param name="cmId">conceptual model id</param>
		internal void SetCmId(Guid cmId)
		{
			m_cmId = cmId;
		}


        #region IPlugin Implementation

        /// <summary>
		/// Specifies the type of the plugin. Supplied by IPlugin.
		/// </summary>
		public PluginType Type { get { return PluginType.PestCMData; } }
		/// <summary>
		/// Registers the plugin for winows notifications (as owner)
		/// </summary>
		/// <param name="message_bus"> message bus object</param>
		public void Register(IMessageBus message_bus)
		{
			// store local copy
			m_messageBus = message_bus;

			// subscribe for the PEST notifications handled by Command
			m_messageBus.Subscribe(this, Event_Type.PestPilotPointsIgnoredParametersChanged);
			m_messageBus.Subscribe(this, Event_Type.PestPropertyZoneGeometryChanged);
			m_messageBus.Subscribe(this, Event_Type.PestNewSchemaCreated);
        }

		/// <summary>
		/// Unregisters the plugin. Supplied by IPlugin.
		/// </summary>
		public void Unregister()
		{
			if (m_messageBus != null)
			{
                m_messageBus.Unsubscribe(this, Event_Type.PestPilotPointsIgnoredParametersChanged);
                m_messageBus.Unsubscribe(this, Event_Type.PestPropertyZoneGeometryChanged);
                m_messageBus.Unsubscribe(this, Event_Type.PestNewSchemaCreated);
            }
		}

		/// <summary>
		/// Gets the plugin model. Supplied by IPlugin.
		/// </summary>
		public IModel Model { get { return null; } }

        /// <summary>
		/// The serialization mode: visual, binary or hybrid. Supplied by IPlugin.
		/// </summary>
		public SerializationMode SerializationMode
		{
			set { m_serializationMode = value; }
			get { return m_serializationMode; }
		}

		/// <summary>
		/// Performs a plugin activation. Supplied by IPlugin.
		/// </summary>
		public void Activate()
		{
			this.CreateSettings();
		}
		
		/// <summary>
		/// Performs a plugin deactivation. Supplied by IPlugin.
		/// </summary>
		public void Deactivate()
		{
			ObjectSettings objectSettings =
				ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
			ClearViewerSettingsGuiTemplate(objectSettings);
		}

		/// <summary>
		/// Provides the plugin action list. Supplied by IPlugin.
		/// </summary>
		public IActionList ActionList { get { return m_actionList; } }

		/// <summary>
		/// Performs an associated action specified by event argument.
		/// </summary>
		/// <param name="eventArg">event cathegory and associated data</param>
		public void Command(IEvent eventArg)
		{
			// filter the event and do the job
            DoCommand(eventArg);
        }


		private bool HasChild(object parent, Guid childId)
		{
			IPluginContainer p = parent as IPluginContainer;

			if (p != null)
			{
				foreach (Guid id in p)
				{
					if (id == childId)
						return true;

					object child = Container.GetService<IPluginManager>().GetObjectById(id);
					if (HasChild(child, childId))
						return true;
				}
			}

			return false;
		}

		#endregion IPlugin Implementation

		#region IGeometry implementation
		/// <summary>
		/// Implements the IGeometry interface. Currently returns predefined value
		/// </summary>
		/// <returns>predefined value</returns>
		public double GetMaxX()
		{
			return 1000;
		}

		/// <summary>
		/// Implements the IGeometry interface. Currently returns predefined value
		/// </summary>
		/// <returns>predefined value</returns>
		public double GetMaxY()
		{
			return 2000;
		}

		/// <summary>
		/// Implements the IGeometry interface. Currently returns predefined value
		/// </summary>
		/// <returns>predefined value</returns>
		public double GetMaxZ()
		{
			return 100;
		}

		/// <summary>
		/// Implements the IGeometry interface. Currently returns predefined value
		/// </summary>
		/// <returns>predefined value</returns>
		public double GetMinX()
		{
			return 1;
		}

		/// <summary>
		/// Implements the IGeometry interface. Currently returns predefined value
		/// </summary>
		/// <returns>predefined value</returns>
		public double GetMinY()
		{
			return 2;
		}

		/// <summary>
		/// Implements the IGeometry interface. Currently returns predefined value
		/// </summary>
		/// <returns>predefined value</returns>
		public double GetMinZ()
		{
			return 0;
		}

		#endregion IGeometry implementation


		#region IManifest Members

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


		#region IGeometry Members

		public String GetSchema()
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

		public String[] GetString(string key)
		{
			if (m_getString != null)
			{
				return m_getString(key);
			}

			return null;
		}

		public Object[] GetObject(String key)
		{
			if (m_getObject != null)
			{
				return m_getObject(key);
			}

			return null;
		}

		public IEnumerable<IGeometry> GetGeometries(String key)
		{
			if (m_getGeometries != null)
			{
				return m_getGeometries(key);
			}

			return null;
		}
		#endregion

		#endregion

		/// <summary>
		/// Registers external settings such as viewer settings. Can be called repeatedly.
		/// </summary>
		/// <param name="viewId">plugin view Id</param>
		/// <param name="viewType">plugin view type</param>
		public void RegisterExternalSettings(Guid viewId, String viewType)
		{
			this.CreateSettings();

			ObjectSettings objectSettings = 
				ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);

			// external settings for the viewer.
			ExternalSettings es = objectSettings.GetExternalSettings(viewId);
			if (es == null)
			{
				es = new ExternalSettings();
				objectSettings.SetViewer(viewId, viewType, es);
			}

			if (viewType == ViewType.Viewer.ToString())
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
			else if (viewType == ViewType.Map.ToString())
			{
			}
		}

		private void RegisterPageControl(PageBase c, ObjectSettings objectSettings, Guid viewId)
		{
			ExternalSettings es = objectSettings.GetExternalSettings(viewId);

			c.Register(null, delegate(PageBase page)
			{
				es.Pages[page.Path] = page;
			});
		}

		/// <summary>
		/// Registers external settings controls. At run time, when settings page gets
		/// activated it links internal settings to UI controls
		/// </summary>
		/// <param name="viewId">plugin view Id</param>
		/// <param name="viewType">plugin view type</param>
		public void RegisterExternalSettingsPageControls(Guid viewId, String viewType)
		{
			ObjectSettings objectSettings =
				ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
			if (viewType == ViewType.Viewer.ToString())
			{
			}
			else if (viewType == ViewType.Map.ToString())
			{
			}
		}

		/// <summary>
		/// Updates external settings. called by the storage service
		/// </summary>
		/// <param name="viewId">plugin view Id</param>
		public void Update(Guid viewId)
		{
        }

		#region ISettings Members
		void ISettings.CreateSettings()
		{
			CreateSettings();
		}
		#endregion ISettings Members
		
		#region CSLA
		/// <summary>
		/// Forces a save by marking the object dirty and persists it in Binary mode. The path
		/// argument is not used. The mode is switched back to Visual even when Save throws. Only
		/// SerializationException is wrapped; other exceptions propagate unchanged.
		/// </summary>
		public bool Save(string path)
		{
			MarkDirty();
			try
			{
				m_serializationMode = SerializationMode.Binary;
				Save();
			}
			catch (SerializationException ex)
			{
				throw new InternalException(Exceptions.InternalException.Errors.PluginCollectionSerialize,
					"Error serializing PestParamCollectionPlugin!", ex);
			}
			finally
			{
				m_serializationMode = SerializationMode.Visual;
			}

			return true;
		}
		#endregion CSLA

		#region private methods

		#region Infrastructure.MakeFixedFieldDescriptors()
		private void MakeFixedFieldDescriptors()
		{
		}
		#endregion Infrastructure.MakeFixedFieldDescriptors()

		#region Infrastructure.CreateObjectSettings()

		/// <summary>
		/// Create settings form ONE object.
		/// </summary>
		private void CreateSettings()
		{
			ObjectSettings objectSettings =
				ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
			if (objectSettings == null)
			{
				throw new ArgumentNullException("StoreUserInputToSettings error");
			}

			if (objectSettings.Value[StringKey.Path_General] == null)
			{
				objectSettings.RegisterSettings(new SettingsGeneral(),
					"General", "Viewer independent settings");
			}
			if (objectSettings.Value["/Operations"] == null)
			{
				objectSettings.RegisterSettings(new SettingsOperations(),
					"Operations", "Object operations");
			}

			// General info, details and statistics values are filled once per instance. The flag
			// is serialized, so a restored object that already has them does not fill them again.
			if (!m_generalSettingsCreated)
			{
				CreateGeneralSettings(objectSettings);
				m_generalSettingsCreated = true;
			}


			InitGeneralGuiTemplates(objectSettings);
			AddGeneralPropertyPages(objectSettings);
		}

		private void InitGeneralGuiTemplates(ObjectSettings objSettings)
		{
			if (DataSettings.GetDataSettingsGuiTemplate(objSettings) == null)
			{
				InitDataSettingsGuiTemplate(objSettings);
			}
		}

		private void AddGeneralPropertyPages(ObjectSettings objSettings)
		{
			DataSettings.RegisterGeneralPages(objSettings, this);

			PageGeneralStatistics prpStatistics = (PageGeneralStatistics)objSettings.Pages[StringKey.Path_GeneralStatistics];
			if (prpStatistics != null)
			{
				prpStatistics.GeneralInfoPage.panel2.Visible = false;
			}

			PageGeneralStatisticsGeneral prpStatisticsGeneral = (PageGeneralStatisticsGeneral)objSettings.Pages[StringKey.Path_GeneralStatisticsGeneral];
			if (prpStatisticsGeneral != null)
			{
				prpStatisticsGeneral.panel2.Visible = false;
			}
		}

		private void CreateGeneralSettings(ObjectSettings objSettings)
		{
			PropertyTable general = (PropertyTable)objSettings.Value[StringKey.Path_General];

			CreateGeneralInfoSettings(general);
			CreateGeneralDetailsSettings(general);
			CreateGeneralStatisticsSettings(general);
		}

		private void CreateGeneralStatisticsSettings(PropertyTable general)
		{
			PropertyTable g_statistics = (PropertyTable)general[StringKey.Path_GeneralStatistics];
			PropertyTable g_statisticsGeneral = (PropertyTable)g_statistics[StringKey.Path_GeneralStatisticsGeneral];


			g_statisticsGeneral[StringKey.Summary] = "Summary";
		}

		private void CreateGeneralDetailsSettings(PropertyTable general)
		{
			PropertyTable g_details = (PropertyTable)general[StringKey.Path_General_Details];

			// The details counters each start with a single DataObject entry of 0.
			g_details["GeoInfo"] = Container.GetService<IBusinessFacade>().GetProject().CoordinateSystem.Coordinate.Id.ToString();
			// Warning
			g_details["WarningCount"] = new Dictionary<String, int>();
			((Dictionary<String, int>)g_details["WarningCount"]).Add("DataObject", 0);
			// Error
			g_details["ErrorCount"] = new Dictionary<String, int>();
			((Dictionary<String, int>)g_details["ErrorCount"]).Add("DataObject", 0);
			// Ignored
			g_details["RecordIgnoredCount"] = new Dictionary<String, int>();
			((Dictionary<String, int>)g_details["RecordIgnoredCount"]).Add("DataObject", 0);
		}

		private void CreateGeneralInfoSettings(PropertyTable general)
		{
			PropertyTable g_Info = (PropertyTable)general[StringKey.Path_General_Info];

            g_Info["Name"] = Caption;
			g_Info["Type"] = "Cell Zone";
			g_Info["DataSource"] = AquaModResourceManager.GetResStringNoThrow("Label_UserCreated");
            g_Info["Description"] = Description;
            g_Info["Id"] = m_id.ToString();
        }

		/// <summary>
		/// Creates the general page tree in the settings window.
		/// </summary>
		/// <param name="settings">style page hosting settings object</param>
		private void InitDataSettingsGuiTemplate(ObjectSettings settings)
		{
			GuiTemplate guiTemplate = new GuiTemplate();

			TNode general = guiTemplate.General;

			guiTemplate.Add(general, AquaModResourceManager.GetResString("DataSettings_InfoNode"), "/Info");
			guiTemplate.Add(general, AquaModResourceManager.GetResString("DataSettings_DetailsNode"), "/Details");

            TNode statisticsNode = guiTemplate.Add(general, AquaModResourceManager.GetResString("DataSettings_StatisticsNode"), "/Statistics");
			guiTemplate.Add(statisticsNode, AquaModResourceManager.GetResString("DataSettings_GeneralNode"), "/General");

			settings.GuiTemplate = guiTemplate;
		}

		/// <summary>
		/// Initializes color settings which are common for all viewers
		/// </summary>
		/// <param name="objectSettings">style page hosting settings object</param>
		/// <param name="s4v">Container for style settings</param>
		/// <param name="path">Name of the container for property objects</param>
		private void InitColorSettings(ObjectSettings objectSettings, PropertyTable s4v, String path)
		{
			SettingsColor prpClr = new SettingsColor();
			prpClr.Path = path + prpClr.Path;

			s4v.Properties.Add(new PropertySpec(prpClr.Path, typeof(SettingsColor), "Style", "Color"));

            prpClr[StringKey.Attribute] = (int)Property.Default.AttributeName;
            prpClr[StringKey.Category] = "Elevation";
			prpClr[StringKey.GlobalTemplate] = false;
			prpClr[StringKey.Stretched] = true;
			prpClr[StringKey.NumOfClass] = 7;

			SortedList<String, ColorTemplate> templates = ServiceManager.Services.Get<RenderService>().ColorTemplates;
			// The class count set just above is replaced by the count from the Elevation color
			// template. A missing template key throws KeyNotFoundException.
			int numberOfClass = templates[prpClr[StringKey.Category].ToString()].NumberOfClass;
			prpClr[StringKey.NumOfClass] = numberOfClass;
			Color[] clrs = new Color[numberOfClass];
			float[] pnts = new float[numberOfClass];
			templates[prpClr[StringKey.Category].ToString()].InterpolateColors(ref pnts, ref clrs, (int)prpClr[StringKey.NumOfClass]);
			prpClr[StringKey.ColorTable] = clrs;

			s4v[prpClr.Path] = prpClr;
		}

		/// <summary>
		/// Initializes color legend settings which are common for all viewers
		/// </summary>
		/// <param name="objectSettings">style page hosting settings object</param>
		/// <param name="s4v">Container for style settings</param>
		/// <param name="path">Name of the container for property objects</param>
		private void InitColorLegendSettings(ObjectSettings objectSettings, PropertyTable s4v, String path)
		{
			SettingsGridColorLegend prpLegend = new SettingsGridColorLegend();
			prpLegend.Path = path + prpLegend.Path;

			s4v.Properties.Add(new PropertySpec(prpLegend.Path, typeof(SettingsGridColorLegend), "Style", "Legend"));

			prpLegend[StringKey.Color] = Color.White;
			prpLegend[StringKey.Size] = 12;
			prpLegend[StringKey.FontColor] = Color.White;
			prpLegend[StringKey.FontSize] = 10;
			prpLegend[StringKey.X] = 5;
			prpLegend[StringKey.Y] = 5;
			prpLegend[StringKey.NumOfClass] = 8;
			prpLegend[StringKey.NumOfDecimal] = 2;
			s4v[prpLegend.Path] = prpLegend;
		}

		/// <summary>
		/// Initializes isolines settings for the style page.
		/// </summary>
		/// <param name="objectSettings">style page hosting settings object</param>
		/// <param name="s4v">Container for style settings</param>
		/// <param name="path">Name of the container for property objects</param>
		private void InitIsolinesSettings(ObjectSettings objectSettings, PropertyTable s4v, String path)
		{
			SettingsGridIsolines prpsettingsIso = new SettingsGridIsolines();
			prpsettingsIso.Path = path + "/Isolines";

			s4v.Properties.Add(new PropertySpec(prpsettingsIso.Path, typeof(SettingsGridIsolines), "Style", "Isolines"));

			prpsettingsIso[StringKey.ShowAllOption] = false;
			prpsettingsIso[StringKey.ColorOption] = ColorOption.Uniform;
			prpsettingsIso[StringKey.Transparency] = 0;
			prpsettingsIso[StringKey.Color] = Color.Wheat;

			prpsettingsIso[StringKey.ShowActiveZone] = false;

			prpsettingsIso[StringKey.ShowInCutaway] = false;

			// Add option for contours in both  internal and virtual grid
			prpsettingsIso[StringKey.UseVirtualGrid] = true;

			// Isoline counts
			prpsettingsIso[StringKey.NumberOfContour] = 8;
			prpsettingsIso[StringKey.StartValue] = (double)0;
			prpsettingsIso[StringKey.AttributeName] = "";
			prpsettingsIso[StringKey.Interval] = (double)0;

			// Slice
			prpsettingsIso[StringKey.SliceOption] = SliceOption.None;
			prpsettingsIso[StringKey.SliceNumber] = 0;

			// Specify Contours
			prpsettingsIso[StringKey.Polylines] = Guid.Empty;
			prpsettingsIso[StringKey.PolylinesName] = "";

			// Display Options->Isoline
			prpsettingsIso[StringKey.LineWidth] = 1;
			prpsettingsIso[StringKey.LineTypeOption] = LineSymbol.Solid;

			// Specify contours
			prpsettingsIso[StringKey.Interval] = (double)0;
			prpsettingsIso[StringKey.UseNumberOfContours] = true;

			prpsettingsIso[StringKey.NumOfDecimal] = 2;

			// Label option
			prpsettingsIso[StringKey.ShowLabelOption] = true;
			prpsettingsIso[StringKey.FontSize] = 14;
			prpsettingsIso[StringKey.FontColor] = Color.White;

			// Upper cutoffs
			prpsettingsIso[StringKey.UpperCutoffsLevel] = (double)0;
			prpsettingsIso[StringKey.UseUpperCutoffs] = false;
			// Lower cutoffs
			prpsettingsIso[StringKey.LowerCutoffsLevel] = (double)0;
			prpsettingsIso[StringKey.UseLowerCutoffs] = false;

			// Vector options
			prpsettingsIso[StringKey.Ax] = (double)0;
			prpsettingsIso[StringKey.Ay] = (double)0;
			prpsettingsIso[StringKey.Az] = (double)0;
			prpsettingsIso[StringKey.Ad] = (double)0;

			s4v[prpsettingsIso.Path] = prpsettingsIso;
		}
		#endregion Infrastructure.CreateObjectSettings()

		#region Infrastructure.InitViewerSettings3DGuiTemplate()
		/// <summary>
		/// Creates guitemplates for 3dViewer
		/// </summary>
		/// <param name="settings"></param>
		private void InitViewerSettingsGuiTemplate(ObjectSettings settings)
		{
			// The data template is created first when missing, so the viewer node always has a
			// tree to attach to.
			GuiTemplate guiTemplate = settings.GuiTemplate;

			if (guiTemplate == null)
			{
				InitDataSettingsGuiTemplate(settings);
				guiTemplate = settings.GuiTemplate;
			}

			// An existing Style branch is removed before a new viewer node is added, so repeated
			// registration does not leave duplicate Style nodes.
			if (guiTemplate.Viewer != null)
			{
				guiTemplate.RemoveNode("/Style");
			}

			guiTemplate.Viewer = new TNode();
		}

		#endregion Infrastructure.InitViewerSetting3DGuiTemplate()
		#endregion	// private methods
		#region PEST Members
		#region IPluginContainer
		/// <summary>
		/// Created lazily, because deserialization can set the field to null when it is absent from
		/// the stream.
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

        #region CRUD Methods

        /// <summary>
        /// Add the item to the collection of pest params
        /// </summary>
        /// <param name="item">The pest param instance</param>
        public Guid Add(object item)
        {
            if (m_pluginManager == null)
            {
                m_pluginManager = Container.GetService<IPluginManager>();
            }

            Guid id = Guid.Empty;
            // Only objects that are both IIdentifiable and IPestParameter are accepted. Anything
            // else returns Guid.Empty and changes nothing. Duplicate ids are not added twice, and
            // the manager receives the item only if it does not hold it already.
            if (item is IIdentifiable && item is IPestParameter)
            {
                id = ((IIdentifiable)item).Id;
                if (!m_idList.Contains(id))
                    m_idList.Add(id);

                if (m_pluginManager.GetObjectById(id) == null)
                    m_pluginManager.Add(item);
            }

            return id;
        }

        /// <summary>
        /// Remove the item from the collection
        /// </summary>
        /// <param name="id">Identifier of the item to be removed</param>
        public void Remove(Guid id)
        {
            // Ids not in the collection are ignored. Otherwise the plugin is deleted from the
            // application before it is dropped from the list.
            if (m_idList.Contains(id))
            {
                if (m_pluginManager == null)
                {
                    m_pluginManager = Container.GetService<IPluginManager>();
                }

                // Also remove from GUI
                Util.DeletePlugin(id, true);
                m_idList.Remove(id);
            }
        }

        /// <summary>
        /// Fetches data from the collection
        /// </summary>
        /// <param name="id">Identifier of the object to be fetched</param>
        /// <returns></returns>
        public object GetObjectById(Guid id)
        {
            if (m_idList.Contains(id))
            {
                if (m_pluginManager == null)
                {
                    m_pluginManager = Container.GetService<IPluginManager>();
                }

                return m_pluginManager.GetObjectById(id);
            }

            return null;
        }

        /// <summary>
        /// Fetches data from the collection by index
        /// </summary>
        /// <param name="index">Index of the object to be fetched</param>
        /// <returns></returns>
        public object GetObjectByIndex(int index)
        {
            // Only the upper bound is checked, so an index at or past Count returns null.
            if (m_idList.Count > index)
            {
                if (m_pluginManager == null)
            {
                    m_pluginManager = Container.GetService<IPluginManager>();
                }

                Guid id = m_idList[index];

                return m_pluginManager.GetObjectById(id);
            }

            return null;
        }

        /// <summary>
        /// Property for getting the count
        /// </summary>
        public int Count
        {
            get { return m_idList.Count; }
        }

        public void ShowSettingsWindow()
        {
            this.Settings();
        }

        /// <summary>
        /// Find the parameters description based on its type name
        /// </summary>
        /// <param name="paramType">The type (id) of the parameter</param>
        /// <returns>The description of the parameter</returns>
        private String GetParamDesc(String paramType)
        {
            if (m_pluginManager == null)
            {
                m_pluginManager = Container.GetService<IPluginManager>();
            }

            object cmPlugin = m_pluginManager.GetObjectById(m_cmId);
            if (cmPlugin != null)
            {
                // Assumes the conceptual-model object is a ConceptualModelPlugin, so any other
                // type fails the cast. The description of the first property whose quantity ID
                // equals paramType is returned, or an empty string when there is no match or no
                // model.
                IPropertySet properties = ((ConceptualModelPlugin.ConceptualModelPlugin)cmPlugin).ModelingObjectives.FlowSimulation.Properties;

                for (int i = 0; i < properties.Count; ++i)
                {
                    IProperty prop = properties.GetProperty(i);
                    // Check to see if the quantity is the same as the paramater type
                    // If so then return the quantity's description
                    if (prop.Quantity.ID.Equals(paramType))
                    {
                        return prop.Quantity.Description;
                    }
                }
            }

            return String.Empty;
        } // End of GetParamDescr()

        #region Actions
        /// <summary>
        /// Requests the creation of Pilot Point Data for the associated conceptual model
        /// </summary>
        [Action(Action_Type.CreateObjective, "Create Pilot Point Data")]
        internal void CreatePilotPoint()
        {
            if (m_pluginManager == null)
            {
                m_pluginManager = Container.GetService<IPluginManager>();
            }

            // The request is sent only when the conceptual model exists as a plugin. Failures
            // while sending are logged and shown to the user.
            if (m_pluginManager.GetObjectById(m_cmId) is IPlugin)
            {
                Event e = new Event(this, Event_Type.CREATE_PILOT_POINT);
                e.SetAttribute(Event_Attr_List.Id, m_cmId);
                try
                {
                    MessageBus.Instance().SendEvent(e);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "Error creating pilot point");
                    MessageBox.Show(AquaModResourceManager.GetResString("PestPilotPointError"));
                }
            }
        } // End of CreatePilotPoint()
        #endregion

        /// <summary>
        /// Deletes all entries in the PEST Params collection
        /// </summary>
        public void ClearCollection()
        {
            if (m_pluginManager == null)
            {
                m_pluginManager = Container.GetService<IPluginManager>();
            }

            // Each plugin is deleted while m_idList is being enumerated. The list is cleared only
            // afterwards, once the loop has finished.
            foreach (Guid id in m_idList)
            {
                Util.DeletePlugin(id, true);
            }

            m_idList.Clear();
        } // End of ClearCollection()

        /// <summary>
        /// Accessor for the IPluginManager
        /// </summary>
        public IPluginManager PluginManager
        {
            get
            {
                if (m_pluginManager != null)
                {
                    return m_pluginManager;
                }

                // The resolved manager is not stored in the field, so it is looked up again on
                // every call until the field is set.
                return Container.GetService<IPluginManager>();
            }

            set
            {
                m_pluginManager = value;
            }
        }
        #endregion
        #endregion
    }
}

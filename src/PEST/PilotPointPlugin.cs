/*
 * Represents a set of pilot points as a CSLA business object and plugin, and writes them into a
 * PEST project. Points copied in through Add are kept as a list, with a running bounding box that
 * the IPoints getters also fill lazily. Per-point parameter ranges are kept in a dictionary keyed
 * by parameter type. The object joins the settings store, the action list and the message bus, and
 * it persists through the shared Persistence instance with an object cache in front.
 * UpdatePestModel writes one PEST parameter per used point, plus rows in the coordinate and
 * template files. The static UpdatePestModelTiedToParameters then runs over all written parameters
 * and rewrites each TiedTo from a parameter type to a specific pilot point name.
 */
using System;
using System.Collections;
using Csla;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Selector=Velroren.Welnenex.AquaMod.Backbone.Selectors;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using IModel=Velroren.Welnenex.AquaMod.Interface.IModel;
using System.Runtime.Serialization;
using System.Drawing;
using System.Collections.Generic;
using System.Security.Permissions;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.Interfaces;


namespace Velroren.Welnenex.AquaMod.Business.PEST
{
	[Serializable()]
	public class PilotPointPlugin : BusinessBase<PilotPointPlugin>, IPilotPoint, IIdentifiable, IPoints, IMinMax, IPlugin, IModule, IListener, IPersistable, ISerializable, IMultiModeSerialization, IGeometry, IStyleSettings, IPestProjectProvider
	{
		#region Data Members

		/// <summary>
		/// NotUndoable keeps these identity fields out of CSLA's undo snapshots, so a CancelEdit
		/// never rolls back the mode, id, name or description.
		/// </summary>
		[NotUndoable()]
		private SerializationMode m_serializationMode;

		[NotUndoable()]
		private Guid m_id;

		[NotUndoable()]
		private string m_name;

		[NotUndoable()]
		private string m_description;

		private ActionList m_actionList;
		/// <summary>
		/// Holds copies made by Add, never the caller's points, so later changes to the source
		/// geometry do not reach this list.
		/// </summary>
		private List<IPoint> m_points;

		/// <summary>
		/// new Guid() is Guid.Empty, so ParentCM reads as empty until a caller sets it.
		/// </summary>
		private Guid m_cmId = new Guid();

		/// <summary>
		/// Loaded once by the static constructor and shared by every instance; each instance points
		/// m_currentmanifest at it, because that field is not serialized.
		/// </summary>
		[NonSerialized(), NotUndoable()]
		private static Manifest m_manifest;

		[NonSerialized(), NotUndoable()]
		private Manifest m_currentmanifest;

		[NonSerialized(), NotUndoable()]
		DataObjectSettings m_dataSettings;

		[NotUndoable()]
		/// <summary>
		/// This dictionary maps paramaeter type e.g. k_h, etc. to the  range of value for this parameter at this ppoint
		/// </summary>
		private IDictionary m_paramsRange = new Dictionary<string, IPestParamRange>();

		private string m_groupName;
		private Guid m_sourceObjectId = Guid.Empty;

		/// <summary>
		/// Each minimum starts at double.MaxValue and each maximum at double.MinValue, so the first
		/// point compared replaces both. The Get* methods treat these start values as "not computed
		/// yet".
		/// </summary>
		double m_minX = double.MaxValue;
		double m_maxX = double.MinValue;

		double m_minY = double.MaxValue;
		double m_maxY = double.MinValue;

		double m_minZ = double.MaxValue;
		double m_maxZ = double.MinValue;

		#endregion

		#region Construction + Initialization + Finish

		/// <summary>
		/// Gives every new object a fresh id and empty point list. The action list and settings
		/// helper are built here, while GetPilotPointPlugin rebuilds them for fetched objects.
		/// </summary>
		public PilotPointPlugin()
		{
			m_id = Guid.NewGuid();
			m_points = new List<IPoint>();
			m_currentmanifest = m_manifest;

			MakeActionList();
			CreateObjectSettings();
		}

		/// <summary>
		/// Reads the embedded manifest resource once per application domain, before the first
		/// instance is created.
		/// </summary>
		static PilotPointPlugin()
		{
			using (StreamReader sr = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("Velroren.Welnenex.AquaMod.Business.PEST.Manifests.PilotPointPlugin.mft")))
			{
				Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");
				m_manifest = new Manifest(sr.BaseStream);
			}
		}

		/// <summary>
		/// Each ActionHandler binds to this instance's methods, so the list has to be rebuilt for
		/// an object that did not come through the default constructor.
		/// </summary>
		void MakeActionList()
		{
			m_actionList = new ActionList("PilotPointPlugin", System.Reflection.Assembly.GetExecutingAssembly());
			m_actionList.AddAction(new ActionHandler(Settings));

			// Remove parameter from the list of parameters defined for this ppoint
			m_actionList.AddAction(new ActionHandler(DeleteParameterFromPilotPoint));
		}

		/// <summary>
		/// Creates the settings helper only when it is missing, so repeated calls keep the existing
		/// object.
		/// </summary>
		private void CreateObjectSettings() {
			if (m_dataSettings == null) {
				m_dataSettings = new DataObjectSettings();
			}
		}

		/// <summary>
		/// Registers the "General" settings for this id, then takes the "/General/Info" table from
		/// inside "/General" and writes the caption and a default colour into it. It runs only when
		/// Activate finds no "/General" entry.
		/// </summary>
		public void InitializeSettings()
		{
			ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);

			// First time initialisation, nothing in setting files
			settings.RegisterSettings(new SettingsGeneral(), "General", "View independent settings");

			PropertyTable generalSectionOfSettings = (PropertyTable)(((PropertyTable)settings.Value[string.Format("/{0}", "General")])[string.Format("/{0}/{1}", "General", "Info")]);
			generalSectionOfSettings["Name"] = m_name;
			generalSectionOfSettings["Color"] = Color.Bisque;
		}

		#endregion

		#region IPestProjectProvider methods

		/// <summary>
		/// Adds the parameter of the specified type to the ppoint. This ppoint would be associated with pest parameter of the specified parameter
		/// 
		/// Only k values and concentration values are defined for this ppoint. Any other value for this parameter would throw error
		/// </summary>
		/// <param name="paramType"></param>
		/// <param name="method"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		public void AddParameter(string paramType, PestRangeMethod method, double min, double max)
		{
			// The non-generic dictionary indexer returns null for a missing key, so an already
			// registered type is ignored silently instead of being replaced or rejected.
			if (m_paramsRange[paramType] != null)
				return;

			// Only the validation is case-insensitive. The key stored below keeps the caller's
			// casing, so "kx" and "KX" become separate entries.
			switch (paramType.ToUpper())
			{
				case "KX" :
				case "KY" :
				case "KZ" :
				{
					// Validate the range
					if (min < 1e-12 || max > 1e5)
						throw new ArgumentException("Range for k values must be between 1.0E-12 and 1.0E5");

					// For example, AddParameter("KX", m, 1e-4, 10) passes the 1e-12 to 1e5 check
					// and is stored under "KX". A min of 0 would throw.
					m_paramsRange.Add(paramType, new ParamRange(paramType, method, min, max));
					break;
				}

				case "SS" :
				case "SY" :
				{
					// Validate the range
					if (min < 0 || max > 1)
						throw new ArgumentException("Range for concentration values must be between 0 and 1");

					m_paramsRange.Add(paramType, new ParamRange(paramType, method, min, max));
					break;
				}
				default:
					{
						throw new ArgumentException("Invalid parameter type");
					}
			}
		}

		/// <summary>
		/// Check if the specified parameter is defined at this ppoint
		/// </summary>
		/// <param name="paramType"></param>
		/// <returns></returns>
		public bool IsParamDefined(string paramType)
		{
			return m_paramsRange.Contains(paramType);
		}

		/// <summary>
		/// This proeprty returns the list of parameter defined for this ppoint
		/// </summary>
		public List<string> Parameters
		{
			get
			{
				List<string> parameters = new List<string>();
				foreach (string paramName in m_paramsRange.Keys)
				{
					parameters.Add(paramName);
				}

				return (parameters);
			}
		}

		/// <summary>
		/// This prpoperty returns the list of parameters, min and max for this ppoint
		/// </summary>
		public List<IPestParamRange> ParamRanges
		{
			get
			{
				List<IPestParamRange> paramRanges = new List<IPestParamRange>();
				foreach (DictionaryEntry de in m_paramsRange)
				{
					paramRanges.Add((IPestParamRange)de.Value);
				}

				return (paramRanges);
			}
		}

		/// <summary>
		/// This method returns the min value of the specfied parameter for this ppoint
		/// </summary>
		/// <param name="paramType"></param>
		/// <returns></returns>
		public double ParamMin(string paramType, int pointInd)
		{
			// The stored value is always a ParamRange created by AddParameter, which is why the
			// cast works.
			if (m_paramsRange.Contains(paramType))
				return (((ParamRange)m_paramsRange[paramType]).Min);
			else
				throw new ArgumentException("This pilot point in not defined for the specified parameter type");
		}

		/// <summary>
		/// This method returns the max value of the specfied parameter for this ppoint
		/// </summary>
		/// <param name="paramType"></param>
		/// <returns></returns>
		public double ParamMax(string paramType, int pointInd)
		{
			if (m_paramsRange.Contains(paramType))
				return (((ParamRange)m_paramsRange[paramType]).Max);
			else
				throw new ArgumentException("This pilot point in not defined for the specified parameter type");
		}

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
		/// Registers the name with a null value, so IsParamDefined reports it while its range stays
		/// empty.
		/// </summary>
		private void AddParameter(string paramName)
		{
			m_paramsRange.Add(paramName, null);
		}

		/// <summary>
		/// A null argument adds nothing. Otherwise each point is copied, and the bounds widen as it
		/// goes: adding (1,5,0) then (3,2,0) to an empty set gives X 1..3 and Y 2..5.
		/// </summary>
		public void Add(IPoints points)
		{
			if (points != null)
			{
				for (int index = 0; index < points.Count; ++index)
				{
					IPoint point = points.GetPoint(index);

					// Only the coordinates are copied. Any id, attributes or other data of the
					// source point are dropped.
					IPoint newPoint = new PointData(point.X, point.Y, point.Z);
					m_points.Add(newPoint);

					m_minX = (point.X < m_minX) ? point.X : m_minX;
					m_maxX = (point.X > m_maxX) ? point.X : m_maxX;

					m_minY = (point.Y < m_minY) ? point.Y : m_minY;
					m_maxY = (point.Y > m_maxY) ? point.Y : m_maxY;

					m_minZ = (point.Z < m_minZ) ? point.Z : m_minZ;
					m_maxZ = (point.Z > m_maxZ) ? point.Z : m_maxZ;
				}
			}
		}

		public string PestGroup
		{
			get
			{
				return m_groupName;
			}
			set
			{
				m_groupName = value;
			}
		}

		public Guid SourceObjectId
		{
			get
			{
				return (m_sourceObjectId);
			}
			set
			{
				m_sourceObjectId = value;
			}
		}

		#endregion

		public System.Data.DataRow Attributes
		{
			get
			{
				return null;
			}
		}

		public IPoint GetPoint(int index)
		{
			return m_points[index];
		}

		public int Count
		{
			get { return m_points.Count; }
		}


		public void Deactivate()
		{
		}

		/// <summary>
		/// Settings are set up at most once per id: InitializeSettings runs only while "/General"
		/// is absent, and the GUI template is created only while the store has none.
		/// </summary>
		public void Activate()
		{
			// Initialize only once
			ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);
			if ((PropertyTable)settings.Value[string.Format("/{0}", "General")] == null)
			{
				InitializeSettings();
			}

			// Define settings for tree nodes
			if (m_dataSettings.GetDataSettingsGuiTemplate(settings) == null)
			{
				m_dataSettings.InitDataSettingsGuiTemplate(settings, this);
			}
		}

		#region IPlugin Implementation

		public IActionList ActionList
		{
			get { return m_actionList; }
		}

		public void HandleEvent(IEvent event_arg)
		{
		}
		#endregion

		#region IModule Implementation
		public void Command(IEvent event_arg)
		{
		}
		#endregion

		public PluginType Type
		{
			get
			{
				return PluginType.PilotPoint;
			}
		}

		/// <summary>
		/// Subscribes this object to delete messages on the process-wide MessageBus instance.
		/// Unregister must be called with the same event type to undo it.
		/// </summary>
		public void Register(IMessageBus message_bus)
		{
			MessageBus.Instance().Subscribe(this, Event_Type.Message_Delete);
		}

		public void Unregister()
		{
			MessageBus.Instance().Unsubscribe(this, Event_Type.Message_Delete);
		}

		public IModel Model
		{
			get
			{
				return (null);
			}
		}

		#region IIdentifiable overrides

		public Guid Id
		{
			get { return (m_id); }

			set
			{
				m_id = value;
			}
		}

		public string Caption
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public string Description
		{
			get { return (m_description); }

			set { m_description = value; }
		}

		#endregion


		// additional implementation in order to support ISerializable
		#region Data Access & Factory methods

		public static PilotPointPlugin NewPilotPointPlugin()
		{
			PilotPointPlugin plugin = DataPortal.Create<PilotPointPlugin>();

			return plugin;
		}

		/// <summary>
		/// Returns the live object from the plugin manager's model if one with this id is loaded.
		/// Only on a miss does it fetch from storage. The id may be a Guid or its string form.
		/// </summary>
		public static PilotPointPlugin GetPilotPointPlugin(object id)
		{
			PilotPointPlugin plugin = (PilotPointPlugin)((IModel)Container.GetService<IPluginManager>()).GetObjectById(new Guid(id.ToString()));

			if (plugin == null)
			{
				plugin = DataPortal.Fetch<PilotPointPlugin>(new Criteria(id));
				// A fetched object may have been built by deserialization, which skips the default
				// constructor and leaves the non-serialized settings helper null. Both are
				// restored here before the object is returned.
				plugin.MakeActionList();

				plugin.CreateObjectSettings();
				return (plugin);
			}
			else
			{
				return (plugin);
			}
		}

		public static void DeletePilotPointPlugin(object id)
		{
			DataPortal.Delete(new Criteria(id));
		}
		#endregion

		protected override object GetIdValue()
		{
			return m_id;
		}

		private void DataPortal_Create(Criteria criteria)
		{
		}

		/// <summary>
		/// Reuses a cached copy by copying its fields into this object. On a cache miss it loads
		/// from storage and then caches this object, so later fetches of the same id copy from it.
		/// </summary>
		private void DataPortal_Fetch(Criteria criteria)
		{
			try
			{
				object loadedPlugin = null;
				loadedPlugin = Velroren.Welnenex.AquaMod.Storage.ObjectsCache.Instance().GetObjectById(criteria.Id);
				if (loadedPlugin != null)
				{
					Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.ObjectFieldsCopy(loadedPlugin, this);
				}
				else
				{
					Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.DataPortal_Fetch(criteria.Id, this, ref loadedPlugin);
					ObjectsCache.Instance().Add(this);
				}
			}
			catch (Exception ex)
			{
				throw(ex);
			}
		}

		/// <summary>
		/// Insert and update share a single storage call, so a new object and an existing one are
		/// written the same way.
		/// </summary>
		protected override void DataPortal_Insert()
		{
			Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.DoInsertUpdate(string.Empty, this, null);
		}

		protected override void DataPortal_Update()
		{
			Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.DoInsertUpdate(string.Empty, this, null);
		}

		/// <summary>
		/// Deletes by this object's own id through the same path as the static
		/// DeletePilotPointPlugin.
		/// </summary>
		protected override void DataPortal_DeleteSelf()
		{
			DataPortal_Delete(new Criteria(m_id));
		}

		private void DataPortal_Delete(Criteria criteria)
		{
			Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.Delete(criteria.Id);
		}


		#region ISerializable implementation methiods

		// standard ISerializable implementation constructor
		protected PilotPointPlugin(SerializationInfo info, StreamingContext context)
		{
			// Fields are restored by the Persistence helper. The manifest is non-serialized, so it
			// is reattached from the static copy afterwards.
			Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.SetObjectData(info, context, this);
			m_currentmanifest = m_manifest;
		}


		protected override void AddBusinessRules()
		{
			ValidationRules.CheckRules();
		}

		#endregion

		// end additional implementation in order to support ISerializable




		#region ISerializable Members

		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]	
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Velroren.Welnenex.AquaMod.Storage.Persistence.Instance.GetObjectData(info, context, this);
		}

		#endregion

		#region ISerializeToFile Members

		public bool Save(string path)
		{
			// CSLA's Save only sends a dirty object to the data portal, so marking it dirty forces
			// the write even when nothing changed.
			this.MarkDirty();

			try
			{
				ValidationRules.CheckRules();
				// Saving uses Path mode and then switches to File, also when an exception is caught.
				// A failed validation or serialization returns false.
				this.SerializationMode = SerializationMode.Path;
				// CSLA's Save throws ValidationException when the object is invalid; the catch
				// below turns that into false.
				base.Save();
			}
			catch (SerializationException)
			{
				return false;
			}
			catch (Csla.Validation.ValidationException)
			{
				return false;
			}
			finally
			{
				this.SerializationMode = SerializationMode.File;
			}
			return true;
		}

		public bool Load(string path)
		{
			return true;
		}

		#endregion

		#region IMultiModeSerialization Members

		/// <summary>
		/// Gets or sets the serialization mode.
		/// </summary>
		/// <value>The serialization mode.</value>
        public SerializationMode SerializationMode
		{
			set { m_serializationMode = value; }
			get { return m_serializationMode; }
		}

		#endregion

		#region IGeometry Members

		public string GetSchema()
		{
			// The geometry schema comes from the "Geometry" property of the embedded manifest, not
			// from the points.
			return m_currentmanifest.Properties["Geometry"].ToString();
		}

		public double[] GetDouble(string key)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int[] GetInteger(string key)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string[] GetString(string key)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public object[] GetObject(string key)
		{
			object[] obj = null;
			if (key.Equals("Point"))
			{
				Guid[] ids;
				double[] x, y, z;
				int[] t, part;

				// All six arrays have one slot per stored point, so an empty point set yields six
				// empty arrays rather than null.
				ids = new Guid[m_points.Count];
				x = new double[m_points.Count];
				y = new double[m_points.Count];
				z = new double[m_points.Count];
				t = new int[m_points.Count];
				part = new int[m_points.Count];

				for (int ind = 0; ind < m_points.Count; ind++)
				{
					x[ind] = m_points[ind].X;
					y[ind] = m_points[ind].Y;
					z[ind] = m_points[ind].Z;

					ids[ind] = ((IIdentifiable)m_points[ind]).Id;

					// Every point gets type 0 and its own position as its key. With two points, t
					// is {0,0} and part is {0,1}.
					t[ind] = 0;
					part[ind] = ind;
				}

				obj = new object[6];

				obj[0] = x;
				obj[1] = y;
				obj[2] = z;
				obj[3] = ids;
				obj[4] = t;
				obj[5] = part;
			}
			else if (key.Equals("Point/Schema") || key.Equals("*/Schema"))
			{
				// Entry i of each array describes column i of the "Point" result; index 3 is the
				// GUID column that holds the point ids.
				string[] types = new string[6];
				string[] names = new string[6];
				string[] alinks = new string[6];
				string[] blinks = new string[6];

				types[0] = "double";
				types[1] = "double";
				types[2] = "double";
				types[3] = "GUID";
				types[4] = "int";
				types[5] = "int";

				names[0] = "X";
				names[1] = "Y";
				names[2] = "Z";
				names[3] = "Primary";
				names[4] = "Parts";
				names[5] = "Key/0D";

				alinks[0] = "X";
				alinks[1] = "Y";
				alinks[2] = "Z";
				alinks[3] = "Features";
				alinks[4] = "Parts";
				alinks[5] = Selector.Points;

				blinks[0] = string.Empty;
				blinks[1] = string.Empty;
				blinks[2] = string.Empty;
				blinks[3] = string.Empty;
				blinks[4] = string.Empty;
				blinks[5] = string.Empty;

				obj = new object[4];
				obj[0] = types;
				obj[1] = names;
				obj[2] = alinks;
				obj[3] = blinks;
			}
			return (obj);
		}

		public IEnumerable<IGeometry> GetGeometries(string key)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion


		#region Actions

		[ActionAttribute(Action_Type.ELT_Settings, "Object Settings")]
		internal void Settings()
		{
			try
			{
				ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(m_id);

				// The view id stays Guid.Empty unless the current view exists and its model
				// contains this object; the form is then opened without a view.
				Guid viewId = Guid.Empty;

				// Check for a null view, and that the object exists in the data model
				// before attempting to execute its functions.
				// Ex: If a plugin is removed from a model, it will be deleted, but the 
				// settings object wouldn't have been.
				IPluginManager pluginManager = Container.GetService<IPluginManager>();
				object currentViewControl = pluginManager.CurrentView;	

                // Style settings are prepared only when the current view also implements IViewer.
                if (currentViewControl != null && (currentViewControl as IModel).GetObjectById(m_id) != null)
                {
                    viewId = (currentViewControl as IIdentifiable).Id;
                    IViewer viewer = currentViewControl as IViewer;
                    if (viewer != null)
                    {
                        viewer.PrepareStyleSettings(this);
                    }
                }

				if (m_dataSettings.GetDataSettingsGuiTemplate(settings) == null)
				{
					// Create the IPropertyTable that describes the GUI layout of the window.
					m_dataSettings.InitDataSettingsGuiTemplate(settings, this);
				}
				// General pages are registered on every call, after the template check, so the
				// form always has them.
				m_dataSettings.RegisterGeneralPages(settings, this);

				// The form is shown modeless and owned by the main window, so this method returns
				// at once. Any failure above is logged and reported, not rethrown.
				FormSettings settingsForm = new FormSettings(settings, viewId, this, null);
				settingsForm.Owner = Util.GetMainForm();
				settingsForm.Show();
			}
			catch (Exception e)
			{
				WH.Common.Logger.LogException(e);
                Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_Settings_CannotShowSettings"));
			}
		}


		/// <summary>
		/// Asks for the parameter to be deleted, removes it from the list of parameters
		/// defined for this pilot point and sends a message to invalidate the view.
		/// </summary>
		[ActionAttribute(Action_Type.ELT_Delete, "Delete")]
		internal void DeleteParameterFromPilotPoint()
		{
			#region Get parameter object to be deleted
						
			// The parameter to delete is not passed in. The event is sent, and afterwards the
			// PEST_PestParameterObject attribute is read from that same event object.
			Event msgParamToDel = new Event(this, Event_Type.PEST_DeleteParameterFromPilotPoint);
			MessageBus.Instance().SendEvent(msgParamToDel);
			

			// If no attribute was set, or it is not an IPestParameter, the method returns before
			// changing anything or invalidating the view.
			object param = msgParamToDel.GetAttribute(Event_Attr_List.PEST_PestParameterObject);
			if (param == null || !( param is IPestParameter))
				return;

			#endregion Get parameter object to be deleted


			// Remove the parameter from the list of parameters defined for this ppoint
			string paramType = ((IPestParameter)param).ParamType;
			// Removal is keyed by the parameter's type, and removing a type that was never added
			// does nothing.
			m_paramsRange.Remove(paramType);

			// InvalidateView message
			Event msgInvalidateView = new Event(this, Event_Type.PEST_InvalidateView);
			MessageBus.Instance().SendEvent(msgInvalidateView);
		}


		#endregion

		#region IPoints Members

		/// <summary>
		/// While m_maxX still holds its start value, the points are scanned and the result is
		/// cached in the field. With no points the scan finds nothing and double.MinValue is
		/// returned; the other five getters follow the same pattern.
		/// </summary>
		public double GetMaxX()
		{
			if (m_maxX != double.MinValue)
				return (m_maxX);

			foreach (IPoint p in m_points)
			{
				m_maxX = p.X > m_maxX ? p.X : m_maxX;
			}

			return (m_maxX);
		}

		public double GetMaxY()
		{
			if (m_maxY != double.MinValue)
				return (m_maxY);

			foreach (IPoint p in m_points)
			{
				m_maxY = p.Y > m_maxY ? p.Y : m_maxY;
			}

			return (m_maxY);
		}

		public double GetMaxZ()
		{
			if (m_maxZ != double.MinValue)
				return (m_maxZ);

			foreach (IPoint p in m_points)
			{
				m_maxZ = p.Z > m_maxZ ? p.Z : m_maxZ;
			}

			return (m_maxZ);
		}

		public double GetMinX()
		{
			if (m_minX != double.MaxValue)
				return (m_minX);

			foreach (IPoint p in m_points)
			{
				m_minX = p.X < m_minX ? p.X : m_minX;
			}

			return (m_minX);
		}

		public double GetMinY()
		{
			if (m_minY != double.MaxValue)
				return (m_minY);

			foreach (IPoint p in m_points)
			{
				m_minY = p.Y < m_minY ? p.Y : m_minY;
			}

			return (m_minY);
		}

		public double GetMinZ()
		{
			if (m_minZ != double.MaxValue)
				return (m_minZ);

			foreach (IPoint p in m_points)
			{
				m_minZ = p.Z < m_minZ ? p.Z : m_minZ;
			}

			return (m_minZ);
		}

		#endregion

		#region IPestProjectProvider Members

		/// <summary>
		/// Every context entry read below must be present with exactly this type; a missing key or
		/// a different delegate signature throws before any output is written.
		/// </summary>
		public void UpdatePestModel(PestProject pcf, System.Collections.Generic.Dictionary<string, object> context)
		{
			#region Read required variables from context
			string paramType = (string)context["ParameterType"];

			Func<IPoint, int> getLayer = (Func<IPoint, int>)context["GetLayer"];
			Func<string, string> getGroupName = (Func<string, string>)context["GetGroupName"];
			Func<string, string> getParameterName = (Func<string, string>)context["GetParameterName"];
			Func<Guid, string, int, double> getParameterZoneMin = (Func<Guid, string, int, double>)context["GetParameterZoneMin"];
			Func<Guid, string, int, double> getParameterZoneMax = (Func<Guid, string, int, double>)context["GetParameterZoneMax"];
			Func<Guid, string, string> getTiedtoParameter = (Func<Guid, string, string>)context["GetTiedtoParameter"];
			Func<Guid, string, string> getParameterTransformation = (Func<Guid, string, string>)context["GetParameterTransformation"];
			Func<Guid, string, int, int, double> getParameterValueForPilotPoint = (Func<Guid, string, int, int, double>)context["GetPilotPointValue"];
			Func<Guid, string, int, int, bool> getHardPointOptionForPilotPoint = (Func<Guid, string, int, int, bool>)context["GetHardPointOptionForPilotPoint"];
			Func<Guid, string, int, int, bool> getPilotPointUsedFlag = (Func<Guid, string, int, int, bool>)context["GetPilotPointUsedFlag"];
			Dictionary<string, double> hardPointsList = (Dictionary<string, double>)context["HardPointList"];
			#endregion

			// TiedTo here holds a parameter type, not a pilot point name.
			// UpdatePestModelTiedToParameters later replaces it with the matching pilot point.
			string tiedTo = getTiedtoParameter(this.m_id, paramType);
			string transformation = getParameterTransformation(this.m_id, paramType);

			// Get the coordinates and the model layer of each point
			var points = from p in this.m_points select new
							{
								// The query is deferred, so getLayer runs while the loop below
								// enumerates it, once per point and in list order, including
								// points that are later skipped.
								x = p.X,
								y = p.Y,
								z = p.Z,
								layer = getLayer(p)
							};


			#region Process each point to create appropriate output
			// Each call adds one new parameter group, named by getGroupName from the base "pg".
			// Every parameter written in this call belongs to it.
			Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.ParameterGroup pg = pcf.B_ParameterGroups.ParameterGroups.AddNew();
			string pgName = "pg";
			pg.Pargpnme = getGroupName(pgName);

			// Get the zoen parameter for the pilot point

			Func<double, double, double, int, int> getZoneId = (Func<double, double, double, int, int>)context["GetZoneId"];

			var pilotpointvalue = new StreamWriter((Stream)context["PilotPointCoordinateFile"]);
			var pilotpointtemplate = new StreamWriter((Stream)context["PilotPointTemplateFile"]);

			int indexPointParameter = 0;
			foreach(var point in points)
			{
				#region Use zone value for getting hard point values
				// The zone comes from the point's coordinates and layer, and it keys the bounds,
				// value and flags below.
				int zone = getZoneId(point.x, point.y, point.z, point.layer);
				// The index counts every point, used or not, so it always matches the point's
				// position in m_points. If point 1 is unused, point 2 is still queried with index
				// 2.
				if (!getPilotPointUsedFlag(this.m_id, paramType, zone, indexPointParameter))
				{
					indexPointParameter++;
					continue;
				}
				#endregion Use zone value for getting hard point values

				// 1. Update the parameter in the Parameter Grouping Block
				// 2. Update the picked point data as well
				Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.Parameter parameter = pcf.C_Parameters.Parameters.AddNew();

				string groupName = pg.Pargpnme;
				string parameterName = getParameterName(pg.Pargpnme);
				double parameterValue = getParameterValueForPilotPoint(this.m_id, paramType, zone, indexPointParameter);
				double parameterLowerLimit = getParameterZoneMin(this.m_id, paramType, zone);
				double parameterUpperLimit = getParameterZoneMax(this.m_id, paramType, zone);
				bool isHardPointFlag = getHardPointOptionForPilotPoint(this.m_id, paramType, zone, indexPointParameter);

				// 1. Update the parameter in the Parameter Grouping Block
				parameter.ParGp = groupName;
				parameter.ParNme = parameterName;
				parameter.ParType = paramType;
				parameter.ParZone = zone;
				parameter.ParTrans = transformation;
				parameter.TiedTo = tiedTo;
				parameter.ParVal = parameterValue;
				parameter.ParLBnd = parameterLowerLimit;
				parameter.ParUBnd = parameterUpperLimit;

				// Save the value of the hard points based on the users selection
				if (isHardPointFlag)
				{
					// Dictionary.Add throws on a repeated name, so each hard point needs a
					// distinct parameter name across all calls that share this list.
					hardPointsList.Add(parameterName, parameterValue);
				}

				// 2. Update the picked point data as well
				string parameterRow = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} {2} {3}", parameter.ParNme, point.x, point.y, zone); 
				string parameterValueStr = parameter.ParVal.ToString(System.Globalization.CultureInfo.InvariantCulture);
				int parameterTemplateLength = 13;
				// The field is '#' plus the name padded with spaces to 13 characters plus '#', for
				// 15 characters in all. For "pp1" that is "#pp1" followed by 10 spaces and "#". A
				// name longer than 13 characters makes the space count negative, and new string
				// throws.
				string parameterTemplateField = "#" + parameter.ParNme + new string(' ', parameterTemplateLength - parameter.ParNme.Length) + "#";
				
				// Both files get the same "name x y zone" prefix, written with invariant culture,
				// followed by either the value or the template field, so rows in the two files
				// line up one to one.
				pilotpointvalue.WriteLine("{0} {1}", parameterRow, parameterValueStr);
				pilotpointtemplate.WriteLine("{0} {1}", parameterRow, parameterTemplateField);

				indexPointParameter++;
			}

			// Update the changes
			context["HardPointList"] = hardPointsList;

			// The writers are flushed but not disposed, so the caller's streams stay open for
			// further writing.
			pilotpointvalue.Flush();
			pilotpointtemplate.Flush();
			#endregion
		}

		


		/// <summary>
		/// Must run after every UpdatePestModel call has added its parameters, because ties are
		/// resolved by position across parameter lists for each type and zone.
		/// </summary>
		public static void UpdatePestModelTiedToParameters(PestProject pcf, System.Collections.Generic.Dictionary<string, object> context)
		{
			Dictionary<Tuple<string, int>, List<string>> typeZonePilotpointDictionary = (Dictionary<Tuple<string, int>, List<string>>)context["TypeZonePilotPointDictionary"];

			var parameters = pcf.C_Parameters.Parameters;

			string paramType = "";
			string parameterName = "";
			int paramZone;
			string parameterTiedTo = "";

			// First pass: list parameter names for each (type, zone) in the order they appear,
			// appending to whatever the context dictionary already holds.
			foreach(Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.Parameter par in parameters)
			{
				paramType = par.ParType;
				paramZone = par.ParZone;
				parameterName = par.ParNme;

				AddToPilotPointDictionary(paramType, paramZone, parameterName, typeZonePilotpointDictionary);
			}

			// Second pass: a parameter tied to a type gets the pilot point at the same position in
			// that type's list for the same zone. With KX zone 2 = [kx1, kx2] and KY zone 2 =
			// [ky1, ky2], ky2 tied to "KX" becomes tied to kx2.
			foreach(Velroren.Welnenex.Aqualego.Business.DomainModel.Pest.Parameter par in parameters)
			{
				paramType = par.ParType;
				paramZone = par.ParZone;
				parameterName = par.ParNme;
				parameterTiedTo = par.TiedTo;
				if (parameterTiedTo != null && parameterTiedTo.Length > 0)
				{
					// Find the corresponding pilot point
					#region Find the corresponding pilot point
					Tuple<string, int> thisParameterType = new Tuple<string, int>(paramType, paramZone);
					List<string> thisParameterList = typeZonePilotpointDictionary[thisParameterType];
				
					Tuple<string, int> tiedParameterType = new Tuple<string, int>(parameterTiedTo, paramZone);
					List<string> tiedParameterList = typeZonePilotpointDictionary[tiedParameterType];

					// Tuple keys compare by value, so freshly built tuples find the entries added
					// in the first pass.
					int indexOfThisParameter = thisParameterList.FindIndex(x => x == parameterName);

					// The tied list must be at least as long as this parameter's list; otherwise
					// the indexer throws ArgumentOutOfRangeException.
					string pilotPointTiedTo = tiedParameterList[indexOfThisParameter];
					#endregion

					// Assign the pilot point
					#region Assign the corresponding pilot point
					par.TiedTo = pilotPointTiedTo;

					// get the value for the tied parameter and update the current parameter
					var tiedToParameter = parameters.Where(p1 => p1.ParNme == pilotPointTiedTo).FirstOrDefault();
					Dictionary<string, double> hardPointsList = (Dictionary<string, double>)context["HardPointList"];

					// When the pilot point it is tied to is a hard point, this parameter is also
					// recorded as one, under its own name with its own value. The indexer adds the
					// entry or overwrites it.
					if (hardPointsList.ContainsKey(tiedToParameter.ParNme))
					{
						hardPointsList[par.ParNme] = par.ParVal;
					}
					#endregion
				}

			}

			context["TypeZonePilotPointDictionary"] = typeZonePilotpointDictionary;
		}

		/// <summary>
		/// Removing the key and adding it back with the same list object has the net effect of
		/// appending the name to that key's list, or of starting a new list.
		/// </summary>
		private static void  AddToPilotPointDictionary(string paramType, int paramZone, string paramName, Dictionary<Tuple<string, int>, List<string>> paramTypeZonePilotPointsDictionary)
		{
			Tuple<string, int> pilotPointKey = new Tuple<string, int>(paramType, paramZone);
			List<string> pilotPointsList = new List<string>();

			// extract the pilot points list
			if (paramTypeZonePilotPointsDictionary.ContainsKey(pilotPointKey))
			{
				pilotPointsList = paramTypeZonePilotPointsDictionary[pilotPointKey];
				paramTypeZonePilotPointsDictionary.Remove(pilotPointKey);
			}
			else
			{
				pilotPointsList = new List<string>();
			}

			// Add the pilot point to the list, and update the dictionary
			pilotPointsList.Add(paramName);
			paramTypeZonePilotPointsDictionary.Add(pilotPointKey, pilotPointsList);
		}

		#endregion

		#region Criteria

		/// <summary>
		/// Marked serializable so it can travel through the CSLA data portal as fetch and delete
		/// criteria.
		/// </summary>
		[Serializable()]
		private class Criteria
		{
			private Guid m_id;

			public Guid Id
			{
				get { return m_id; }
			}

			/// <summary>
			/// new Guid throws FormatException when the text form of id is not a valid Guid.
			/// </summary>
			public Criteria(object id)
			{
				// The id is a Guid or its string form.
				m_id = new Guid(id.ToString());
			}
		}

		#endregion
	}
}

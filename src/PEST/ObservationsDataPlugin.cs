/*
 * Keeps a set of observation wells, each a point with timed observations, as a CSLA business
 * object that appears as a group node in the model explorer and hands its points to viewers and to
 * PEST. All points live in one dictionary keyed by Guid. The CSV round trip, the geometry queries
 * in GetObject, the statistics and UpdatePestModel all read that dictionary in its enumeration
 * order. The public constructor, GetClone, CloneAsPest and DataPortal_Fetch each rebuild the
 * action list, then the geometry updater, then the settings, in that order, because setting up the
 * settings reads the updater's geometry.
 */
namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    using System;
    using System.IO;
    using System.Reflection;
    using Csla;
    using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest;
    using Velroren.Welnenex.Aqualego.Tools.Writers;
    using Velroren.Welnenex.AquaMod.Backbone;
    using Velroren.Welnenex.AquaMod.Backbone.Services;
    using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
    using Velroren.Welnenex.AquaMod.Backbone.Utility;
    using Velroren.Welnenex.AquaMod.Backbone.WinForms;
    using Velroren.Welnenex.AquaMod.Business.Managers;
    using Velroren.Welnenex.AquaMod.Business.Model;
    using Velroren.Welnenex.AquaMod.Business.Utils;
    using Velroren.Welnenex.AquaMod.Exceptions;
    using Velroren.Welnenex.AquaMod.I18n;
    using Velroren.Welnenex.AquaMod.Interface;
    using Velroren.Welnenex.AquaMod.Schemas;
    using Velroren.Welnenex.AquaMod.Storage;
    using System.Collections.Generic;
    using System.Linq;
    using Velroren.Welnenex.AquaMod.Business.Plugins;
    using Evnevel.Business.Services.ApiInterface.SemanticModelInterface;
    using org.OpenMI.DevelopmentSupport;
    using Unity;
    using System.Runtime.Remoting.Messaging;
    using System.Collections;
    using System.Drawing;
    using System.Globalization;
    using Portal.Infrastructure.Interface;
    using WH.Common;

    /// <summary>
    /// Implements IExplorablePlugin for explorer and viewer use and IObservationGroup for PEST.
    /// Weight, target type and IsPESTGroup describe the group as a whole rather than single points.
    /// </summary>
    [Serializable]
    public class ObservationsDataPlugin : BusinessBase<ObservationsDataPlugin>, IExplorablePlugin, IObservationGroup
    {
        /// <summary>
        /// Stays Guid.Empty unless it is set. CloneAsPest sets it to the id of the group the PEST
        /// copy was made from.
        /// </summary>
        private Guid m_parentPluginId = Guid.Empty;
        /// <summary>
        /// Supplies the current geometry read by CreateDataObjectSettings and the manifest read by
        /// GetSchema. It is built from the shared static manifest.
        /// </summary>
        [NotUndoable]
        private GeometryUpdater m_geoUpdater;
        private SerializationMode m_serializationMode;
        private Guid m_id;
        private string m_name;
        private string m_description;
        /// <summary>
        /// The TargetType setter also recolours the points, and Unit maps this value to a unit
        /// string.
        /// </summary>
        private ObservationType m_targetType;
        /// <summary>
        /// Set to 1.0 by Initialize. The Weight setter rejects negative values.
        /// </summary>
        private double m_weight;
        private bool m_IsPESTGroup;

        /// <summary>
        /// Values are stored as object and cast to IObservationPoint or ObservationPoint wherever
        /// they are read, so a value of another type fails those casts. Positional access through
        /// ElementAt follows the dictionary's enumeration order.
        /// </summary>
        private Dictionary<Guid, object> m_obsPtCollection;

        /// <summary>
        /// Set only by Register. It carries the remove event after a delete, while the other events
        /// go through MessageBus.Instance().
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        IMessageBus m_messageBus;
        /// <summary>
        /// Static and filled once by the static constructor, so every instance and clone builds its
        /// GeometryUpdater from the same manifest.
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        private static Manifest m_manifest;

        /// <summary>
        /// It is not serialized, so MakeActionList rebuilds it on each construction path.
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        private ActionList m_actionList;
        /// <summary>
        /// Created lazily by Activate.
        /// </summary>
        [NonSerialized]
        [NotUndoable]
        private DataObjectSettings m_dataSettings;
        /// <summary>
        /// Grid looked up through the plugin manager to find layers for the CSV and to slice points
        /// by layer, row or column in GetObject.
        /// </summary>
        private Guid m_numericalGridId;

        /// <summary>
        /// Registers the group with the plugin manager and announces it as an explorer node
        /// labelled Observation Wells under the input plugin.
        /// </summary>
        public void AddToCMExplorer(object parent)
        {
            AddMe(parent);
            AddChildren();
        }

        /// <summary>
        /// Same registration as AddMe, except that the host node is the given addToObject id and
        /// the node text is Pest Observations.
        /// </summary>
        public void AddToCMExplorer(object parent, Guid addToObject)
        {
            ((IModel)Container.GetService<IPluginManager>()).Add(this);
            Event @event = new Event(this, Event_Type.MODEL_GROUP_ADD);
            @event.SetAttribute(Event_Attr_List.ID, Id);
            @event.SetAttribute(Event_Attr_List.GROUP_HOST_ID, addToObject);
            @event.SetAttribute(Event_Attr_List.NODE_TEXT, "Pest Observations");
            MessageBus.Instance().SendEvent(@event);
        }

        private void AddMe(object parent)
        {
            // The host id comes from the Unity container stored in the logical call context under
            // ContextContainer, resolved as the named Guid InputPluginID.
            IUnityContainer contextContainer = (IUnityContainer)CallContext.GetData("ContextContainer");
            Guid ObsID = this.Id;
            // Add this object to the object registry.
            ((IModel)Container.GetService<IPluginManager>()).Add(this);

            // The MODEL_GROUP_ADD event is sent after the object is in the registry. It carries
            // the object's id, the host id and the node text.
            Event @event = new Event(this, Event_Type.MODEL_GROUP_ADD);
            @event.SetAttribute(Event_Attr_List.ID, ObsID);
            @event.SetAttribute(Event_Attr_List.GROUP_HOST_ID, contextContainer.Resolve<Guid>("InputPluginID"));
            @event.SetAttribute(Event_Attr_List.NODE_TEXT, "Observation Wells");
            MessageBus.Instance().SendEvent(@event);
        }

        private void AddChildren()
        {
        }

        /// <summary>
        /// Takes the base clone, gives it a fresh id and rebuilds the helpers that are not
        /// serialized. The copy then has its own identity, CSV file name and settings entry, all of
        /// which are derived from the id.
        /// </summary>
        protected override object GetClone()
        {
            ObservationsDataPlugin dataPlug = base.GetClone() as ObservationsDataPlugin;
            dataPlug.m_id = System.Guid.NewGuid();
            // The action list comes first, then the geometry updater, then the settings, because
            // the settings step reads the updater's current geometry.
            dataPlug.MakeActionList();
            dataPlug.m_geoUpdater = new GeometryUpdater(m_manifest);
            dataPlug.CreateDataObjectSettings();
            return dataPlug;
        }

        /// <summary>
        /// Makes sure the settings object for this plugin's id has General and Operations sections.
        /// If the store lookup throws, it returns quietly with nothing registered; if the lookup
        /// returns null, it throws ArgumentNullException. General is registered only once, and when
        /// it is first added each point-type element of the current geometry triggers
        /// UpdateColorSettings.
        /// </summary>
        private void CreateDataObjectSettings()
        {
            ObjectSettings settingsObj;

            try
            {
                settingsObj = ServiceManager.Services.Get<SettingsService>().Store.GetObject(((IIdentifiable)this).Id);
            }
            catch
            {
                return;
            }

            if (settingsObj == null)
            {
                throw new ArgumentNullException("StoreUserInputToSettings error");
            }

            if (settingsObj.Value[StringKey.Path_General] == null)
            {
                settingsObj.RegisterSettings(new SettingsGeneral(), "General", "Viewer independent settings");

                // Element types are compared upper-cased, so Point, point and POINTS all match.
                // The colour update does not use the element, so several point elements only
                // repeat the same update.
                foreach (Velroren.Welnenex.AquaMod.Schemas.Geometry.TElement el in m_geoUpdater.CurrentGeometry.ElementCollection)
                {
                    string type = el.Type.ToUpper();
                    if ((type == "POINTS") || (type == "POINT"))
                    {
                        UpdateColorSettings();
                    }
                }
            }

            // Operations is checked on its own, so an object that already has General still gets
            // Operations if it lacks it.
            if (settingsObj.Value["/Operations"] == null)
            {
                settingsObj.RegisterSettings(new SettingsOperations(), "Operations", "Object operations");
            }
        }

        /// <summary>
        /// Starts with an empty name, the OBSWELL type, weight 1.0 and an empty point dictionary,
        /// then builds the helpers in the required order.
        /// </summary>
        public ObservationsDataPlugin()
        {
            Initialize(String.Empty, ObservationType.OBSWELL, new Dictionary<Guid, object>());
            MakeActionList();
            m_geoUpdater = new GeometryUpdater(m_manifest);
            CreateDataObjectSettings();
        }

        /// <summary>
        /// Reads the manifest once per process from the embedded resource. If this fails, the type
        /// cannot initialise at all.
        /// </summary>
        static ObservationsDataPlugin()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (StreamReader sr = new StreamReader(assembly.GetManifestResourceStream("Velroren.Welnenex.AquaMod.Business.PEST.Manifests.ObservationsDataPlugin.mft")))
            {
                Guard.ArgumentNotNull(sr.BaseStream, "sr.BaseStream");
                m_manifest = new Manifest(sr.BaseStream);
            }
        }

        /// <summary>
        /// Creates a new instance through the CSLA data portal.
        /// </summary>
        public static ObservationsDataPlugin NewObservationsDataPlugin()
        {
            return DataPortal.Create<ObservationsDataPlugin>();
        }

        /// <summary>
        /// Goes through the CSLA data portal to DataPortal_Fetch below. The id must be a Guid,
        /// because Criteria casts it.
        /// </summary>
        public static ObservationsDataPlugin GetObservationsDataPlugin(object id)
        {
            return DataPortal.Fetch<ObservationsDataPlugin>(new Criteria(id));
        }

        /// <summary>
        /// Goes to DataPortal_Delete with the same Criteria, which removes the stored object by id.
        /// </summary>
        public static void DeleteObservationsDataPlugin(object id)
        {
            DataPortal.Delete(new Criteria(id));
        }

        /// <summary>
        /// Assigns a new random id on every call and resets the weight to 1.0. The given dictionary
        /// is used as it is, not copied.
        /// </summary>
        private void Initialize(string name, ObservationType type, Dictionary<Guid, object> obsPtCollection)
        {
            m_id = Guid.NewGuid();
            m_weight = 1.0;
            m_name = name;
            m_targetType = type;
            m_obsPtCollection = obsPtCollection;
        }

        /// <summary>
        /// Sets the colour in the General/Info property table of this plugin's settings: orange for
        /// Head, lime green for every other type. Any failure, such as a missing settings object or
        /// section, is swallowed and the colour stays as it was.
        /// </summary>
        private void UpdateColorSettings()
        {
            try
            {
                ObjectSettings obj = ServiceManager.Services.Get<SettingsService>().Store.GetObject(((IIdentifiable)this).Id);
                PropertyTable pt = (PropertyTable)((PropertyTable)obj.Value["/General"])["/General/Info"];
                if (m_targetType == ObservationType.Head)
                {
                    pt[StringKey.Color] = Color.Orange;
                }
                else
                {
                    pt[StringKey.Color] = Color.LimeGreen;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the four user actions in this order: rename, delete, show attributes file, reload
        /// attributes. Index 0, rename, is the only one enabled explicitly here. Each handler's
        /// Action attribute gives its action type and menu text.
        /// </summary>
        private void MakeActionList()
        {
            m_actionList = new ActionList("ObservationsDataPlugin", Assembly.GetExecutingAssembly());

            m_actionList.AddAction(new ActionHandler(RenameObservationsData));
            m_actionList.AddAction(new ActionHandler(DeletObservationsDataPlugin));
            m_actionList.AddAction(new ActionHandler(ShowAttributesFile));
            m_actionList.AddAction(new ActionHandler(LoadAction));

            m_actionList.GetAction(0).Enabled = true;
        }

        /// <summary>
        /// Creates the dictionary on first use. A second point with an id that is already present
        /// is ignored, so the first point stays.
        /// </summary>
        public void AddObservationPoint(Guid id, object obsPoint)
        {
            if (m_obsPtCollection == null)
            {
                m_obsPtCollection = new Dictionary<Guid, object>();
            }

            if (!m_obsPtCollection.ContainsKey(id))
            {
                m_obsPtCollection.Add(id, obsPoint);
            }
        }

        /// <summary>
        /// Removing an id that is not present does nothing.
        /// </summary>
        public void RemoveObservationPoint(Guid id)
        {
            m_obsPtCollection.Remove(id);
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public object GetObservationPointById(Guid id)
        {
            object obsPoint;
            try
            {
                obsPoint = m_obsPtCollection[id];
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
            return obsPoint;
        }

        /// <summary>
        /// The index follows the dictionary's enumeration order. An index below 0, or at or past
        /// Count, returns null; for example, with 3 points, indexes 0 to 2 return points and 3
        /// returns null.
        /// </summary>
        public object GetObservationPointByIndex(int index)
        {
            if (index >= 0 && index < m_obsPtCollection.Count)
            {
                return m_obsPtCollection.ElementAt(index).Value;
            }
            return null;
        }

        public int ObservationPointCount
        {
            get
            {
                return m_obsPtCollection.Count;
            }
        }

        /// <summary>
        /// CSLA uses this value as the object's identity. It is the same m_id that Id exposes and
        /// that clones replace.
        /// </summary>
        protected override object GetIdValue()
        {
            return m_id;
        }

        /// <summary>
        /// Asks for confirmation with OK and Cancel. MODEL_REMOVE is sent only after OK and a
        /// successful Util.DeletePlugin, and it goes through the bus given to Register, so Register
        /// must have run before this action is used.
        /// </summary>
        [Action(Action_Type.DELETE, "Delete observations data plugin")]
        internal void DeletObservationsDataPlugin()
        {
            string message = AquaModResourceManager.GetResString("PEST_ObservationsCollection_ConfirmDeleteObservationData");
            string caption = AquaModResourceManager.GetResString("MessageBox_Warning");
            if (System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
            {
                if (Util.DeletePlugin(m_id, true))
                {
                    IEvent tempEvent = new Event(this, Event_Type.MODEL_REMOVE);
                    tempEvent.SetAttribute(Event_Attr_List.REMOVE_ID, m_id);
                    m_messageBus.SendEvent(tempEvent);
                }
            }
        }

        /// <summary>
        /// Does not change the name itself. It sends a rename-edit event with this object as sender
        /// and leaves the edit to whatever handles that event.
        /// </summary>
        [Action(Action_Type.RENAME, "Rename")]
        public void RenameObservationsData()
        {
            Event renameEvent = new Event(this, Event_Type.MODEL_ELEMENT_RENAME_EDIT);
            renameEvent.SetAttribute(Event_Attr_List.SENDER, this);
            MessageBus.Instance().SendEvent(renameEvent);
        }

        /// <summary>
        /// Writes the CSV at FileName, using the project's unit categories for the column headings
        /// and the model start date as the time origin, and returns SaveToCSV's result.
        /// </summary>
        private bool SaveAction()
        {
            UnitCategory[] unitCategories = Container.GetService<IBusinessFacade>().GetProject().UnitSettings.UnitCategories;
            double modelStartDate = GetModelStartDate();
            return SaveToCSV(FileName, unitCategories, modelStartDate);
        }

        /// <summary>
        /// The file is regenerated from the current points before it is opened, so it shows the
        /// object's present state. Process.Start opens it with the program the shell associates
        /// with the file.
        /// </summary>
        [Action(Action_Type.SHOW_ATTRIBUTES_FILE, "Show / Edit Attributes File...")]
        private void ShowAttributesFile()
        {
            if (SaveAction())
            {
                if (File.Exists(FileName))
                {
                    System.Diagnostics.Process.Start(FileName);
                }
            }
        }

        /// <summary>
        /// Reads back the CSV that ShowAttributesFile wrote, which may have been edited. Nothing
        /// happens if the file is missing. After a successful load, a DATA_RELOAD event carries
        /// this object and the id of its MODFLOW model ancestor.
        /// </summary>
        [Action(Action_Type.LOAD_ATTRIBUTES_FILE, "Reload Attributes...")]
        private void LoadAction()
        {
            string file = FileName;
            if (File.Exists(file))
            {
                double modelStartDate = GetModelStartDate();
                if (LoadFromCSV(file, modelStartDate))
                {
                    Event edit = new Event(null, Event_Type.DATA_RELOAD);
                    edit.SetAttribute(Event_Attr_List.MODEL_DATA_CUBE, this);
                    Guid modelID = PluginQueries.FindAncestor(Id, PluginType.MODFLOW_MODEL_PLUGIN);
                    edit.SetAttribute(Event_Attr_List.MODEL_ID, modelID);
                    MessageBus.Instance().SendEvent(edit);
                }
            }
        }

        /// <summary>
        /// One CSV per plugin id in the project data folder, named after the id. A clone gets a new
        /// id and so its own file.
        /// </summary>
        private string FileName
        {
            get
            {
                string filePath = Path.Combine(Util.ProjectDataDir, Id.ToString() + ".csv");
                return filePath;
            }
        }

        /// <summary>
        /// SaveToCSV subtracts this value from converted times and LoadFromCSV adds it back, so it
        /// must be in the same units CalendarConverter produces.
        /// </summary>
        private double GetModelStartDate()
        {
            return PluginQueries.GetStartDate(Id);
        }

        /// <summary>
        /// Resolves the object stored under NumericalGridId. A cell-centred grid is used directly;
        /// a DataCubePlugin supplies the first entry of its CellCenteredGrid object. Anything else,
        /// or no object, gives null, which SaveToCSV treats as having no grid.
        /// </summary>
        private ICellCenteredGrid GetCellCenteredGrid(Guid gridID)
        {
            IIdentifiable gridObject = ((IModel)Container.GetService<IPluginManager>()).GetObjectById(NumericalGridId) as IIdentifiable;
            ICellCenteredGrid nuGrid = gridObject as ICellCenteredGrid;
            if (nuGrid == null)
            {
                DataCubePlugin gridPlugin = gridObject as DataCubePlugin;
                if (gridPlugin != null)
                {
                    nuGrid = ((object[])gridPlugin.GetObject("CellCenteredGrid"))[0] as ICellCenteredGrid;
                }
            }
            return nuGrid;
        }

        /// <summary>
        /// Writes one header row, then one row per observation rather than per point. A well with
        /// three observations takes three rows repeating its name and coordinates, and a well with
        /// none takes no row. An existing file is deleted first; if that fails, an error is shown
        /// and false is returned before anything is written. Any later failure is shown, logged and
        /// also returns false.
        /// </summary>
        public bool SaveToCSV(string filePath, UnitCategory[] unitCategories, double modelStartDate)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    Aqualego.Tools.FileOperations.SafeDeleteFile(filePath, String.Format(AquaModResourceManager.GetResString("Error_EditAttributeInCSV_FailedToSave"), filePath));
                }
                catch (ApplicationException ae)
                {
                    Util.ShowErrorMsg(AquaModResourceManager.GetResString("Error_SaveAsCSVFile_CannotDelete"));
                    Logger.LogException(ae);
                    return false;
                }
            }
            try
            {
                string length = "";
                string time = "";
                // Headings get the default unit of the Length and Time categories in brackets. For
                // example, a Length unit described as m gives X(m); without such a category the
                // heading is just X.
                foreach (UnitCategory unitCategory in unitCategories)
                {
                    if (unitCategory.Name.Equals("Length"))
                    {
                        length = "(" + unitCategory.DefaultUnit.Description + ")";
                    }
                    if (unitCategory.Name.Equals("Time"))
                    {
                        time = "(" + unitCategory.DefaultUnit.Description + ")";
                    }
                }
                // LoadFromCSV reads these columns back by position, so their order matters: name,
                // X, Y, observation id, elevation, layer, time, head.
                using (CsvWriter csvWriter = new CsvWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write), null, null, false))
                {
                    csvWriter.WriteSeparatedItems(new string[] {
                        "Well Name",
                        String.Format("X{0}", length),
                        String.Format("Y{0}", length),
                        "Obs. ID",
                        String.Format("Obs. Elev.{0}", length),
                        "Layer",
                        String.Format("Obs. Time{0}", time),
                        String.Format("Head{0}", length)}
                    );
                    ICellCenteredGrid nuGrid = GetCellCenteredGrid(NumericalGridId);
                    foreach (object obj in ObservationPoints)
                    {
                        IIdentifiable id = obj as IIdentifiable;
                        IObservationPoint obspt = obj as IObservationPoint;
                        for (int i = 0; i < obspt.ObservationCount; i++)
                        {
                            // Numbers are written in the invariant culture so that a decimal comma
                            // cannot split a field and LoadFromCSV, which also parses invariantly,
                            // reads them back.
                            List<string> items = new List<string> { id.Caption, obspt.X.ToString(CultureInfo.InvariantCulture), obspt.Y.ToString(CultureInfo.InvariantCulture) };
                            IObservation obs = obspt.GetObservationByIndex(i) as IObservation;
                            items.Add((obs as IIdentifiable).Caption.ToString());
                            items.Add(obspt.Z.ToString(CultureInfo.InvariantCulture));
                            Tuple<int, int, int> lrc = new Tuple<int, int, int>(0, 0, 0);
                            // A point outside the grid has no layer, as when there is no grid.
                            if (nuGrid == null || !nuGrid.TryPointToLayerRowColumn(obspt.X, obspt.Y, obspt.Z, out lrc))
                            {
                                items.Add("Unknown");
                            }
                            else
                            {
                                // Layers in the sheet are one-based.
                                int layer = lrc.Item1 + 1; // layer is 1 to n, not 0 to n-1
                                items.Add(layer.ToString());
                            }
                            // Times are stored relative to the model start: the observation date
                            // is converted to a modified Julian value and the start is subtracted.
                            // An observation 10 units after the start is written as 10, and
                            // LoadFromCSV adds the start back.
                            double obsTime = CalendarConverter.Gregorian2ModifiedJulian(obs.Time);
                            obsTime -= modelStartDate;
                            items.Add(obsTime.ToString(CultureInfo.InvariantCulture));
                            items.Add(obs.Value.ToString(CultureInfo.InvariantCulture));
                            csvWriter.WriteSeparatedItems(items);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Util.ShowErrorMsg(ex.Message + AquaModResourceManager.GetResString("Error_ReadAttributeToCSVFile_General"));
                Logger.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the CSV written by SaveToCSV, skipping the header row and splitting rows on plain
        /// commas. Consecutive rows with the same well name, compared ignoring case, add
        /// observations to one point, and a new name starts a new point. For example, rows named
        /// W1, w1, W2 give two points with two and one observations. Rows are parsed into a local
        /// list before the dictionary is touched, so a bad row leaves the existing points in place
        /// and returns false.
        /// </summary>
        public bool LoadFromCSV(string filePath, double modelStartDate)
        {
            try
            {
                List<ObservationPoint> well = new List<ObservationPoint>();
                using (StreamReader sr = new StreamReader(filePath))
                {
                    sr.ReadLine();
                    string wellName = string.Empty;
                    ObservationPoint newPoint = null;
                    while (!sr.EndOfStream)
                    {
                        string[] s = sr.ReadLine().Split(',');
                        if (!wellName.Equals(s[0], StringComparison.InvariantCultureIgnoreCase))
                        {
                            wellName = s[0];
                            newPoint = new ObservationPoint();
                            newPoint.Id = Guid.NewGuid();
                            newPoint.Caption = wellName;
                            // Z is taken from the Obs. Elev. column. The layer column is derived
                            // on save and is not read back.
                            newPoint.X = Convert.ToDouble(s[1], CultureInfo.InvariantCulture);
                            newPoint.Y = Convert.ToDouble(s[2], CultureInfo.InvariantCulture);
                            newPoint.Z = Convert.ToDouble(s[4], CultureInfo.InvariantCulture);
                            well.Add(newPoint);
                        }
                        Observation newObs = new Observation();
                        newObs.Id = Guid.NewGuid();
                        // Each load creates new Guids for points and observations, so ids differ
                        // from those before the reload. The observation caption comes from the
                        // Obs. ID column.
                        newObs.Caption = s[3];
                        // Adds the model start back before converting, which turns the relative
                        // time into an absolute date and inverts SaveToCSV.
                        double julianTime = Convert.ToDouble(s[6], CultureInfo.InvariantCulture)+modelStartDate;
                        newObs.Time = CalendarConverter.ModifiedJulian2Gregorian(julianTime);
                        newObs.Value = Convert.ToDouble(s[7], CultureInfo.InvariantCulture);
                        newPoint.AddObservation(newObs.Id, newObs);
                    }
                }
                // Reached only after the whole file has parsed. The old points are then replaced
                // as a whole, not merged.
                if (m_obsPtCollection == null)
                {
                    m_obsPtCollection = new Dictionary<Guid, object>();
                }
                else
                {
                    m_obsPtCollection.Clear();
                }
                foreach (ObservationPoint point in well)
                {
                    m_obsPtCollection.Add(point.Id, point);
                }
                return true;
            }
            catch (Exception ex)
            {
                Util.ShowErrorMsg(ex.Message + AquaModResourceManager.GetResString("Error_ReadAttributeToCSVFile_General"));
                Logger.LogException(ex);
                return false;
            }
        }
        #region requared
        public Guid NumericalGridId
        {
            get
            {
                return m_numericalGridId;
            }
            set
            {
                m_numericalGridId = value;
            }
        }
        public ObservationType TargetType
        {
            get
            {
                return m_targetType;
            }
            set
            {
                m_targetType = value;
                UpdateColorSettings();
            }
        }
        /// <summary>
        /// Builds a new list holding every point's observations, point by point in dictionary
        /// order. The statistics below rebuild this list on each call.
        /// </summary>
        public List<IObservation> Observations
        {
            get
            {
                List<IObservation> obsList = new List<IObservation>();
                for (int i = 0; i < m_obsPtCollection.Count; i++)
                {
                    IObservationPoint point = m_obsPtCollection.ElementAt(i).Value as IObservationPoint;
                    for (int j = 0; j < point.ObservationCount; j++)
                    {
                        IObservation obs = point.GetObservationByIndex(j) as IObservation;
                        obsList.Add(obs);
                    }
                }
                return obsList;
            }
        }
        /// <summary>
        /// Zero is accepted; only negative values throw.
        /// </summary>
        public double Weight
        {
            get
            {
                return m_weight;
            }
            set
            {
                if (value < 0)
                {
                    throw new Exception("Weight cannot be negative");
                }
                m_weight = value;
            }
        }
        public bool IsPESTGroup
        {
            get
            {
                return m_IsPESTGroup;
            }
            set
            {
                m_IsPESTGroup = value;
            }
        }
        /// <summary>
        /// Returns a new list of the stored point objects, or an empty list when the dictionary has
        /// not been created. Changing the returned list does not change the group.
        /// </summary>
        public List<object> ObservationPoints
        {
            get
            {
                List<object> obsList = new List<object>();
                if (m_obsPtCollection == null)
                {
                    return obsList;
                }

                for (int i = 0; i < m_obsPtCollection.Count; i++)
                {
                    var point = m_obsPtCollection.ElementAt(i).Value;
                    obsList.Add(point);
                }
                return obsList;
            }
        }

        /// <summary>
        /// Takes the same steps as GetClone, then marks the copy as a PEST group and records this
        /// group's id as its parent.
        /// </summary>
        public object CloneAsPest()
        {
            ObservationsDataPlugin dataPlug = base.GetClone() as ObservationsDataPlugin;
            dataPlug.m_id = System.Guid.NewGuid();
            dataPlug.MakeActionList();
            dataPlug.m_geoUpdater = new GeometryUpdater(m_manifest);
            dataPlug.CreateDataObjectSettings();
            dataPlug.IsPESTGroup = true;
            dataPlug.ParentPluginId = this.Id;
            return dataPlug;
        }

        public Guid ParentPluginId
        {
            get
            {
                return m_parentPluginId;
            }
            set
            {
                m_parentPluginId = value;
            }
        }

        /// <summary>
        /// Changing Id also changes FileName, the settings key and the CSLA identity, since all of
        /// them read m_id.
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

        public PluginType Type
        {
            get
            {
                return PluginType.OBSERVATION_DATA;
            }
        }

        /// <summary>
        /// Keeps the bus for later events and subscribes to PLUGIN_ADD. Unregister removes the
        /// subscription only if a bus was set here.
        /// </summary>
        public void Register(IMessageBus message_bus)
        {
            m_messageBus = message_bus;

            m_messageBus.Subscribe(this, Event_Type.PLUGIN_ADD);
        }

        public void Unregister()
        {
            if (m_messageBus != null)
            {
                m_messageBus.Unsubscribe(this, Event_Type.PLUGIN_ADD);
            }
        }

        public IModel Model
        {
            get
            {
                return null;
            }
        }

        public void Command(IEvent event_arg)
        {
        }
        #endregion

        #region Csla Server Side Methods

        /// <summary>
        /// Carries the id for fetch and delete. The constructor casts the object argument to Guid,
        /// so any other type throws InvalidCastException.
        /// </summary>
        [Serializable()]
        private class Criteria
        {
            private Guid m_id;
            public Guid Id { get { return m_id; } }
            public Criteria(object id)
            {
                m_id = (Guid)id;
            }
        }

        private void DataPortal_Create(Criteria criteria)
        {
            Console.WriteLine("Create ObservationsDataPlugin");
        }

        /// <summary>
        /// Copies fields from an already cached object when there is one; otherwise it loads from
        /// persistence and caches this instance. Either way, the helpers that are not serialized
        /// are rebuilt afterwards in the usual order.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            try
            {
                object original = null;

                original = ObjectsCache.Instance().GetObjectById(criteria.Id);
                if (original != null)
                {
                    Persistence.Instance.ObjectFieldsCopy(original, this);
                }
                else
                {
                    Persistence.Instance.DataPortal_Fetch(criteria.Id, this, ref original);

                    ObjectsCache.Instance().Add(this);
                }
                MakeActionList();
                m_geoUpdater = new GeometryUpdater(m_manifest);
                CreateDataObjectSettings();
            }
            catch (Exception dpFetchEx)
            {
                throw dpFetchEx;
            }
        }

        /// <summary>
        /// Insert and update make the same persistence call, passing the current name.
        /// </summary>
        protected override void DataPortal_Insert()
        {
            Persistence.Instance.DoInsertUpdate(m_name, this, null);
        }

        protected override void DataPortal_Update()
        {
            Persistence.Instance.DoInsertUpdate(m_name, this, null);
        }

        /// <summary>
        /// Deleting itself goes through the same path as the static delete, using its own id.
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

        #region Custom Serialization

        /// <summary>
        /// Persistence fills this object's fields from the serialized data. GetObjectData below is
        /// its counterpart.
        /// </summary>
        protected ObservationsDataPlugin(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Persistence.Instance.SetObjectData(info, context, this);
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            Persistence.Instance.GetObjectData(info, context, this);
        }
        
        /// <summary>
        /// Forces the object dirty and checks the validation rules before the CSLA save.
        /// Serialization and validation failures return false; other exceptions propagate.
        /// </summary>
        public bool Save(string path)
        {
            MarkDirty();
            try
            {
                ValidationRules.CheckRules();
                // Serialization mode is switched to File only for the base Save call, and set
                // back also when Save throws.
                SerializationMode = SerializationMode.File;
                try
                {
                    Save();     // Call BusinessBase.Save()
                }
                finally
                {
                    SerializationMode = SerializationMode.ChildObject;
                }
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                return false;
            }
            catch (Csla.Validation.ValidationException)
            {
                return false;
            }
            return true;
        }
        
        public bool Load(string path)
        {
            return true;
        }

        public SerializationMode SerializationMode
        {
            get { return m_serializationMode; }
            set { m_serializationMode = value; }
        }

        #endregion

        /// <summary>
        /// Counts by building the full observation list each time.
        /// </summary>
        public int ObservationsNumber
        {
            get
            {
                return Observations.Count;
            }
        }

        /// <summary>
        /// Mean of all observation values; with no observations, 0.0/0 gives NaN. For example,
        /// values 2, 4 and 9 give 15/3 = 5.
        /// </summary>
        public double Average
        {
            get
            {
                double ave = 0.0;
                foreach (IObservation obs in Observations)
                {
                    ave += obs.Value;
                }
                return ave / ObservationsNumber;
            }
        }

        /// <summary>
        /// Returns double.MaxValue, its starting value, when there are no observations.
        /// </summary>
        public double Min
        {
            get
            {
                double min = double.MaxValue;

                foreach (IObservation obs in Observations)
                {
                    if (min > obs.Value)
                    {
                        min = obs.Value;
                    }
                }
                return min;
            }
        }

        /// <summary>
        /// Returns double.MinValue when there are no observations.
        /// </summary>
        public double Max
        {
            get
            {
                double max = double.MinValue;

                foreach (IObservation obs in Observations)
                {
                    if (max < obs.Value)
                    {
                        max = obs.Value;
                    }
                }
                return max;
            }
        }

        public string Unit
        {
            get
            {
                return ObservationTypeUnitService.GetUnit(m_targetType);
            }
        }

        public void Deactivate()
        {
        }

        /// <summary>
        /// Creates the settings helper on first activation. It builds the GUI template for this
        /// plugin's settings object only if none exists yet, so repeated activations reuse it.
        /// </summary>
        public void Activate()
        {
            ObjectSettings obj = ServiceManager.Services.Get<SettingsService>().Store.GetObject(((IIdentifiable)this).Id);
            if (m_dataSettings == null)
            {
                m_dataSettings = new DataObjectSettings();
            }
            if (m_dataSettings.GetDataSettingsGuiTemplate(obj) == null)
            {
                m_dataSettings.InitDataSettingsGuiTemplate(obj, this);
            }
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
        }

        public string GetSchema()
        {
            return m_geoUpdater.CurrentManifest.Properties["Geometry"].ToString();
        }

        /// <summary>
        /// Answers viewer queries by key. Schema keys describe six columns, Point returns every
        /// point, and keys containing Point/XY, Point/XZ or Point/YZ return only the points in one
        /// layer, row or column of the numerical grid. Each point result is six arrays: three
        /// coordinates, ids, part numbers that are all 0, and each point's index in the dictionary.
        /// Unknown keys give null.
        /// </summary>
        public object[] GetObject(string key)
        {
            if (string.Compare(key, "Point/Schema") == 0 || string.Compare(key, "*/Schema") == 0)
            {
                // The six columns are typed in the same order as the arrays the Point branch
                // returns: X, Y and Z as double, the id as Guid, then two ints.
                string[] type = new string[] { "double", "double", "double", "GUID", "int", "int" };
                string[] field = new string[] { "X", "Y", "Z", "Primary", "Parts", "Key/0D" };
                string[] customMap = new string[] { "X", "Y", "Z", "Features", "Parts", Selectors.Points };
                string[] description = new string[] { "", "", "", "", "", "" };

                return new object[] { type, field, customMap, description };
            }
            else if (string.Compare(key, "Point") == 0)
            {
                // The arrays are sized to the whole collection, so every point is returned and
                // primary[i] is simply i. Each value must be an ObservationPoint, or the cast
                // below throws.
                double[] px = new double[m_obsPtCollection.Count];
                double[] py = new double[m_obsPtCollection.Count];
                double[] pz = new double[m_obsPtCollection.Count];
                Guid[] pid = new Guid[m_obsPtCollection.Count];
                int[] parts = new int[m_obsPtCollection.Count];
                int[] primary = new int[m_obsPtCollection.Count];
                
                for (int i = 0; i < m_obsPtCollection.Count; i++)
                {

                    ObservationPoint point = (ObservationPoint)GetObservationPointByIndex(i);
                    px[i] = point.X;
                    py[i] = point.Y;
                    pz[i] = point.Z;
                    pid[i] = point.Id;
                    parts[i] = 0;
                    primary[i] = i;
                }
                return new object[] { px, py, pz, pid, parts, primary };
            }
            else if (key.Contains("Point/XY"))
            {
                List<double> xs = new List<double>();
                List<double> ys = new List<double>();
                List<double> zs = new List<double>();
                List<Guid> pid = new List<Guid>();
                List<int> parts = new List<int>();
                List<int> primary = new List<int>();

                try
                {
                    // The third path segment is the layer index and is used directly as
                    // zero-based; for example, Point/XY/2 compares against elevations 2 and 3.
                    int layInd = Convert.ToInt32(key.Split('/')[2]);

                    ICellCenteredGrid grid = ((IGrid3DContainer<double>)((IModel)Container.GetService<IPluginManager>()).GetObjectById(m_numericalGridId)).GetObjectByIndex(0) as ICellCenteredGrid;

                    // Cell edges are built from centres and widths: each left edge is X minus
                    // Dx/2, and one extra right edge closes the last cell. For example, X of 5,
                    // 15, 25 with Dx of 10 gives edges 0, 10, 20, 30, one more edge than cells.
                    double[] X = grid.X.ArrayCopy();
                    double[] Y = grid.Y.ArrayCopy();
                    double[] Dx = grid.Dx.ArrayCopy();
                    double[] Dy = grid.Dy.ArrayCopy();
                    double[] gridX = new double[X.Length + 1];
                    double[] gridY = new double[Y.Length + 1];
                    for (int i = 0; i < X.Length; i++)
                    {
                        gridX[i] = X[i] - Dx[i] / 2;
                    }
                    gridX[X.Length] = X[X.Length - 1] + Dx[X.Length - 1] / 2;
                    for (int i = 0; i < Y.Length; i++)
                    {
                        gridY[i] = Y[i] - Dy[i] / 2;
                    }
                    gridY[Y.Length] = Y[Y.Length - 1] + Dy[Y.Length - 1] / 2;

                    for (int i = 0; i < m_obsPtCollection.Count; i++)
                    {
                        ObservationPoint point = (ObservationPoint)GetObservationPointByIndex(i);

                        // Points whose column or row falls outside the grid are skipped.
                        int Xind = GetCellIndex(gridX, point.X);
                        if (Xind >= grid.Columns || Xind < 0) continue;
                        int Yind = GetCellIndex(gridY, point.Y);
                        if (Yind >= grid.Rows || Yind < 0) continue;

                        try
                        {
                            // A point is kept when Z is at most the layInd elevation and above the
                            // layInd+1 elevation. A point lying exactly on a shared elevation
                            // therefore goes with the layer whose upper value it equals. Any error
                            // for one point, such as an index past the last layer, skips only that
                            // point.
                            double layUp = grid.Elevation[layInd, Yind, Xind];
                            double layDown = grid.Elevation[layInd + 1, Yind, Xind];

                            if (point.Z <= layUp && point.Z > layDown)
                            {
                                xs.Add(point.X);
                                ys.Add(point.Y);
                                zs.Add(point.Z);
                                pid.Add(point.Id);
                                parts.Add(0);
                                primary.Add(i);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                catch (Exception ie)
                {
                    // Errors outside the per-point loop, such as a bad key or a missing grid, are
                    // logged and rethrown.
                    Logger.LogException(ie);
                    throw;
                }
                return new object[] { xs.ToArray(), ys.ToArray(), zs.ToArray(), pid.ToArray(), parts.ToArray(), primary.ToArray() };
            }
            else if (key.Contains("Point/XZ"))
            {
                List<double> xs = new List<double>();
                List<double> zs = new List<double>();
                List<Guid> pid = new List<Guid>();

                List<double> ys = new List<double>();
                List<int> parts = new List<int>();
                List<int> primary = new List<int>();

                try
                {
                    string[] keys = key.Split('/');

                    // The row number in the key is one-based and counted from the other end of the
                    // grid's row order. With 10 rows, Point/XZ/1 gives index 0, which the flip
                    // below turns into 9. The fourth segment scales Z and is parsed in the current
                    // culture.
                    int rowInd = Convert.ToInt32(keys[2]) - 1;
                    double zScale = Convert.ToDouble(keys[3]);
                    ICellCenteredGrid grid = ((IGrid3DContainer<double>)((IModel)Container.GetService<IPluginManager>()).GetObjectById(m_numericalGridId)).GetObjectByIndex(0) as ICellCenteredGrid;
                    
                    rowInd = grid.Rows - rowInd - 1;
                    double gridY1 = grid.Y[rowInd] - grid.Dy[rowInd] / 2;
                    double gridY2 = grid.Y[rowInd] + grid.Dy[rowInd] / 2;
                    double gridX1 = grid.X[0] - grid.Dx[0] / 2;
                    double gridX2 = grid.X[grid.Columns - 1] + grid.Dx[grid.Columns - 1] / 2;

                    for (int i = 0; i < m_obsPtCollection.Count; i++)
                    {
                        ObservationPoint point = (ObservationPoint)GetObservationPointByIndex(i);
                        // A point is kept if it lies inside the row's Y band and within the grid's
                        // overall X extent.
                        if (point.Y >= gridY1 && point.Y <= gridY2 && point.X >= gridX1 && point.X <= gridX2)
                        {
                            xs.Add(point.X);
                            // Z is multiplied by the scale. The arrays come back as X, then scaled
                            // Z, then Y, so the slice's own two axes come first.
                            zs.Add(point.Z * zScale);
                            ys.Add(point.Y);
                            pid.Add(point.Id);
                            parts.Add(0);
                            primary.Add(i);
                        }
                    }
                }
                catch (Exception ie)
                {
                    Logger.LogException(ie);
                    throw;
                }
                return new object[] { xs.ToArray(), zs.ToArray(), ys.ToArray(), pid.ToArray(), parts.ToArray(), primary.ToArray() };
            }
            else if (key.Contains("Point/YZ"))
            {
                List<double> ys = new List<double>();
                List<double> zs = new List<double>();
                List<Guid> pid = new List<Guid>();

                List<double> xs = new List<double>();
                List<int> parts = new List<int>();
                List<int> primary = new List<int>();

                try
                {
                    string[] keys = key.Split('/');

                    // The column number is one-based like the row number but is not flipped. Only
                    // the column's X band is tested, not the grid's Y extent.
                    int colInd = Convert.ToInt32(keys[2]) - 1;
                    double zScale = Convert.ToDouble(keys[3]);
                    ICellCenteredGrid grid = ((IGrid3DContainer<double>)((IModel)Container.GetService<IPluginManager>()).GetObjectById(m_numericalGridId)).GetObjectByIndex(0) as ICellCenteredGrid;
                    double gridX1 = grid.X[colInd] - grid.Dx[colInd] / 2;
                    double gridX2 = grid.X[colInd] + grid.Dx[colInd] / 2;

                    for (int i = 0; i < m_obsPtCollection.Count; i++)
                    {
                        ObservationPoint point = (ObservationPoint)GetObservationPointByIndex(i);
                        if (point.X >= gridX1 && point.X <= gridX2)
                        {
                            ys.Add(point.Y);
                            zs.Add(point.Z * zScale);
                            xs.Add(point.X);
                            pid.Add(point.Id);
                            parts.Add(0);
                            primary.Add(i);
                        }
                    }
                }
                catch (Exception ie)
                {
                    Logger.LogException(ie);
                    throw;
                }
                return new object[] { ys.ToArray(), zs.ToArray(), xs.ToArray(), pid.ToArray(), parts.ToArray(), primary.ToArray() };
            }
            return null;
        }

        /// <summary>
        /// Maps a coordinate to the cell whose left edge is at or below it, using a binary search
        /// over ascending edges. An exact match returns that edge's index; otherwise the complement
        /// gives the insertion point and one is subtracted. With edges 0, 10, 20, 30: 15 gives 1,
        /// 10 gives 1, -5 gives -1, and 30 or 35 give 3, which the callers reject as at or past the
        /// cell count.
        /// </summary>
        private static int GetCellIndex(double[] array, double value)
        {
            int index = Array.BinarySearch(array, value);
            if (index < 0)
            {
                index = ~index;
                index--;
            }
            return index;
        }

        public void RemapOnRefine(IDataCube refinedGridPlugin, ICellCenteredGrid refinedGrid, Func<int, Tuple<int, double>> layerMap)
        {
        }

        /// <summary>
        /// Drops every point that TryPointToLayerRowColumn cannot place in the subgrid. The ids are
        /// gathered first and removed afterwards, because removing from the dictionary while
        /// enumerating its Keys throws InvalidOperationException.
        /// </summary>
        public void RemapOnSubgrid(IDataCube subGridPlugin, ICellCenteredGrid subGrid, Func<int, Tuple<int, double>> columnMap, Func<int, Tuple<int, double>> rowMap)
        {
            List<Guid> ptIdToDelete = new List<Guid>();
            Tuple<int, int, int> lrc;
            foreach (Guid id in m_obsPtCollection.Keys)
            {
                ObservationPoint point = m_obsPtCollection[id] as ObservationPoint;
                if (!subGrid.TryPointToLayerRowColumn(point.X, point.Y, point.Z, out lrc))
                {
                    ptIdToDelete.Add(id);
                }
            }
            foreach (Guid id in ptIdToDelete)
            {
                this.RemoveObservationPoint(id);
            }
        }

        public void RemapOnHRefine(IDataCube subGridPlugin, ICellCenteredGrid subGrid, IGridMapper gridMapper)
        {
        }

        public void RemapOnVRefine(IDataCube subGridPlugin, ICellCenteredGrid subGrid, IGridMapper gridMapper)
        {
        }

        /// <summary>
        /// Deferred iterator: each enumeration walks the dictionary anew and casts every value to
        /// ObservationPoint, giving null for other types.
        /// </summary>
        private IEnumerable<ObservationPoint> GetPointEnumerator()
        {
            foreach (KeyValuePair<Guid, object> kv in m_obsPtCollection)
            {
                yield return kv.Value as ObservationPoint;
            }
        }
        /// <summary>
        /// Enumerates a point's observations by iterating the point itself. An unknown id throws
        /// KeyNotFoundException.
        /// </summary>
        private IEnumerable<Observation> GetObservationEnumerator(Guid pointId)
        {
            ObservationPoint p = m_obsPtCollection[pointId] as ObservationPoint;
            foreach (Observation obs in p)
            {
                yield return obs;
            }
        }

        /// <summary>
        /// Adds this group to a PEST project and writes the bore, sample and instruction files plus
        /// the mod2obs input. The context must supply the delegates GetGroupName,
        /// GetObservationName, GetObservationPointLayer and GetObservationPointsWeight, plus
        /// LayerCount, TimeExtrapolationLimit and StartDate; a missing key throws
        /// KeyNotFoundException, which is not wrapped. Only a missing run folder is caught, and it
        /// is rethrown as an InternalException with a localized message.
        /// </summary>
        public void UpdatePestModel(PestProject pcf, Dictionary<string, object> context)
        {
            try
            {
                Func<string, string> GetGroupName = (Func<string, string>)context["GetGroupName"];
                Func<string, string> GetObservationName = (Func<string, string>)context["GetObservationName"];
                string modelEngineSolution = string.Empty;
                if (context.ContainsKey("MODFLOWEngine"))
                {
                    modelEngineSolution = (string)context["MODFLOWEngine"];
                }
                // The engine name selects the run folder. When it is absent or blank, MODFLOW-2000
                // is used.
                if (string.IsNullOrWhiteSpace(modelEngineSolution))
                {
                    modelEngineSolution = "MODFLOW-2000";
                }

                int obsWellCounter = 0;
                Func<ObservationPoint, int> GetObservationPointLayer = (Func<ObservationPoint, int>)context["GetObservationPointLayer"];
                string[] obsNames = GetPointEnumerator().Select(s => s.Caption).ToArray();
                Guid[] ids = GetPointEnumerator().Select(p => p.Id).ToArray();
                ObservationPoint[] points = GetPointEnumerator().Select(p => p).ToArray();
                Observation[][] observations = new Observation[points.Length][];

                // Each call adds a new observation group, named from this group's caption through
                // GetGroupName.
                ObservationGroup og = pcf.D_ObservationGroupSection.ObservationGroups.AddNew();
                og.ObgNme = GetGroupName(Caption);
                Guid modelID = PluginQueries.FindAncestor(Id, PluginType.MODFLOW_MODEL_PLUGIN);
                // All three files, and the mod2obs input written later, go to the same engine run
                // folder of the MODFLOW model ancestor.
                string outFileName = Path.Combine(Util.GetEngineRunFolder(modelID, "MODFLOW", modelEngineSolution, false), "pest.bores.dat");
                string smpFileName = Path.Combine(Util.GetEngineRunFolder(modelID, "MODFLOW", modelEngineSolution, false), "pest.heads.smp");
                string insFile = Path.Combine(Util.GetEngineRunFolder(modelID, "MODFLOW", modelEngineSolution, false), "pest.heads.ins");

                //setup pest model output instruction
                ModelIO o_mio = pcf.G_ModelIO.ModelOutputInstructions.AddNew();
                // The instruction file is referenced by file name only. The model output it reads
                // is pest.mod2obs.out, the same name CreateMod2ObsInput writes as its last line.
                o_mio.InstructionFile = Path.GetFileName(insFile);
                o_mio.ModelFile = "pest.mod2obs.out";

                // Every instruction line reads its value from the same fixed column range, written
                // as offset:dataWidth, here 39:56.
                int offset = 39;
                int dataWidth = 56;
                Func<ObservationPoint, double> GetObservationPointsWeight = (Func<ObservationPoint, double>)context["GetObservationPointsWeight"];

                using (StreamWriter swBore = new StreamWriter(outFileName))
                {
                    using (StreamWriter swObs = new StreamWriter(smpFileName))
                    {
                        using (StreamWriter swIns = new StreamWriter(insFile))
                        {
                            // Header line of the instruction file, written once before any
                            // observation line.
                            swIns.WriteLine("pif #");

                            // Points are processed in dictionary order and named by GetBoreName,
                            // so the first becomes BH1 and the next BH2. Numbering restarts at BH1
                            // on every call because the counter is local.
                            for (int ind = 0; ind < points.Length; ind++)
                            {
                                ObservationPoint point = points[ind];
                                double weight = GetObservationPointsWeight(point);
                                string boreID = GetBoreName(ref obsWellCounter);
                                // Bore line: the bore id, X and Y in invariant format, and the
                                // layer from the context delegate.
                                swBore.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", boreID, point.X, point.Y, GetObservationPointLayer(point)));

                                observations[ind] = GetObservationEnumerator(ids[ind]).Select(o => o).ToArray();
                                // For each observation, one sample line and one instruction line
                                // are written in the same order, so the nth instruction matches
                                // the nth sample. A PEST observation is also added with the group
                                // name, the value and the point's weight.
                                foreach (var obs in observations[ind])
                                {
                                    // The date is month/day/year with / forced as the separator,
                                    // and the time uses a 24-hour clock, so one in the afternoon
                                    // gives 13:00:00.
                                    swObs.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", boreID,
                                        obs.Time.ToString("MM/dd/yyyy", new System.Globalization.DateTimeFormatInfo { DateSeparator = "/" }),
                                        obs.Time.ToString("HH:mm:ss", CultureInfo.InvariantCulture), obs.Value));

                                    Aqualego.Business.DomainModel.Pest.Observation pestObs = pcf.E_Observations.Observations.AddNew();
                                    pestObs.ObgNme = og.ObgNme;
                                    pestObs.ObsVal = obs.Value;
                                    pestObs.Weight = weight;
                                    // Observation names come from GetObservationName applied to an
                                    // OH prefix built from the observation date.
                                    string observationID = MakeObservationPrefix(obs);
                                    pestObs.ObsNme = GetObservationName(observationID);
                                    // One instruction line per observation, naming the PEST
                                    // observation in brackets and followed by the column range.
                                    swIns.WriteLine("l1 [{0}]{1}:{2}", pestObs.ObsNme, offset, dataWidth);
                                }
                            }
                        }
                    }
                }
                //write mod2obs input file
                string mod2ObsPath = Path.Combine(Util.GetEngineRunFolder(modelID, "MODFLOW", modelEngineSolution, false), "pest.mod2obs.in");
                // The casts expect LayerCount to be an int, TimeExtrapolationLimit a double and
                // StartDate a DateTime; any other boxed type throws InvalidCastException.
                int layers = (int)context["LayerCount"];
                double timeExtrapolationLimit = (double)context["TimeExtrapolationLimit"];
                CreateMod2ObsInput(mod2ObsPath, (DateTime)context["StartDate"], layers, timeExtrapolationLimit);
            }
            catch (DirectoryNotFoundException fe)
            {
                Logger.LogException(fe);
                string message = AquaModResourceManager.GetResString("Error_UpdatePestWithObservation") + ": " + fe.Message;
                throw new InternalException(InternalException.Errors.DIRECTORY_NOT_FOUND_ERROR, message);
            }
        }

        /// <summary>
        /// Increments the caller's counter before formatting, so a counter of 0 becomes 1 and the
        /// result is BH1.
        /// </summary>
        public string GetBoreName(ref int id)
        {
            id++;
            return string.Format("BH{0}", id);
        }
        /// <summary>
        /// The prefix depends only on the date: OH followed by month-day-year with hyphens. Two
        /// observations on the same day get the same prefix before it is passed to
        /// GetObservationName.
        /// </summary>
        private static string MakeObservationPrefix(Observation obs)
        {
            string prefix = "OH";
            return string.Format("{0}{1}", prefix, obs.Time.ToString("MM-dd-yyyy"));
        }

        /// <summary>
        /// Writes the mod2obs input lines in a fixed order. The bore file name appears twice,
        /// followed by the sample file from UpdatePestModel, and the last line names
        /// pest.mod2obs.out, which the instruction file reads. The start date and time use the same
        /// formats as the sample file, and the extrapolation limit is written in invariant format.
        /// </summary>
        private void CreateMod2ObsInput(string fileName, DateTime startDate, int layers, double timeExtrapolationLimit)
        {
            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.WriteLine("pest.spc");
                sw.WriteLine("pest.bores.dat");
                sw.WriteLine("pest.bores.dat");
                sw.WriteLine("pest.heads.smp");
                sw.WriteLine("pest.hds");
                sw.WriteLine("f");
                sw.WriteLine("1e20");
                sw.WriteLine("d");
                sw.WriteLine(startDate.ToString("MM/dd/yyyy", new System.Globalization.DateTimeFormatInfo { DateSeparator = "/" }));
                sw.WriteLine(startDate.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
                sw.WriteLine(layers);
                sw.WriteLine(timeExtrapolationLimit.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("pest.mod2obs.out");
            }
        }
    }
}

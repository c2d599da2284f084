/*
 * Builds the plugin's entries in the shared settings store and writes the plugin out in file
 * serialization mode. CreateSettings is the entry point. It fetches the ObjectSettings stored
 * under Id and registers the General and Operations tables when they are absent. It fills the
 * General info, details and statistics tables once per instance, then makes sure a GUI template
 * exists and registers the general property pages. Each Init*Settings helper builds one style
 * setting under a path prefix, adds a PropertySpec for it to the viewer table and stores the
 * setting under that same path. InitViewerSettingsGuiTemplate reuses or creates the data template
 * and then gives it a fresh viewer node.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using WH.Common;
using Velroren.Welnenex.AquaMod.Business.Utils;
using System.Windows.Forms;
using SettingsColor = Velroren.Welnenex.AquaMod.Backbone.WinForms.SettingsColor;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.PEST 
{
	public partial class ZoneParameterPlugin  {
        #region Private copy of IPersistable interface members

        /// <summary>
        /// Runs the CSLA Save while m_serializationMode is File, so any serialization code running
        /// inside it sees File through the SerializationMode property. A SerializationException is
        /// wrapped in an InternalException; on success the method returns true.
        /// </summary>
        public bool Save(string path)
        {
            // CSLA's Save skips the data portal for an object that is not dirty, so marking it
            // first makes Save always reach DataPortal_Update, which writes through Persistence.
            MarkDirty();
            try
            {
                m_serializationMode = SerializationMode.File;
                // The mode is reset to Normal even when Save throws.
                Save();
            }
            catch (SerializationException e)
            {
                // Only SerializationException is wrapped here; any other exception from Save
                // propagates as it is.
                throw new InternalException(InternalException.Errors.Unknown,
                                            "Error serializing ZoneParameterPlugin!", e);
            }
            finally
            {
                m_serializationMode = SerializationMode.Normal;
            }

            return true;
        }

        public bool Load(string path)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region private constructor

		private void MakeFixedFieldDescriptors()
		{
		}
		#endregion

	    #region private methods

        /// <summary>
        /// Callers are Activate, ISettings.CreateSettings, RegisterExternalSettings and the
        /// Settings action. It can be called again and again: the table registrations are guarded
        /// by null checks, and the general values are written only the first time for each
        /// instance.
        /// </summary>
        private void CreateSettings()
        {
            ObjectSettings objSettings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(Id);
            // The store must already hold an entry for this Id. Without one this throws, so the
            // object has to be known to the settings store before it is activated.
            if (objSettings == null) 
                throw new ArgumentNullException("StoreUserInputToSettings error");

            if (objSettings.Value[StringKey.Path_General] == null) //Viewer independent settings during viewer or Model deserialization.
                objSettings.RegisterSettings(new SettingsGeneral(), "General", "Viewer independent settings");

            // Each table is registered only when it is missing, so a repeated call does not
            // replace a table that already holds values.
            if (objSettings.Value["/Operations"] == null)
                objSettings.RegisterSettings(new SettingsOperations(), "Operations", "Object operations");

            // m_generalSettingsCreated has no NonSerialized attribute, so the deserialization
            // constructor restores it. An instance that already filled the General tables
            // therefore does not refill them and does not overwrite edited values.
            if (!m_generalSettingsCreated)
            {
                CreateGeneralSettings(objSettings);
                m_generalSettingsCreated = true;
            }

            // The template step and the page registration run on every call, after the values they
            // show are in place.
            InitGeneralGuiTemplates( objSettings);

            AddGeneralPropertyPages(objSettings);
        }

        /// <summary>
        /// Builds the data-settings template only when DataSettings finds none. An existing
        /// template is kept, including a viewer node that InitViewerSettingsGuiTemplate may have
        /// added.
        /// </summary>
        private void InitGeneralGuiTemplates( ObjectSettings objSettings)
        {
            if (DataSettings.GetDataSettingsGuiTemplate(objSettings) == null)
            {
                InitDataSettingsGuiTemplate(objSettings);
            }
        }

        /// <summary>
        /// Registers the general pages through the lazily created DataObjectSettings, then hides
        /// panel2 on both statistics pages. A page that was not registered comes back null and is
        /// skipped. A page of another type would make the cast throw.
        /// </summary>
        private void AddGeneralPropertyPages(ObjectSettings objSettings)
        {
            DataSettings.RegisterGeneralPages(objSettings, this);
            var pageGeneralStatistics = (PageGeneralStatistics)objSettings.Pages[StringKey.Path_GeneralStatistics];
            if (pageGeneralStatistics != null) pageGeneralStatistics.GeneralInfoPage.panel2.Visible = false;

            var pageGeneralStatisticsGeneral = (PageGeneralStatisticsGeneral)objSettings.Pages[StringKey.Path_GeneralStatisticsGeneral];
            if (pageGeneralStatisticsGeneral != null) pageGeneralStatisticsGeneral.panel2.Visible = false;
        }

        /// <summary>
        /// Each helper casts its sub-table out of the General table and writes into it, so the
        /// Info, Details and Statistics sub-tables must already be present once the General table
        /// is registered.
        /// </summary>
        private void CreateGeneralSettings(ObjectSettings objSettings)
        {
            var generalSettings = (PropertyTable)objSettings.Value[StringKey.Path_General];
            CreateGeneralInfoSettings(generalSettings);
            CreateGeneralDetailsSettings(generalSettings);
            CreateGeneralStatisticsSettings(generalSettings);
        }

        /// <summary>
        /// Goes down two levels, to Statistics and then to its General table, and sets only the
        /// Summary entry.
        /// </summary>
        private void CreateGeneralStatisticsSettings(PropertyTable general)
        {
            var gsSettings = (PropertyTable)general[StringKey.Path_GeneralStatistics];
            ((PropertyTable) gsSettings[StringKey.Path_GeneralStatisticsGeneral])[StringKey.Summary] = "Summary";
        }

        private void CreateGeneralDetailsSettings(PropertyTable general)
        {
            // Using the table returned by the cast would throw if the Details sub-table were
            // absent.
            var detailsSettings = (PropertyTable)general[StringKey.Path_General_Details];
            // Reads the coordinate-system id of the current project through the business facade
            // and stores it as text. This runs at the first settings creation, so a project must
            // be open by then.
            detailsSettings["GeoInfo"] = Container.GetService<IBusinessFacade>().GetProject().CoordinateSystem.Coordinate.Id.ToString();
            // WarningCount, ErrorCount and RecordIgnoredCount each get a new dictionary with a
            // single DataObject entry set to zero. These are the starting counters for a new
            // instance.
            detailsSettings["WarningCount"] = new System.Collections.Generic.Dictionary<string, int>();
            ((System.Collections.Generic.Dictionary<string, int>
             ) detailsSettings["WarningCount"]).Add("DataObject", 0);
            detailsSettings["ErrorCount"] = new System.Collections.Generic.Dictionary<string, int>();
            ((System.Collections.Generic.Dictionary<string, int>
             ) detailsSettings["ErrorCount"]).Add("DataObject", 0);
            detailsSettings["RecordIgnoredCount"] = new System.Collections.Generic.Dictionary<string, int>();
            ((System.Collections.Generic.Dictionary<string, int>
             ) detailsSettings["RecordIgnoredCount"]).Add("DataObject", 0);
        }

        /// <summary>
        /// Copies the CSLA Caption and Description into the Info table. They should be set before
        /// the first CreateSettings call, as NewZoneParameterPlugin does. Type is fixed text and
        /// DataSource comes from a resource string.
        /// </summary>
        private void CreateGeneralInfoSettings(PropertyTable general)
        {
            var infoSettings = (PropertyTable)general[StringKey.Path_General_Info];
            infoSettings["Name"] = Caption;
            infoSettings["Type"] = "Cell Zone"; 
            infoSettings["DataSource"] = AquaModResourceManager.GetResStringNoThrow("Label_UserCreated");
            infoSettings["Description"] = Description;
            // Reads the raw m_id field instead of going through the Id property.
            infoSettings["Id"] = m_id.ToString();
        }

        #region GuiTemplate

        /// <summary>
        /// Builds a new template whose General node has Info, Details and Statistics children, and
        /// nests a General node under Statistics. Assigning it replaces any template already on the
        /// settings, including a viewer node.
        /// </summary>
        private void InitDataSettingsGuiTemplate(ObjectSettings settings)
        {
            var template = new GuiTemplate();
            var general = template.General;
            {
                // make a general node and add data settings templates to it.
                template.Add(general, AquaModResourceManager.GetResString("DataSettings_InfoNode"), "/Info");
                template.Add(general, AquaModResourceManager.GetResString("DataSettings_DetailsNode"), "/Details");
                // The Statistics node is kept in a variable because its own General child is added
                // under it on the next line.
                TNode statisticsNode = template.Add(general, AquaModResourceManager.GetResString("DataSettings_StatisticsNode"), "/Statistics");
                template.Add(statisticsNode, AquaModResourceManager.GetResString("DataSettings_GeneralNode"), "/General");
            }
            settings.GuiTemplate = template;
        }
        #endregion
        #region Style multiple page vertical tab

        /// <summary>
        /// The setting's own default path is appended to the given prefix, and both the
        /// PropertySpec and the stored value use the combined path. The category starts as
        /// Elevation. The class count and color table are then taken from that category's render
        /// color template.
        /// </summary>
        private void InitColorSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
		{
			var colorSetting = new SettingsColor();
            colorSetting.Path = path + colorSetting.Path;
			s4v.Properties.Add(new PropertySpec(colorSetting.Path, colorSetting.GetType(), Terminology.Plugin_Property_Category, Terminology.Plugin_Setting_Color));
            colorSetting[StringKey.Attribute] = 0;  
            colorSetting[StringKey.Category] = "Elevation";   // this will get replaced when the model builds the datasetviewer
			colorSetting[StringKey.GlobalTemplate] = false;
			colorSetting[StringKey.Stretched] = true;
            colorSetting[StringKey.NumOfClass] = 7;    // this will get replaced when the model builds the datasetviewer
			var colortemplate = ServiceManager.Services.Get<RenderService>().ColorTemplates;

			// The template is looked up by the category string set above. Its NumberOfClass
			// replaces the 7 written earlier: a template with 5 classes gives 5-element colors and
			// numbers arrays.
			int numberOfClasses = colortemplate[((string)colorSetting[StringKey.Category])].NumberOfClass;
			colorSetting[StringKey.NumOfClass] = numberOfClasses;			// default number of class
			Color[] colors = new Color[numberOfClasses];			// will get replaced when the model builds the datasetviewer
			float[] numbers = new float[numberOfClasses];

			// InterpolateColors fills both arrays in place through ref for the given class count.
			// Only the colors array is kept, as the ColorTable.
			colortemplate[((string)colorSetting[StringKey.Category])].InterpolateColors(ref numbers, ref colors, (int)colorSetting[StringKey.NumOfClass]);
			colorSetting[StringKey.ColorTable] = colors;
			s4v[colorSetting.Path] = colorSetting;
		}

		/// <summary>
		/// Uses the same pattern as InitColorSettings: the prefix plus the legend's default path
		/// keys both the PropertySpec, in category Style as Legend, and the stored setting. The
		/// values that follow are fixed defaults for size, font and position.
		/// </summary>
		private void InitColorLegendSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
		{
			var legendSetting = new SettingsGridColorLegend();
			legendSetting.Path = path + legendSetting.Path;
			s4v.Properties.Add(new PropertySpec(legendSetting.Path, legendSetting.GetType(), "Style", "Legend"));
			legendSetting[StringKey.Color] = Color.White;
			legendSetting[StringKey.Size] = 12;
			legendSetting[StringKey.FontColor] = Color.White;
			legendSetting[StringKey.FontSize] = 10;
			legendSetting[StringKey.X] = 5;
			legendSetting[StringKey.Y] = 5;
			legendSetting[StringKey.NumOfClass] = 8;  // this will get replaced when the model builds the datasetviewer
			legendSetting[StringKey.NumOfDecimal] = 2;
			s4v[legendSetting.Path] = legendSetting;
		}

		/// <summary>
		/// Unlike the color and legend helpers, the path suffix is the literal /Isolines rather
		/// than the setting's own default path.
		/// </summary>
		private void InitIsolinesSettings(ObjectSettings objectSettings, PropertyTable s4v, string path)
		{
			var isolinesSetting = new SettingsGridIsolines();
			isolinesSetting.Path = path + @"/Isolines";
			s4v.Properties.Add(new PropertySpec(isolinesSetting.Path, isolinesSetting.GetType(), "Style", "Isolines"));
            isolinesSetting[StringKey.ShowAllOption] = false;
			isolinesSetting[StringKey.ColorOption] = ColorOption.Color;
			isolinesSetting[StringKey.Transparency] = 0;
			isolinesSetting[StringKey.Color] = Color.Wheat;
			isolinesSetting[StringKey.ShowActiveZone] = false;
			isolinesSetting[StringKey.ShowInCutaway] = false;
			isolinesSetting[StringKey.UseVirtualGrid] = true;
			// By default contours are set by count (8) because UseNumberOfContours is true. No
			// polyline is linked, since the id is Guid.Empty.
			isolinesSetting[StringKey.NumberOfContour] = 8;
			isolinesSetting[StringKey.StartValue] = 0.0;
			isolinesSetting[StringKey.AttributeName] = string.Empty;
			isolinesSetting[StringKey.Interval] = 0.0;
			isolinesSetting[StringKey.SliceOption] = SliceOption.Running;
			isolinesSetting[StringKey.SliceNumber] = 0;
			isolinesSetting[StringKey.Polylines] = Guid.Empty;
			isolinesSetting[StringKey.PolylinesName] = string.Empty;
			isolinesSetting[StringKey.LineWidth] = 1;
			isolinesSetting[StringKey.LineTypeOption] = LineSymbol.Arrow;
			isolinesSetting[StringKey.Interval] = 0.0;
			isolinesSetting[StringKey.UseNumberOfContours] = true;
			isolinesSetting[StringKey.NumOfDecimal] = 2;
			isolinesSetting[StringKey.ShowLabelOption] = true;
			isolinesSetting[StringKey.FontSize] = 14;
			isolinesSetting[StringKey.FontColor] = Color.White;

			// Both cutoffs start disabled, so their levels of 0.0 have no effect until a Use flag
			// is set.
			isolinesSetting[StringKey.UpperCutoffsLevel] = 0.0;
			isolinesSetting[StringKey.UseUpperCutoffs] = false;
			isolinesSetting[StringKey.LowerCutoffsLevel] = 0.0;
			isolinesSetting[StringKey.UseLowerCutoffs] = false;

			isolinesSetting[StringKey.Ax] = 0.0;
			isolinesSetting[StringKey.Ay] = 0.0;
			isolinesSetting[StringKey.Az] = 0.0;
			isolinesSetting[StringKey.Ad] = 0.0;
			s4v[isolinesSetting.Path] = isolinesSetting;
		}

        /// <summary>
        /// Makes sure the settings carry a template, building the data template if needed. It then
        /// replaces any viewer node with an empty TNode. When a viewer node was already present,
        /// /Style is removed first, so each call leaves a single fresh viewer section.
        /// ClearViewerSettingsGuiTemplate undoes this on Deactivate.
        /// </summary>
        private void InitViewerSettingsGuiTemplate(ObjectSettings settings)
        {
            GuiTemplate template = settings.GuiTemplate;
            if (template == null)
            {
                InitDataSettingsGuiTemplate(settings);
                template = settings.GuiTemplate;
            }
            if (template.Viewer != null)
                template.RemoveNode("/Style");
            template.Viewer = new TNode(); // add the viewer template
        }

        #endregion

	    #endregion
    }
}

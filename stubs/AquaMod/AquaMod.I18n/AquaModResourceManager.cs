// Stand-in for the host application: the host's localized texts, here the English texts of the
// keys the PEST module asks for.
using System.Collections.Generic;
using System.Resources;

namespace Velroren.Welnenex.AquaMod.I18n
{
    public class AquaModResourceManager
    {
        private static readonly AquaModResourceManager m_instance = new AquaModResourceManager();

        private static readonly Dictionary<string, string> m_texts = new Dictionary<string, string>
        {
            { "CreatePilotPoints", "Create Pilot Points" },
            { "DataSettings_InfoNode", "Info" },
            { "DataSettings_DetailsNode", "Details" },
            { "DataSettings_StatisticsNode", "Statistics" },
            { "DataSettings_GeneralNode", "General" },
            { "DeletePESTRun", "Delete this PEST optimization run?" },
            { "Error_EditAttributeInCSV_FailedToSave", "The attribute file {0} could not be saved." },
            { "Error_PEST_NoZoneParameterAvailable", "The run has no gridded input for this parameter." },
            { "Error_ReadAttributeToCSVFile_General", " The attribute file could not be processed." },
            { "Error_SaveAsCSVFile_CannotDelete", "The existing attribute file cannot be deleted." },
            { "Error_Settings_CannotShowSettings", "The settings cannot be shown." },
            { "Error_UpdatePestWithObservation", "The PEST observations could not be written" },
            { "GapInfilling", "Gap infilling" },
            { "GapInfillingGenerated", "_GapInfilling" },
            { "GapInfilling_MaxDistanceLabel", "Maximum distance" },
            { "GapInfilling_MaxDistanceValueError", "The maximum distance must be a positive number." },
            { "GapInfilling_PreviewButton", "Preview" },
            { "GapInfilling_PropertyZonesLabel", "Property zones" },
            { "GeneratePilotPointByTriangulation_ApplicationException", "The triangulation failed." },
            { "GeneratePilotPointByTriangulation_ArgumentException", "The zone holds too few pilot points to triangulate." },
            { "InfillingOptions", "Infilling options" },
            { "Label_UserCreated", "User created" },
            { "MessageBox_Warning", "Warning" },
            { "MissingTriangleComponent", "The triangulation program tr.exe is missing." },
            { "MissingTriangulationFile", "The triangulation file is missing: " },
            { "NoPilotPointGenerated", "No pilot point was generated." },
            { "NoPilotPointInside", "Fewer than three pilot points lie inside the zone." },
            { "PEST_Observation_ErrorInCreation", "The observation groups could not be created." },
            { "PEST_Observation_NotValidSource", "The source is not a well set." },
            { "PEST_Observation_SourceAlreadyAdded", "The source has already been added." },
            { "PEST_Observation_WellNotHaveHeadObservation", "The wells have no head or concentration observations." },
            { "PEST_ObservationsCollection_ConfirmDeleteObservationData", "Delete this observation group?" },
            { "PPGetPointData_PointDataGroup", "Point data" },
            { "PPGetPointData_PointDataLabel", "Raw point set or well set" },
            { "PPGetPointData_PilotPointsGroup", "Pilot point set" },
            { "PPGetPointData_NewSet", "Create a new pilot point set" },
            { "PPGetPointData_NewNameLabel", "Name" },
            { "PPGetPointData_ExistingSet", "Add the points to an existing pilot point set" },
            { "PPDefineRange_RangesGroup", "Parameter ranges" },
            { "PPDefineRange_ParameterHeader", "Parameter" },
            { "PPDefineRange_MethodHeader", "Range method" },
            { "PPDefineRange_MinHeader", "Minimum" },
            { "PPDefineRange_MaxHeader", "Maximum" },
            { "PPDefineRange_RangeError", "Enter numbers from {0} to {1}, the minimum not above the maximum." },
            { "PestRangeMethod_ManuallySpecified", "Manually specified" },
            { "PestRangeMethod_NotUseRange", "Do not use a range" },
            { "PestAverage", "Average" },
            { "PestCalibrationTargetType", "Target type" },
            { "PestConcentration", "Concentrations" },
            { "PestControllNotExist", "There is no such PEST page." },
            { "PestError_EmptyPP", "Choose an existing pilot point set." },
            { "PestError_EmptyPointName", "Choose a point set." },
            { "PestError_PPName", "Give the new pilot point set a name." },
            { "PestFlow", "Flows" },
            { "PestGroup", "Group" },
            { "PestHead", "Heads" },
            { "PestMaxShort", "Max" },
            { "PestMinShort", "Min" },
            { "PestObjectiveFunction", "Objective Function" },
            { "PestObservationGroup", "Observation group" },
            { "PestObservationsNumber", "Observations" },
            { "PestOptimization", "Optimization" },
            { "PestPilotPointError", "The pilot points could not be created." },
            { "PestUnit", "Unit" },
            { "PestView", "View" },
            { "PestWeight", "Weight" },
            { "PestZone", "Zone" },
            { "Pest_Parameters", "Parameters" },
            { "PilotPointsGeneration", "Pilot Points Generation" },
            { "PilotPointsGenerationError_MissingZonePolygon", "The zone has no boundary polygon." },
            { "PilotPointsGenerationError_PPGenerationException", "Pilot points could not be generated for zone {0}." },
            { "TriangleFileError", "The triangulation input file could not be written." },
            { "Triangulation", "Triangulation" },
            { "TriangulationGenerated", "Triangulation" },
            { "TriangulationNewPointsError", "The triangulation result could not be read." }
        };

        public static AquaModResourceManager Instance()
        {
            return m_instance;
        }

        /// <summary>
        /// The text of the key, or null for an unknown key.
        /// </summary>
        public string GetString(string key)
        {
            string text;
            m_texts.TryGetValue(key, out text);
            return text;
        }

        public static string GetResString(string key)
        {
            string text = m_instance.GetString(key);
            if (text == null)
            {
                throw new MissingManifestResourceException("No text for " + key);
            }
            return text;
        }

        public static string GetResStringNoThrow(string key)
        {
            return m_instance.GetString(key) ?? string.Empty;
        }
    }
}

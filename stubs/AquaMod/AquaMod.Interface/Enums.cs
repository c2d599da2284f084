// Stand-in for the host application: the enumerations of the host's plug-in interface.
namespace Velroren.Welnenex.AquaMod.Interface
{
    public enum PluginType
    {
        Project,
        ConceptualModel,
        PropertyZones,
        PropertyZone,
        StructuralZone,
        RawPoints,
        Wells,
        NumericalGrid,
        Polygons,
        PestOptimizationModel,
        PestCMData,
        LicePest,
        PilotPointsCollection,
        pluginTypeLayout3D,
        PEST_OPTIMIZATION_PARAMETER,
        PEST_OPTIMIZATION_ZONE,
        PilotPoint,
        ObservationCollection,
        OBSERVATION_DATA,
        ZoneInput,
        PestRun,
        GriddedInput,
        MODFLOW_MODEL_PLUGIN
    }

    public enum Event_Type
    {
        All,
        CMD_ANY,
        Commadless,
        SelectionChanged,
        CMD_STATE_ENTRY_VALUES,
        CREATE_PILOT_POINT,
        GENERATE_PILOT_POINTS,
        EVT_DELETED_SELECTED,
        PEST_PARAMETER_PPOINT_ADDED,
        PEST_DeleteParameterFromPilotPoint,
        PEST_InvalidateView,
        PESTPilotPointCreated,
        PestPilotPointsIgnoredParametersChanged,
        PestPilotPointsParameterAdded,
        PestPilotPointsRequestUpdate,
        PestPropertyZoneGeometryChanged,
        PestNewSchemaCreated,
        Message_Delete,
        OBJECT_DELETED,
        CHILD_CREATED,
        DELETE_STAKEHOLDER,
        REGISTER_STAKEHOLDER,
        DATA_OBJECT_DELETE,
        EVENT_REMOVE_OBJECT,
        PLUGIN_ADD,
        MODEL_GROUP_ADD,
        MODEL_REMOVE,
        MODEL_ELEMENT_RENAME_EDIT,
        DATA_RELOAD,
        TREE_RELOAD,
        ModelRunResultReady,
        AddPluginObject,
        DeletePluginObject,
        DATASOURCE_STYLE_CHANGED
    }

    public enum Event_Attr_List
    {
        ID,
        Id,
        ATTR_ID,
        Sender,
        SENDER,
        OBJECT,
        OBJECT_ID,
        Object_ID,
        PARENT_ID,
        Parent_ID,
        Source_ID,
        PARAMETER_ID,
        ATTR_PEST_PARAMETER_ID,
        ATTR_PEST_PARAM_ID_PPOINT,
        ATTR_PEST_PARAM_ID_PARAM,
        ATTR_PEST_PARAM_ID_PERSISTABLE_NODE,
        PEST_PestParameterObject,
        PestPilotPointData,
        PestPilotPointType,
        IPropertyZoneGeometry,
        SchemaId,
        BusinessObjects,
        CHILDREN,
        STAKEHOLDER_ID,
        ADOPTED_BY_PLUGIN_ID,
        DATA_OBJECT_ID,
        EVENT_ATTR_DELETION_ID,
        GROUP_HOST_ID,
        NODE_TEXT,
        REMOVE_ID,
        MODEL_DATA_CUBE,
        MODEL_ID,
        DATA_TREE,
        RUNID,
        RESULTRETURNIDS,
        DELETE_ID,
        UI_COMPONENT,
        MODELOBJECT
    }

    public enum Action_Type
    {
        Settings,
        SETTINGS,
        SETUP,
        ELT_Settings,
        NORMAL_ACTION,
        Image,
        Delete,
        DELETE,
        ELT_Delete,
        RENAME,
        CreateObjective,
        ACTION_GENERATE_PILOT_POINT,
        SHOW_ATTRIBUTES_FILE,
        LOAD_ATTRIBUTES_FILE
    }

    public enum SerializationMode
    {
        Undefined,
        Default,
        ByValue,
        ByReference,
        Save,
        Visual,
        Binary,
        BaseOnly,
        All,
        Normal,
        File,
        Path,
        MainModel,
        Reference,
        PlugInAndDomainObjects,
        ChildObject,
        StoreOnly,
        BaseAndWinform
    }

    public enum ObservationType
    {
        OBSWELL,
        Head,
        DD,
        Concentration,
        Flow
    }

    public enum PestRangeMethod
    {
        ManuallySpecified,
        NotUseRange
    }

    public enum DefinitionMethod
    {
        ZoneExtents,
        ElevationSurfaces
    }

    public enum WorkflowFilter
    {
        Owned
    }
}

/*
 * Builds a fixed sample project into the host's plugin tree and keeps each plugin in a property so
 * the host and its window can reach them. Build creates every plugin and passes it through Place,
 * which attaches it to its parent and registers it with the host. The conceptual model gets two
 * structural zones, two property zones tied to them by id, a grid of raw points and two well sets.
 * The MODFLOW model gets a grid and is linked to the conceptual model by id, and the PEST run
 * under it gets two gridded inputs and a zone parameter. AddPestModel can only run after Build,
 * since it reads the host and plugins that Build stores.
 */
using System;
using System.Data;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.GeoProcess;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Business.Plugins.ConceptualModelPlugin;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.PEST.Observations;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Interface;

namespace PestHost
{
    /// <summary>
    /// The sample project: a conceptual model of a 1000 m square aquifer with a lens, its raw
    /// points, observation wells and property zones, and a MODFLOW model of it on a 10 x 10 x 2 grid
    /// with a PEST run.
    /// </summary>
    public class SampleModel
    {
        /// <summary>
        /// Build passes these two names, with the MODFLOW model's id, when it asks Util for the
        /// engine run folder.
        /// </summary>
        public const string EngineFamily = "MODFLOW";
        public const string Engine = "MODFLOW-2000";

        /// <summary>
        /// Kept by Build so that Place and AddPestModel can register plugins with the same host.
        /// </summary>
        private Host m_host;

        public HostPlugin Project { get; private set; }
        public ConceptualModelPlugin ConceptualModel { get; private set; }
        public Properties PropertyZones { get; private set; }
        public PropertyZonePlugin Aquifer { get; private set; }
        public PropertyZonePlugin Lens { get; private set; }
        public StructuralZonePlugin Layer { get; private set; }
        public StructuralZonePlugin LensZone { get; private set; }
        public PointsDataPlugin RawPoints { get; private set; }
        public WellsDataPlugin Wells { get; private set; }
        public WellsDataPlugin ConcentrationWells { get; private set; }
        public ModelRunPlugin ModflowModel { get; private set; }
        public DataCubePlugin Grid { get; private set; }
        public ModelRunPlugin PestRun { get; private set; }
        public ZoneParameterPlugin ZoneParameter { get; private set; }
        public Guid WorkflowId { get; private set; }

        /// <summary>
        /// Each parent is created before its children, because Place needs the parent object. Ids
        /// used as links (Layer.Id, LensZone.Id, ConceptualModel.Id, Grid.Id) are read only after
        /// those plugins exist.
        /// </summary>
        public static SampleModel Build(Host host)
        {
            SampleModel sample = new SampleModel();
            sample.m_host = host;
            // The project has no parent, so it is added to the host directly instead of through
            // Place.
            sample.Project = new HostPlugin(PluginType.Project, "Sample project");
            host.Plugins.Add(sample.Project);

            sample.ConceptualModel = sample.Place(sample.Project, new ConceptualModelPlugin("Conceptual model", new PropertySet(
                Quantity("kx", "Hydraulic conductivity in x"), Quantity("ky", "Hydraulic conductivity in y"),
                Quantity("kz", "Hydraulic conductivity in z"), Quantity("ss", "Specific storage"), Quantity("sy", "Specific yield"))));
            // Besides the plugin list that Place fills, the conceptual model is also entered in
            // the host's CMs list.
            host.CMs.Add(sample.ConceptualModel);

            // Square(0, 0, 1000) gives the corners (0,0), (1000,0), (1000,1000) and (0,1000).
            PolygonData square = Square(0, 0, 1000);
            sample.Layer = sample.Place(sample.ConceptualModel, new StructuralZonePlugin("Layer 1", square,
                new PlaneSurface(100, 0.01, 0, square), new PlaneSurface(0, 0, 0, square)));
            // The lens is the 300 m square from (200,200) to (500,500), inside the aquifer square.
            PolygonData lens = Square(200, 200, 300);
            sample.LensZone = sample.Place(sample.ConceptualModel, new StructuralZonePlugin("Lens", lens,
                new PlaneSurface(80, 0, 0, lens), new PlaneSurface(20, 0, 0, lens)));

            sample.PropertyZones = sample.Place(sample.ConceptualModel, new Properties());
            // The aquifer zone is tied to Layer by its id. Its "Flow" set carries kx, ky, kz and
            // ss but leaves out sy, which the conceptual model also defines.
            sample.Aquifer = sample.Place(sample.PropertyZones, new PropertyZonePlugin("Aquifer", DefinitionMethod.ElevationSurfaces));
            sample.Aquifer.StructZones.Add(sample.Layer.Id);
            sample.Aquifer.Properties["Flow"] = new PropertySet(Quantity("kx", "Hydraulic conductivity in x"),
                Quantity("ky", "Hydraulic conductivity in y"), Quantity("kz", "Hydraulic conductivity in z"), Quantity("ss", "Specific storage"));
            // The lens zone is given explicit extents of 80 and 20, the same constants as its
            // structural zone's two surfaces. Its "Flow" set carries only kx and sy.
            sample.Lens = sample.Place(sample.PropertyZones, new PropertyZonePlugin("Lens", DefinitionMethod.ZoneExtents));
            sample.Lens.StructZones.Add(sample.LensZone.Id);
            sample.Lens.UpperExtent = 80.0;
            sample.Lens.LowerExtent = 20.0;
            sample.Lens.Properties["Flow"] = new PropertySet(Quantity("kx", "Hydraulic conductivity in x"), Quantity("sy", "Specific yield"));

            sample.RawPoints = sample.Place(sample.ConceptualModel, new PointsDataPlugin { Caption = "Raw points" });
            // The nested loops add 9 points, one for every pair of 150, 500 and 850, all at z 50.
            foreach (double x in new[] { 150.0, 500.0, 850.0 })
            {
                foreach (double y in new[] { 150.0, 500.0, 850.0 })
                {
                    sample.RawPoints.AddNewPoint(new PointData(x, y, 50));
                }
            }

            // Three head wells with three values each. Through ObservedWell, the values fall on
            // the last day of the first, second and third months.
            sample.Wells = sample.Place(sample.ConceptualModel, new WellsDataPlugin("Observation wells"));
            sample.Wells.Add(HeadWell("W1", 250, 250, 95.2, 95.0, 94.7));
            sample.Wells.Add(HeadWell("W2", 750, 300, 99.1, 98.8, 98.6));
            sample.Wells.Add(HeadWell("W3", 500, 750, 97.4, 97.3, 97.0));
            // A separate set with one well and two values; AddPestModel builds observations only
            // from Wells, so these are not used there.
            sample.ConcentrationWells = sample.Place(sample.ConceptualModel, new WellsDataPlugin("Concentration wells"));
            sample.ConcentrationWells.Add(ConcentrationWell("C1", 600, 600, 12.5, 11.8));

            // The MODFLOW model hangs off the project, not the conceptual model. It is linked to
            // the conceptual model only through ConceptualModelId below.
            sample.ModflowModel = sample.Place(sample.Project, new ModelRunPlugin(PluginType.MODFLOW_MODEL_PLUGIN, "MODFLOW model", new DateTime(2010, 1, 1)));
            sample.Grid = sample.Place(sample.ModflowModel, new DataCubePlugin("Grid", Grid10x10x2()));
            sample.ModflowModel.ConceptualModelId = sample.ConceptualModel.Id;
            sample.ModflowModel.GridId = sample.Grid.Id;
            // Asks for the run folder of this model and engine; the returned value is not kept.
            Util.GetEngineRunFolder(sample.ModflowModel.Id, EngineFamily, Engine, true);

            sample.PestRun = sample.Place(sample.ModflowModel, new ModelRunPlugin(PluginType.PestRun, "PEST run", new DateTime(2010, 1, 1)));
            sample.Place(sample.PestRun, new GriddedInputPlugin("Conductivity"));
            sample.Place(sample.PestRun, new GriddedInputPlugin("Storage"));
            // The zone parameter comes from its factory method and is given the kx type before it
            // is placed under the PEST run.
            sample.ZoneParameter = ZoneParameterPlugin.NewZoneParameterPlugin();
            sample.ZoneParameter.ParamType = "kx";
            sample.Place(sample.PestRun, sample.ZoneParameter);
            return sample;
        }

        /// <summary>
        /// Places the PEST model in the conceptual model and under the MODFLOW model, gives it the
        /// run's workflow and its first observation group, made from the observation wells.
        /// </summary>
        public void AddPestModel(IPestOptimizationModel pestModel)
        {
            // The id is read through IIdentifiable, so a model that does not implement it makes
            // the cast throw InvalidCastException.
            Guid pestModelId = ((IIdentifiable)pestModel).Id;
            ConceptualModel.Add(pestModel);
            // Registered under the MODFLOW model's id instead of through Place, because its parent
            // in the conceptual model is reached by the Add above.
            m_host.Plugins.Add(pestModel, ModflowModel.Id);
            // Each call makes a new workflow id, so a second call adds a second workflow and
            // WorkflowId keeps only the latest.
            WorkflowId = Guid.NewGuid();
            m_host.Workflows.AddWorkflow(WorkflowId, pestModelId);
            // The observation group is built from the head wells for the MODFLOW model; the result
            // is not kept here.
            ObservationsPluginCreator.ToObservationPlugin(Wells, ModflowModel.Id, 0);
        }

        /// <summary>
        /// Returns the child with its own type T, so that Build can create, attach, register and
        /// store a plugin in one expression.
        /// </summary>
        private T Place<T>(HostPlugin parent, T child)
        {
            parent.Add(child);
            m_host.Plugins.Add(child);
            return child;
        }

        private static IProperty Quantity(string id, string description)
        {
            return new QuantityProperty(new Quantity(id, description));
        }

        /// <summary>
        /// The corners run from (x,y) counterclockwise at z 0, without repeating the first point;
        /// Square(200, 200, 300) gives (200,200), (500,200), (500,500) and (200,500).
        /// </summary>
        private static PolygonData Square(double x, double y, double size)
        {
            MultiPointData ring = new MultiPointData();
            ring.AddPoint(x, y, 0);
            ring.AddPoint(x + size, y, 0);
            ring.AddPoint(x + size, y + size, 0);
            ring.AddPoint(x, y + size, 0);
            PolygonData polygon = new PolygonData();
            polygon.AddPart(ring);
            return polygon;
        }

        private static Well HeadWell(string name, double x, double y, params double[] heads)
        {
            return ObservedWell(name, x, y, ObservationType.Head, "Observed Head", "Head observation date", heads);
        }

        private static Well ConcentrationWell(string name, double x, double y, params double[] concentrations)
        {
            return ObservedWell(name, x, y, ObservationType.Concentration, "Concentration", "Concentration observation date", concentrations);
        }

        /// <summary>
        /// A well screened from 40 to 60 m with one observation at its screen's middle at the end of
        /// each month from January 2010.
        /// </summary>
        private static Well ObservedWell(string name, double x, double y, ObservationType type, string valueColumn, string dateColumn, double[] values)
        {
            // The screen runs from z 40 to 60, and each observation point sits at 50, its middle.
            MultiPointData screen = new MultiPointData();
            screen.AddPoint(x, y, 40);
            screen.AddPoint(x, y, 60);
            Well well = new Well(name, new PolylineData(screen), type);
            // Each row holds one value and its date, and is passed into its point, so the point
            // carries both.
            DataTable table = new DataTable(name);
            table.Columns.Add(valueColumn, typeof(double));
            table.Columns.Add(dateColumn, typeof(DateTime));
            for (int i = 0; i < values.Length; i++)
            {
                // The start date plus i + 1 months minus one day is the last day of month i + 1;
                // for i = 1 that is the 28th of February.
                DataRow row = table.Rows.Add(values[i], new DateTime(2010, 1, 1).AddMonths(i + 1).AddDays(-1));
                well.ObservationPoints.Add(new PointData(x, y, 50, row));
            }
            return well;
        }

        /// <summary>
        /// 10 x 10 cells of 100 m; layer 1 from 100 to 50 m, layer 2 from 50 to 0 m.
        /// </summary>
        private static CellCenteredGrid Grid10x10x2()
        {
            // The centres 50, 150, …, 950 with widths of 100 cover 0 to 1000, the same span as the
            // aquifer square. Elevation holds 3 surfaces for the 2 layers: index 0 is the top at
            // 100, 1 lies between the layers at 50 and 2 is the bottom at 0.
            double[] centres = new double[10];
            double[] widths = new double[10];
            double[,,] elevation = new double[3, 10, 10];
            for (int i = 0; i < 10; i++)
            {
                centres[i] = 50 + 100 * i;
                widths[i] = 100;
                for (int j = 0; j < 10; j++)
                {
                    elevation[0, i, j] = 100;
                    elevation[1, i, j] = 50;
                    elevation[2, i, j] = 0;
                }
            }
            // The row arrays are cloned, so the grid gets y arrays that are separate objects from
            // its x arrays.
            return new CellCenteredGrid(centres, widths, (double[])centres.Clone(), (double[])widths.Clone(), elevation);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Business.Translation.MODFLOW;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest;

namespace PestHost
{
    /// <summary>
    /// The host's part of writing the PEST input of the sample's MODFLOW model: the translator, then
    /// what each pilot point set and each observation group marked for PEST adds to the PEST
    /// project, with the names, layers, zones, ranges and values the host supplies.
    /// </summary>
    public class PestInput
    {
        public const string FileNameBase = "sample";
        public const double TimeExtrapolationLimit = 10;

        private readonly Host m_host;
        private readonly HashSet<string> m_names = new HashSet<string>();
        private readonly Dictionary<string, int> m_parameterCounts = new Dictionary<string, int>();
        private readonly Dictionary<string, double> m_hardPoints = new Dictionary<string, double>();

        public PestInput(Host host)
        {
            m_host = host;
            RunFolder = Util.GetEngineRunFolder(host.Sample.ModflowModel.Id, SampleModel.EngineFamily, SampleModel.Engine, false);
        }

        public string RunFolder { get; private set; }

        /// <summary>
        /// Writes the input files and returns the PEST project they describe.
        /// </summary>
        public PestProject Write()
        {
            LightWeightSettings settings = new LightWeightSettings();
            settings[TranslatorBase.FileNameBaseKey] = Path.Combine(RunFolder, FileNameBase);
            ((TranslatorBase)m_host.PestModel.GetTranslator(settings)).Translate();

            PestProject project = new PestProject();
            int set = 0;
            foreach (PilotPointPlugin pilotPoints in m_host.PilotPointSets())
            {
                set++;
                foreach (PestParameterPlugin parameter in m_host.Parameters().Where(p => p.IsForPEST && pilotPoints.IsParamDefined(p.ParamType)))
                {
                    string files = Path.Combine(RunFolder, string.Format("pp{0}_{1}", set, parameter.ParamType));
                    using (Stream coordinates = File.Create(files + ".pts"))
                    using (Stream template = File.Create(files + ".tpl"))
                    {
                        pilotPoints.UpdatePestModel(project, PilotPointContext(parameter, coordinates, template));
                    }
                }
            }
            for (int i = 0; i < m_host.PestModel.Observations.Count; i++)
            {
                ObservationsDataPlugin group = (ObservationsDataPlugin)m_host.PestModel.Observations.GetObjectByIndex(i);
                if (group.IsPESTGroup)
                {
                    group.UpdatePestModel(project, ObservationContext(group));
                }
            }
            PilotPointPlugin.UpdatePestModelTiedToParameters(project, new Dictionary<string, object>
            {
                { "TypeZonePilotPointDictionary", new Dictionary<Tuple<string, int>, List<string>>() },
                { "HardPointList", m_hardPoints }
            });
            return project;
        }

        /// <summary>
        /// What a pilot point set needs to add the points of a parameter: every point of a zone the
        /// parameter optimizes is used, none is a hard point, and its value starts in the middle of
        /// the set's range (the geometric middle for a log-transformed parameter).
        /// </summary>
        public Dictionary<string, object> PilotPointContext(PestParameterPlugin parameter, Stream coordinates, Stream template)
        {
            Func<Guid, string, PilotPointPlugin> set = (id, type) => (PilotPointPlugin)m_host.Plugins.GetObjectById(id);
            return new Dictionary<string, object>
            {
                { "ParameterType", parameter.ParamType },
                { "GetLayer", (Func<IPoint, int>)(p => Layer(p.X, p.Y, p.Z)) },
                { "GetGroupName", (Func<string, string>)UniqueName },
                { "GetParameterName", (Func<string, string>)ParameterName },
                { "GetParameterZoneMin", (Func<Guid, string, int, double>)((id, type, zone) => set(id, type).ParamMin(type, 0)) },
                { "GetParameterZoneMax", (Func<Guid, string, int, double>)((id, type, zone) => set(id, type).ParamMax(type, 0)) },
                { "GetTiedtoParameter", (Func<Guid, string, string>)((id, type) => parameter.IsTiedTo == null ? string.Empty : parameter.IsTiedTo.ParamType) },
                { "GetParameterTransformation", (Func<Guid, string, string>)((id, type) => parameter.Transformation) },
                { "GetPilotPointValue", (Func<Guid, string, int, int, double>)((id, type, zone, index) => StartValue(parameter, set(id, type).ParamMin(type, 0), set(id, type).ParamMax(type, 0))) },
                { "GetHardPointOptionForPilotPoint", (Func<Guid, string, int, int, bool>)((id, type, zone, index) => false) },
                { "GetPilotPointUsedFlag", (Func<Guid, string, int, int, bool>)((id, type, zone, index) => UsedInOpt(parameter, zone)) },
                { "HardPointList", m_hardPoints },
                { "GetZoneId", (Func<double, double, double, int, int>)((x, y, z, layer) => ZoneId(x, y, z)) },
                { "PilotPointCoordinateFile", coordinates },
                { "PilotPointTemplateFile", template }
            };
        }

        /// <summary>
        /// What an observation group needs: the names, the wells' layers, the group's weight and the
        /// MODFLOW model's start date and layers.
        /// </summary>
        public Dictionary<string, object> ObservationContext(ObservationsDataPlugin group)
        {
            return new Dictionary<string, object>
            {
                { "GetGroupName", (Func<string, string>)UniqueName },
                { "GetObservationName", (Func<string, string>)UniqueName },
                { "MODFLOWEngine", SampleModel.Engine },
                { "GetObservationPointLayer", (Func<ObservationPoint, int>)(p => Layer(p.X, p.Y, p.Z)) },
                { "GetObservationPointsWeight", (Func<ObservationPoint, double>)(p => group.Weight) },
                { "LayerCount", Grid.Layers },
                { "TimeExtrapolationLimit", TimeExtrapolationLimit },
                { "StartDate", m_host.Sample.ModflowModel.StartDate }
            };
        }

        private CellCenteredGrid Grid
        {
            get { return (CellCenteredGrid)m_host.Sample.Grid.GetObject("CellCenteredGrid")[0]; }
        }

        /// <summary>
        /// The one-based grid layer of the point, 0 outside the grid.
        /// </summary>
        private int Layer(double x, double y, double z)
        {
            Tuple<int, int, int> layerRowColumn;
            return Grid.TryPointToLayerRowColumn(x, y, z, out layerRowColumn) ? layerRowColumn.Item1 + 1 : 0;
        }

        /// <summary>
        /// The one-based position of the last property zone holding the point, 0 for none.
        /// </summary>
        private int ZoneId(double x, double y, double z)
        {
            for (int i = m_host.Sample.PropertyZones.Count - 1; i >= 0; i--)
            {
                if (((IPropertyZone)m_host.Sample.PropertyZones.GetObjectByIndex(i)).IsInside(x, y, z))
                {
                    return i + 1;
                }
            }
            return 0;
        }

        private bool UsedInOpt(IPestParameter parameter, int zone)
        {
            return zone > 0 && parameter.Zones().Any(z => z.UsedInOpt && z.PropertyZoneId == ((IIdentifiable)m_host.Sample.PropertyZones.GetObjectByIndex(zone - 1)).Id);
        }

        private static double StartValue(IPestParameter parameter, double min, double max)
        {
            return parameter.Transformation == "Log" ? Math.Sqrt(min * max) : (min + max) / 2;
        }

        /// <summary>
        /// The name, or the name with a number when it is taken.
        /// </summary>
        private string UniqueName(string name)
        {
            string unique = name;
            for (int i = 2; m_names.Contains(unique); i++)
            {
                unique = name + "_" + i;
            }
            m_names.Add(unique);
            return unique;
        }

        /// <summary>
        /// The group's name with the number of the parameter in it.
        /// </summary>
        private string ParameterName(string groupName)
        {
            int count;
            m_parameterCounts.TryGetValue(groupName, out count);
            m_parameterCounts[groupName] = ++count;
            return groupName + "_" + count;
        }
    }
}

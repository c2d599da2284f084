// Stand-in for the host application: a property zone of the conceptual model: the properties it
// carries and the space it covers, given by its structural zones and either their surfaces or its
// own extents.
using System;
using System.Collections.Generic;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.GeoCalc;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin
{
    [Serializable]
    public class PropertyZonePlugin : HostPlugin, IPropertyZone, IMinMax, IGeometry
    {
        private readonly Dictionary<string, IPropertySet> m_properties = new Dictionary<string, IPropertySet>();
        private readonly List<Guid> m_structZones = new List<Guid>();
        private readonly List<BaseVolume> m_volumes = new List<BaseVolume>();

        public PropertyZonePlugin(string caption, DefinitionMethod method)
            : base(PluginType.PropertyZone, caption)
        {
            Method = method;
        }

        public Dictionary<string, IPropertySet> Properties
        {
            get { return m_properties; }
        }

        public List<Guid> StructZones
        {
            get { return m_structZones; }
        }

        public DefinitionMethod Method { get; set; }

        /// <summary>
        /// The upper limit of a zone given by its extents: a surface or a number.
        /// </summary>
        public object UpperExtent { get; set; }

        public object LowerExtent { get; set; }

        public IPolygon Polygon { get; set; }

        public int VolumeCount
        {
            get { return m_volumes.Count; }
        }

        public object GetVolumes(int index)
        {
            return m_volumes[index];
        }

        /// <summary>
        /// Inside the boundary of one of its structural zones and between the zone's vertical limits
        /// there; a zone without structural zones, inside its own polygon and between its extents.
        /// </summary>
        public bool IsInside(double x, double y, double z)
        {
            foreach (StructuralZonePlugin zone in StructuralZones())
            {
                if (Algorithms.PointInsidePolygon2D(x, y, zone.Boundary, (IMinMax)zone.Boundary))
                {
                    double top = Method == DefinitionMethod.ElevationSurfaces ? zone.TopSurface.GetValue(x, y) : Limit(UpperExtent, x, y);
                    double bottom = Method == DefinitionMethod.ElevationSurfaces ? zone.BottomSurface.GetValue(x, y) : Limit(LowerExtent, x, y);
                    if (z >= Math.Min(top, bottom) && z <= Math.Max(top, bottom))
                    {
                        return true;
                    }
                }
            }
            if (m_structZones.Count == 0 && Polygon != null && Algorithms.PointInsidePolygon2D(x, y, Polygon, (IMinMax)Polygon))
            {
                double top = Limit(UpperExtent, x, y);
                double bottom = Limit(LowerExtent, x, y);
                return z >= Math.Min(top, bottom) && z <= Math.Max(top, bottom);
            }
            return false;
        }

        public double GetMinX()
        {
            return Extent(b => b.GetMinX(), Math.Min);
        }

        public double GetMaxX()
        {
            return Extent(b => b.GetMaxX(), Math.Max);
        }

        public double GetMinY()
        {
            return Extent(b => b.GetMinY(), Math.Min);
        }

        public double GetMaxY()
        {
            return Extent(b => b.GetMaxY(), Math.Max);
        }

        public double GetMinZ()
        {
            return Extent(b => b.GetMinZ(), Math.Min);
        }

        public double GetMaxZ()
        {
            return Extent(b => b.GetMaxZ(), Math.Max);
        }

        public string GetSchema()
        {
            return "<Geometry><Element Type=\"Polygon\" Name=\"Boundary\"/></Geometry>";
        }

        public double[] GetDouble(string key)
        {
            return null;
        }

        public int[] GetInteger(string key)
        {
            return null;
        }

        public string[] GetString(string key)
        {
            return null;
        }

        public object[] GetObject(string key)
        {
            List<object> boundaries = new List<object>();
            foreach (StructuralZonePlugin zone in StructuralZones())
            {
                boundaries.Add(zone.Boundary);
            }
            return key == "Boundary" ? boundaries.ToArray() : null;
        }

        public IEnumerable<IGeometry> GetGeometries(string key)
        {
            return null;
        }

        private IEnumerable<StructuralZonePlugin> StructuralZones()
        {
            IModel manager = Container.GetService<IPluginManager>();
            foreach (Guid id in m_structZones)
            {
                yield return (StructuralZonePlugin)manager.GetObjectById(id);
            }
        }

        private double Extent(Func<IMinMax, double> value, Func<double, double, double> combine)
        {
            double result = double.NaN;
            foreach (StructuralZonePlugin zone in StructuralZones())
            {
                double v = value((IMinMax)zone.Boundary);
                result = double.IsNaN(result) ? v : combine(result, v);
            }
            return result;
        }

        private static double Limit(object extent, double x, double y)
        {
            ISurface surface = extent as ISurface;
            return surface != null ? surface.GetValue(x, y) : Convert.ToDouble(extent);
        }
    }

    [Serializable]
    public class PropertySet : IPropertySet
    {
        private readonly List<IProperty> m_properties = new List<IProperty>();

        public PropertySet(params IProperty[] properties)
        {
            m_properties.AddRange(properties);
        }

        public int Count
        {
            get { return m_properties.Count; }
        }

        public IProperty GetProperty(int index)
        {
            return m_properties[index];
        }
    }

    [Serializable]
    public class QuantityProperty : IProperty
    {
        public QuantityProperty(Quantity quantity)
        {
            Quantity = quantity;
        }

        public Quantity Quantity { get; private set; }
    }
}

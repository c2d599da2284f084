// Stand-in for the host application: polygon geometry: parts of points, polygons of parts, and a
// plug-in holding polygons.
using System;
using System.Collections.Generic;
using System.Linq;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.GeoProcess
{
    [Serializable]
    public class MultiPointData : IPoints
    {
        private readonly List<IPoint> m_points = new List<IPoint>();

        public int Count
        {
            get { return m_points.Count; }
        }

        public void AddPoint(double x, double y, double z)
        {
            m_points.Add(new PointData(x, y, z));
        }

        public IPoint GetPoint(int index)
        {
            return m_points[index];
        }
    }

    /// <summary>
    /// A polygon of one or more parts (rings).
    /// </summary>
    [Serializable]
    public class PolygonData : IPolygon, IMinMax
    {
        private readonly List<IPoints> m_parts = new List<IPoints>();

        public List<IPoints> Parts
        {
            get { return m_parts; }
        }

        public void AddPart(IPoints part)
        {
            m_parts.Add(part);
        }

        public double GetMinX()
        {
            return Points().Min(p => p.X);
        }

        public double GetMaxX()
        {
            return Points().Max(p => p.X);
        }

        public double GetMinY()
        {
            return Points().Min(p => p.Y);
        }

        public double GetMaxY()
        {
            return Points().Max(p => p.Y);
        }

        public double GetMinZ()
        {
            return Points().Min(p => p.Z);
        }

        public double GetMaxZ()
        {
            return Points().Max(p => p.Z);
        }

        private IEnumerable<IPoint> Points()
        {
            return m_parts.SelectMany(part => Enumerable.Range(0, part.Count).Select(i => part.GetPoint(i)));
        }
    }

    [Serializable]
    public class PolygonDataCollection
    {
        private readonly List<PolygonData> m_polygons = new List<PolygonData>();

        public List<PolygonData> Polygons
        {
            get { return m_polygons; }
        }

        public void AddPolygon(PolygonData polygon)
        {
            m_polygons.Add(polygon);
        }
    }

    /// <summary>
    /// A plug-in holding polygons; its parts are the parts of all its polygons.
    /// </summary>
    [Serializable]
    public class PolygonDataPlugin : HostPlugin, IPolygon
    {
        private readonly PolygonDataCollection m_data = new PolygonDataCollection();

        public PolygonDataPlugin()
            : base(PluginType.Polygons, "Polygons")
        {
        }

        public PolygonDataCollection Data
        {
            get { return m_data; }
        }

        public List<IPoints> Parts
        {
            get { return m_data.Polygons.SelectMany(p => p.Parts).ToList(); }
        }

        public int PartCount
        {
            get { return Parts.Count; }
        }
    }
}

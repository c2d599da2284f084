// Stand-in for the host application: the data objects of the sample conceptual model: point sets,
// well sets with their screens and observations, structural zones, surfaces and volumes.
using System;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.GeoProcess;
using Velroren.Welnenex.AquaMod.GeoCalc;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.Plugins
{
    /// <summary>
    /// A raw point set.
    /// </summary>
    [Serializable]
    public class PointsDataPlugin : HostPlugin, IPoints
    {
        private readonly List<IPoint> m_points = new List<IPoint>();

        public PointsDataPlugin()
            : base(PluginType.RawPoints, "Points")
        {
        }

        int IPoints.Count
        {
            get { return m_points.Count; }
        }

        public void AddNewPoint(IPoint point)
        {
            m_points.Add(point);
        }

        public IPoint GetPoint(int index)
        {
            return m_points[index];
        }
    }

    /// <summary>
    /// A set of wells; each well has one screen and observation points. As a point set, it holds
    /// the wells' screen mid-points.
    /// </summary>
    [Serializable]
    public class WellsDataPlugin : HostPlugin, IWells, IPoints
    {
        public WellsDataPlugin(string caption)
            : base(PluginType.Wells, caption)
        {
        }

        public IPoint GetPoint(int index)
        {
            IPoints screen = ((Well)GetObjectByIndex(index)).Screen.Parts[0];
            IPoint top = screen.GetPoint(0);
            IPoint bottom = screen.GetPoint(screen.Count - 1);
            return new PointData((top.X + bottom.X) / 2, (top.Y + bottom.Y) / 2, (top.Z + bottom.Z) / 2);
        }

        public List<IPolyline> Screens
        {
            get
            {
                List<IPolyline> screens = new List<IPolyline>();
                for (int i = 0; i < Count; i++)
                {
                    screens.Add(((Well)GetObjectByIndex(i)).Screen);
                }
                return screens;
            }
        }

        public bool HasHeadObservations
        {
            get { return HasObservations(ObservationType.Head); }
        }

        public bool HasConcentrationObservations
        {
            get { return HasObservations(ObservationType.Concentration); }
        }

        private bool HasObservations(ObservationType type)
        {
            for (int i = 0; i < Count; i++)
            {
                Well well = (Well)GetObjectByIndex(i);
                if (well.ObservationType == type && well.ObservationPoints.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    [Serializable]
    public class Well : IWell, IIdentifiable
    {
        public Well(string caption, IPolyline screen, ObservationType observationType)
        {
            Id = Guid.NewGuid();
            Caption = caption;
            Screen = screen;
            ObservationType = observationType;
            ObservationPoints = new List<IPoint>();
        }

        public Guid Id { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public IPolyline Screen { get; private set; }
        public ObservationType ObservationType { get; private set; }

        /// <summary>
        /// Points whose attribute rows hold the observed value and its date.
        /// </summary>
        public List<IPoint> ObservationPoints { get; private set; }

        public object GetElement(string name)
        {
            return name == "WellObsPoints" ? ObservationPoints : null;
        }
    }

    [Serializable]
    public class PolylineData : IPolyline
    {
        public PolylineData(params IPoints[] parts)
        {
            Parts = new List<IPoints>(parts);
        }

        public List<IPoints> Parts { get; private set; }
    }

    /// <summary>
    /// A plane z = a + b x + c y over the extent of a polygon.
    /// </summary>
    [Serializable]
    public class PlaneSurface : ISurface
    {
        private readonly double m_a;
        private readonly double m_b;
        private readonly double m_c;
        private readonly IMinMax m_extent;

        public PlaneSurface(double a, double b, double c, IMinMax extent)
        {
            m_a = a;
            m_b = b;
            m_c = c;
            m_extent = extent;
        }

        public double GetValue(double x, double y)
        {
            return m_a + m_b * x + m_c * y;
        }

        public double GetMinX()
        {
            return m_extent.GetMinX();
        }

        public double GetMaxX()
        {
            return m_extent.GetMaxX();
        }

        public double GetMinY()
        {
            return m_extent.GetMinY();
        }

        public double GetMaxY()
        {
            return m_extent.GetMaxY();
        }

        public double GetMinZ()
        {
            return Math.Min(Math.Min(GetValue(GetMinX(), GetMinY()), GetValue(GetMaxX(), GetMinY())), Math.Min(GetValue(GetMinX(), GetMaxY()), GetValue(GetMaxX(), GetMaxY())));
        }

        public double GetMaxZ()
        {
            return Math.Max(Math.Max(GetValue(GetMinX(), GetMinY()), GetValue(GetMaxX(), GetMinY())), Math.Max(GetValue(GetMinX(), GetMaxY()), GetValue(GetMaxX(), GetMaxY())));
        }
    }

    /// <summary>
    /// A structural zone: its boundary and its top and bottom surfaces.
    /// </summary>
    [Serializable]
    public class StructuralZonePlugin : HostPlugin
    {
        public StructuralZonePlugin(string caption, IPolygon boundary, ISurface topSurface, ISurface bottomSurface)
            : base(PluginType.StructuralZone, caption)
        {
            Boundary = boundary;
            TopSurface = topSurface;
            BottomSurface = bottomSurface;
        }

        public IPolygon Boundary { get; private set; }
        public ISurface TopSurface { get; private set; }
        public ISurface BottomSurface { get; private set; }
    }

    /// <summary>
    /// A prism: a boundary polygon between a bottom and a top elevation.
    /// </summary>
    [Serializable]
    public class BaseVolume : IMinMax
    {
        public BaseVolume(PolygonData boundary, double bottom, double top)
        {
            Boundary = boundary;
            Bottom = bottom;
            Top = top;
        }

        public PolygonData Boundary { get; private set; }
        public double Bottom { get; private set; }
        public double Top { get; private set; }

        public bool IsInside(double x, double y, double z)
        {
            return z >= Bottom && z <= Top && Algorithms.PointInsidePolygon2D(x, y, Boundary, Boundary);
        }

        public double GetMinX()
        {
            return Boundary.GetMinX();
        }

        public double GetMaxX()
        {
            return Boundary.GetMaxX();
        }

        public double GetMinY()
        {
            return Boundary.GetMinY();
        }

        public double GetMaxY()
        {
            return Boundary.GetMaxY();
        }

        public double GetMinZ()
        {
            return Bottom;
        }

        public double GetMaxZ()
        {
            return Top;
        }
    }
}

// Stand-in for the host application: plain point data of the host's geometry.
using System;
using System.Collections.Generic;
using System.Data;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Backbone
{
    [Serializable]
    public class PointData : IPoint, IXYZPoint, IIdentifiable
    {
        [NonSerialized]
        private DataRow m_attributes;

        public PointData(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            Id = Guid.NewGuid();
        }

        public PointData(double x, double y, double z, DataRow attributes)
            : this(x, y, z)
        {
            m_attributes = attributes;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Guid Id { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }

        public DataRow Attributes()
        {
            return m_attributes;
        }
    }

    [Serializable]
    public class PointListData : IPoints
    {
        private readonly List<IPoint> m_points = new List<IPoint>();

        public int Count
        {
            get { return m_points.Count; }
        }

        public void Add(IPoint point)
        {
            m_points.Add(point);
        }

        public IPoint GetPoint(int index)
        {
            return m_points[index];
        }
    }

    /// <summary>
    /// Names of the geometry selectors used in schemas.
    /// </summary>
    public static class Selectors
    {
        public const string Points = "Points";
    }
}

// Stand-in for the host application: geometry algorithms.
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.GeoCalc
{
    public static class Algorithms
    {
        public static bool PointInsidePolygon2D(IPoint point, IPolygon polygon, IMinMax extent)
        {
            return PointInsidePolygon2D(point.X, point.Y, polygon, extent);
        }

        /// <summary>
        /// Even-odd test over all parts of the polygon, after a test against its extent. The module
        /// passes no holes.
        /// </summary>
        public static bool PointInsidePolygon2D(double x, double y, IPolygon polygon, IMinMax extent, List<IPolygon> holes = null)
        {
            if (extent != null && (x < extent.GetMinX() || x > extent.GetMaxX() || y < extent.GetMinY() || y > extent.GetMaxY()))
            {
                return false;
            }
            bool inside = false;
            foreach (IPoints part in polygon.Parts)
            {
                for (int i = 0, j = part.Count - 1; i < part.Count; j = i++)
                {
                    IPoint a = part.GetPoint(i);
                    IPoint b = part.GetPoint(j);
                    if ((a.Y > y) != (b.Y > y) && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }
    }
}

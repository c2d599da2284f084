// Stand-in for the host application: the input side of the Triangle mesher: writes a domain and
// points as a Triangle .poly file (nodes numbered from 1).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Velroren.Welnenex.Geometry3D;

namespace Velroren.Welnenex.AquaMod.GeoCalc.Triangulation
{
    public class TrianglulatorDelaunay
    {
        /// <summary>
        /// Nodes: the domain's vertices, then the points. Segments: the domain's closed boundary.
        /// The module passes no holes and no breaklines.
        /// </summary>
        public void CreatePolyFile(string fileName, List<PointD> domain, IList<PointD[]> holes, IList<PointD[]> breaklines,
            List<PointD> points, double deletionThreshold, double maxAreaConstraint, int numTriangles, double minAngle, int regionAttribute)
        {
            List<PointD> nodes = new List<PointD>(domain);
            List<int[]> segments = new List<int[]>();
            for (int i = 0; i < domain.Count; i++)
            {
                segments.Add(new[] { i + 1, (i + 1) % domain.Count + 1 });
            }
            nodes.AddRange(points);

            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine("{0} 2 0 0", nodes.Count);
                for (int i = 0; i < nodes.Count; i++)
                {
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", i + 1, nodes[i].X, nodes[i].Y));
                }
                writer.WriteLine("{0} 0", segments.Count);
                for (int i = 0; i < segments.Count; i++)
                {
                    writer.WriteLine("{0} {1} {2}", i + 1, segments[i][0], segments[i][1]);
                }
                writer.WriteLine(0);
            }
        }
    }
}

// Stand-in for the Triangle mesh generator (tr.exe): the constrained Delaunay triangulation. The
// Delaunay triangulation of the nodes comes from NetTopologySuite; segments missing from it are
// brought in by edge flips, then the flipped edges are made Delaunay again.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;
using NetTopologySuite.Triangulate.QuadEdge;

namespace Triangle
{
  #region Mesh

  public class Mesh
  {
    private List<Coordinate> m_nodes;
    // Each node's first node at the same place.
    private int[] m_same;
    // Corners, counterclockwise.
    private List<int[]> m_triangles = new List<int[]>();
    // Directed edge -> the triangle that has it.
    private Dictionary<Tuple<int, int>, int> m_edges = new Dictionary<Tuple<int, int>, int>();
    // Pieces of the segments, both directions.
    private HashSet<Tuple<int, int>> m_segments = new HashSet<Tuple<int, int>>();

    /// <summary>
    /// The Delaunay triangulation of the nodes (a node repeated at the same place is used once).
    /// </summary>
    public Mesh(List<Coordinate> nodes)
    {
      m_nodes = nodes;
      m_same = new int[nodes.Count];
      Dictionary<Coordinate, int> numbers = new Dictionary<Coordinate, int>();
      for (int i = 0; i < nodes.Count; i++)
      {
        if (!numbers.ContainsKey(nodes[i]))
        {
          numbers[nodes[i]] = i;
        }
        m_same[i] = numbers[nodes[i]];
      }
      if (numbers.Count < 3)
      {
        throw new ArgumentException("Input must have at least three distinct vertices.");
      }
      GeometryFactory factory = new GeometryFactory();
      DelaunayTriangulationBuilder builder = new DelaunayTriangulationBuilder();
      builder.SetSites(factory.CreateMultiPointFromCoords(nodes.ToArray()));
      Geometry triangles = builder.GetTriangles(factory);
      for (int i = 0; i < triangles.NumGeometries; i++)
      {
        Coordinate[] corners = triangles.GetGeometryN(i).Coordinates;
        int a = numbers[corners[0]], b = numbers[corners[1]], c = numbers[corners[2]];
        switch (Orientation.Index(corners[0], corners[1], corners[2]))
        {
          case OrientationIndex.CounterClockwise:
            SetTriangle(m_triangles.Count, a, b, c);
            break;
          case OrientationIndex.Clockwise:
            SetTriangle(m_triangles.Count, a, c, b);
            break;
        }
      }
    }

    public List<int[]> Triangles
    {
      get
      {
        return m_triangles;
      }
    }

    /// <summary>
    /// Makes the segment a..b (node numbers from 0) a chain of triangle edges, split at the nodes
    /// lying on it.
    /// </summary>
    public void InsertSegment(int a, int b)
    {
      a = m_same[a];
      b = m_same[b];
      Coordinate pa = m_nodes[a], pb = m_nodes[b];
      List<int> chain = Enumerable.Range(0, m_nodes.Count).Where(i => m_same[i] == i && i != a && i != b
        && Orientation.Index(pa, pb, m_nodes[i]) == OrientationIndex.Collinear
        && Dot(pa, pb, m_nodes[i]) > 0 && Dot(pb, pa, m_nodes[i]) > 0).OrderBy(i => Dot(pa, pb, m_nodes[i])).ToList();
      chain.Insert(0, a);
      chain.Add(b);
      for (int i = 1; i < chain.Count; i++)
      {
        if (chain[i - 1] != chain[i])
        {
          InsertEdge(chain[i - 1], chain[i]);
        }
      }
    }

    /// <summary>
    /// The edges used by one triangle only (the hull) and the segments' pieces.
    /// </summary>
    public List<Tuple<int, int>> BoundaryEdges()
    {
      return m_edges.Keys.Where(e => !m_edges.ContainsKey(Tuple.Create(e.Item2, e.Item1)) || (e.Item1 < e.Item2 && m_segments.Contains(e))).ToList();
    }

    #region Private Helper Methods

    private void InsertEdge(int a, int b)
    {
      m_segments.Add(Tuple.Create(a, b));
      m_segments.Add(Tuple.Create(b, a));
      if (m_edges.ContainsKey(Tuple.Create(a, b)) || m_edges.ContainsKey(Tuple.Create(b, a)))
      {
        return;
      }
      // Flips the edges crossing a..b while their two triangles form a convex quadrilateral.
      Queue<Tuple<int, int>> crossing = new Queue<Tuple<int, int>>(m_edges.Keys.Where(e => e.Item1 < e.Item2 && Crosses(a, b, e.Item1, e.Item2)));
      if (crossing.Any(m_segments.Contains))
      {
        throw new InvalidOperationException("Segments cross each other.");
      }
      List<Tuple<int, int>> created = new List<Tuple<int, int>>();
      int tries = 0;
      while (crossing.Count > 0)
      {
        if (++tries > 100 * (m_edges.Count + 10))
        {
          throw new InvalidOperationException("Segment " + a + " " + b + " could not be inserted.");
        }
        Tuple<int, int> edge = crossing.Dequeue();
        Tuple<int, int> flipped = Flip(edge, false);
        if (flipped == null)
        {
          crossing.Enqueue(edge);
        }
        else if (Crosses(a, b, flipped.Item1, flipped.Item2))
        {
          crossing.Enqueue(flipped);
        }
        else
        {
          created.Add(flipped);
        }
      }
      // Makes the new edges Delaunay again, leaving the segments in place.
      bool changed = true;
      while (changed)
      {
        changed = false;
        for (int i = 0; i < created.Count; i++)
        {
          Tuple<int, int> flipped = m_segments.Contains(created[i]) ? null : Flip(created[i], true);
          if (flipped != null)
          {
            created[i] = flipped;
            changed = true;
          }
        }
      }
    }

    /// <summary>
    /// Replaces the edge p..q of triangles (p, q, r) and (q, p, s) by r..s, when their
    /// quadrilateral is convex and, if onlyIfNotDelaunay, s lies inside the circle through p, q, r.
    /// Gives the new edge, or null when nothing was flipped.
    /// </summary>
    private Tuple<int, int> Flip(Tuple<int, int> edge, bool onlyIfNotDelaunay)
    {
      int p = edge.Item1, q = edge.Item2, t1, t2;
      if (!m_edges.TryGetValue(Tuple.Create(p, q), out t1) || !m_edges.TryGetValue(Tuple.Create(q, p), out t2))
      {
        return null;
      }
      int r = Opposite(t1, p, q), s = Opposite(t2, q, p);
      Coordinate cp = m_nodes[p], cq = m_nodes[q], cr = m_nodes[r], cs = m_nodes[s];
      if (Orientation.Index(cp, cs, cr) != OrientationIndex.CounterClockwise || Orientation.Index(cs, cq, cr) != OrientationIndex.CounterClockwise
        || (onlyIfNotDelaunay && !TrianglePredicate.IsInCircleRobust(cp, cq, cr, cs)))
      {
        return null;
      }
      m_edges.Remove(Tuple.Create(p, q));
      m_edges.Remove(Tuple.Create(q, p));
      SetTriangle(t1, p, s, r);
      SetTriangle(t2, s, q, r);
      return Tuple.Create(r, s);
    }

    private void SetTriangle(int t, int a, int b, int c)
    {
      if (t == m_triangles.Count)
      {
        m_triangles.Add(null);
      }
      m_triangles[t] = new int[] { a, b, c };
      m_edges[Tuple.Create(a, b)] = t;
      m_edges[Tuple.Create(b, c)] = t;
      m_edges[Tuple.Create(c, a)] = t;
    }

    private int Opposite(int t, int p, int q)
    {
      return m_triangles[t].First(n => n != p && n != q);
    }

    private bool Crosses(int a, int b, int p, int q)
    {
      Coordinate ca = m_nodes[a], cb = m_nodes[b], cp = m_nodes[p], cq = m_nodes[q];
      return (int)Orientation.Index(ca, cb, cp) * (int)Orientation.Index(ca, cb, cq) < 0
        && (int)Orientation.Index(cp, cq, ca) * (int)Orientation.Index(cp, cq, cb) < 0;
    }

    private static double Dot(Coordinate from, Coordinate to, Coordinate c)
    {
      return (to.X - from.X) * (c.X - from.X) + (to.Y - from.Y) * (c.Y - from.Y);
    }

    #endregion
  }

  #endregion
}

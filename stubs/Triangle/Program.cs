// Stand-in for the Triangle mesh generator (tr.exe): reads a .poly file and writes <file>.1.node,
// <file>.1.ele and <file>.1.poly in Triangle's formats.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NetTopologySuite.Geometries;

namespace Triangle
{
  #region Program

  /// <summary>
  /// tr.exe [switches] file.poly. With 'p' the .poly segments are kept as edges of the
  /// triangulation (constrained Delaunay); without it only the nodes are triangulated. The convex
  /// hull of the nodes is always kept (as with 'c'); other switches are accepted and ignored.
  /// </summary>
  public static class Program
  {
    private static readonly CultureInfo m_culture = CultureInfo.InvariantCulture;

    public static int Main(string[] args)
    {
      // Started as "<folder>\tr.exe" under Mono, the folder is not taken as the application base,
      // so the assemblies beside tr.exe (NetTopologySuite and its dependencies) are found here.
      AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
      {
        string file = Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', '/')), new AssemblyName(e.Name).Name + ".dll");
        return File.Exists(file) ? Assembly.LoadFrom(file) : null;
      };
      try
      {
        if (args.Length == 0)
        {
          throw new ArgumentException("Usage: tr [switches] file.poly");
        }
        string switches = String.Concat(args.Take(args.Length - 1)).Replace("-", "");
        string baseName = args[args.Length - 1];
        if (baseName.EndsWith(".poly", StringComparison.OrdinalIgnoreCase))
        {
          baseName = baseName.Substring(0, baseName.Length - 5);
        }
        Triangulate(baseName, switches.Contains("p"));
        return 0;
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("tr: " + e.Message);
        return 1;
      }
    }

    #region Private Helper Methods

    private static void Triangulate(string baseName, bool useSegments)
    {
      // The .poly file: nodes, then segments (holes and regions are not used).
      Queue<string[]> lines = ReadLines(baseName + ".poly");
      int numNodes = ToInt(lines.Dequeue()[0]);
      List<Coordinate> nodes = new List<Coordinate>();
      int firstIndex = 0;
      for (int i = 0; i < numNodes; i++)
      {
        string[] line = lines.Dequeue();
        if (i == 0)
        {
          firstIndex = ToInt(line[0]);
        }
        nodes.Add(new Coordinate(ToDouble(line[1]), ToDouble(line[2])));
      }
      Mesh mesh = new Mesh(nodes);
      int numSegments = lines.Count > 0 ? ToInt(lines.Dequeue()[0]) : 0;
      for (int i = 0; i < numSegments; i++)
      {
        string[] line = lines.Dequeue();
        if (useSegments)
        {
          mesh.InsertSegment(ToInt(line[1]) - firstIndex, ToInt(line[2]) - firstIndex);
        }
      }

      // The output, numbered from the input's first index. Nodes on the hull or on a segment get
      // the boundary marker 1; the hull edges and the segments' pieces make the .1.poly segments.
      List<Tuple<int, int>> boundary = mesh.BoundaryEdges();
      HashSet<int> boundaryNodes = new HashSet<int>(boundary.SelectMany(e => new int[] { e.Item1, e.Item2 }));
      using (StreamWriter writer = new StreamWriter(baseName + ".1.node"))
      {
        writer.WriteLine(nodes.Count + " 2 0 1");
        for (int i = 0; i < nodes.Count; i++)
        {
          writer.WriteLine(String.Format(m_culture, "{0} {1:R} {2:R} {3}", i + firstIndex, nodes[i].X, nodes[i].Y, boundaryNodes.Contains(i) ? 1 : 0));
        }
      }
      using (StreamWriter writer = new StreamWriter(baseName + ".1.ele"))
      {
        writer.WriteLine(mesh.Triangles.Count + " 3 0");
        for (int i = 0; i < mesh.Triangles.Count; i++)
        {
          writer.WriteLine((i + firstIndex) + " " + String.Join(" ", mesh.Triangles[i].Select(n => n + firstIndex)));
        }
      }
      using (StreamWriter writer = new StreamWriter(baseName + ".1.poly"))
      {
        writer.WriteLine("0 2 0 1");
        writer.WriteLine(boundary.Count + " 1");
        for (int i = 0; i < boundary.Count; i++)
        {
          writer.WriteLine((i + firstIndex) + " " + (boundary[i].Item1 + firstIndex) + " " + (boundary[i].Item2 + firstIndex) + " 1");
        }
        writer.WriteLine("0");
      }
    }

    /// <summary>
    /// The file's non-empty lines split into words, with '#' comments removed.
    /// </summary>
    private static Queue<string[]> ReadLines(string fileName)
    {
      Queue<string[]> lines = new Queue<string[]>();
      foreach (string text in File.ReadAllLines(fileName))
      {
        int comment = text.IndexOf('#');
        string[] words = (comment >= 0 ? text.Substring(0, comment) : text).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length > 0)
        {
          lines.Enqueue(words);
        }
      }
      return lines;
    }

    private static int ToInt(string text)
    {
      return Int32.Parse(text, m_culture);
    }

    private static double ToDouble(string text)
    {
      return Double.Parse(text, NumberStyles.Float, m_culture);
    }

    #endregion
  }

  #endregion
}

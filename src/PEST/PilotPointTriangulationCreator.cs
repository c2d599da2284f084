/*
 * Builds pilot points from a Delaunay triangulation of the source points that fall inside a
 * property zone. The constructor resolves the zone boundary and the project data folder. Create
 * then runs ProcessRawData, Triangulate and CreateNewPoints in that order, and deletes the
 * temporary files at the end. Triangulate writes a poly file, runs the external tr.exe, and checks
 * for its output. CreateNewPoints reads the node and element files back, stores the triangles, and
 * adds edge midpoints and/or triangle centroids with a mid-zone elevation. Two wizard states
 * follow: one fills in default generation settings, the other creates or extends a pilot point
 * object from the chosen points and ranges.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.GeoCalc.Triangulation;
using Velroren.Welnenex.Geometry3D;
using Velroren.Welnenex.AquaMod.Backbone.EventBroker;
using Velroren.Welnenex.AquaMod.Business.GeoProcess;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Workflow;
using WH.Common;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
  #region Pilot Point Triangulation Creator

  /// <summary>
  /// Instance state carries data between the Create steps, so the steps only work in the order
  /// Create calls them, on an instance built with a non-null zone and points.
  /// </summary>
  public class PilotPointTriangulationCreator : IPilotPointCreator
  {
    private IPropertyZone m_propertyZone;
    private IPoints m_sourcePoints;
    private bool m_isMidPoint;
    private bool m_isCentroidPoint;
    private IPolygon m_sourceBoundary;
    private List<PointD> m_tempPoints;
    private List<PointD> m_tempDomain;
    /// <summary>
    /// Base name for the temporary files in the data repository. The output files read afterwards
    /// insert ".1" before the extension: .1.poly, .1.node, .1.ele.
    /// </summary>
    private string m_fileName = "__Triangulation";
    private string m_path;
    /// <summary>
    /// Indexed by node position in the .1.node file. Element node numbers map to these arrays by
    /// subtracting one.
    /// </summary>
    private double[] m_nodesX;
    private double[] m_nodesY;
    private double[] m_nodesZ;    
    private PolygonDataPlugin m_polyTriangles;

    //for progress feedback
    private IPluginManager m_plgManager;
    private object m_feedbackReceiver;
    /// <summary>
    /// m_pos counts finished steps against m_length. Per-triangle increments can push m_pos past
    /// m_length, which ProgressFeedback absorbs.
    /// </summary>
    private int m_pos, m_length;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="zone">Zone that contains the points</param>
    /// <param name="points">Points to be used to generate triangles</param>
    /// <param name="midPoint">True, of new pilot points should be in the middle of the edges of the triangles</param>
    /// <param name="centroidPoint">True, of new pilot points should be in the centroid of the triangles</param>
    public PilotPointTriangulationCreator(IPropertyZone zone, IPoints points, bool midPoint, bool centroidPoint)
    {
      // If either argument is null, no field is set, and a later Create fails on the null
      // boundary.
      if (zone != null && points != null)
      {
        if (m_plgManager == null)
        {        
          m_plgManager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();
        }
        m_propertyZone = zone;
        m_sourcePoints = points;
        m_isMidPoint = midPoint;
        m_isCentroidPoint = centroidPoint;
        // Only ElevationSurfaces and ZoneExtents assign m_sourceBoundary. For any other method it
        // stays null and ProcessRawData throws when it reads Parts.
        DefinitionMethod dm = m_propertyZone.Method;         
        // The boundary is taken from the first structural zone. With no structural zones it is the
        // zone's own drawn polygon.
        switch (dm)
        {
          case DefinitionMethod.ElevationSurfaces:
          case DefinitionMethod.ZoneExtents:
            // The zone must be a PropertyZonePlugin, otherwise this cast throws
            // InvalidCastException.
            IList<Guid> zones = ((PropertyZonePlugin)m_propertyZone).StructZones;
            if (zones != null && zones.Count > 0)
            {
              StructuralZonePlugin zone0 = (StructuralZonePlugin)m_plgManager.GetObjectById(zones[0]);
              m_sourceBoundary = zone0.Boundary;              
            }
            else
            {
              m_sourceBoundary = (IPolygon)((PropertyZonePlugin)m_propertyZone).Polygon;
            }
            break;
        }
        // The path is built here for Triangulate and CreateNewPoints. DeleteFiles rebuilds it
        // separately.
        m_path = ServiceManager.Services.Get<IProjectInformationService>().ProjectSettings.DataRepository;
        m_path += "\\";
        Logger.LogVerbose("PilotPointTriangulator created");
      }
    }

    /// <summary>
    /// Null until CreateNewPoints has read the element file. After that it holds one three-point
    /// part per triangle.
    /// </summary>
    public IPolygon Triangles
    {
      get
      {
        return m_polyTriangles;
      }
    }

    /// <summary>
    /// Create new points
    /// </summary>
    /// <returns>New points</returns>
    public IPoints Create()
    {
      // DeleteFiles runs at the end of the try and again in finally. File.Delete ignores files
      // that do not exist, so the second call does no harm after a clean run.
      IPoints points = null;
      try
      {
        Logger.LogVerbose("PilotPointTriangulator.Create was called");
        // Counters are reset on every call, so a reused instance reports progress from zero.
        m_pos = 0;
        m_length = 5;
        ProcessRawData();
        Triangulate();
        points = CreateNewPoints();
        DeleteFiles();
      }
      catch
      {
        // Reports 100 percent before rethrowing, so the feedback receiver is not left at a partial
        // value.
        ProgressFeedback(m_length, m_length, String.Empty);
        throw;
      }
      finally
      {
        DeleteFiles();
      }
      return points;
    }

    public object FeedBackReceiver
    {
      get
      {
        return m_feedbackReceiver;
      }
      set
      {
        m_feedbackReceiver = value;
      }
    }

    #region Private Helper Methods

    private void ProcessRawData()
    {
      m_tempDomain = new List<PointD>();
      // Vertices of every boundary part are joined into one domain list. The holes list passed
      // later is empty, so no part is treated as a hole.
      List<IPoints> parts = m_sourceBoundary.Parts;
      for (int i = 0; i < parts.Count; i++)
      {
        IPoints part = parts[i];
        for (int j = 0; j < part.Count; j++)
        {
          IPoint point = part.GetPoint(j);
          m_tempDomain.Add(new PointD(point.X, point.Y));
        }
      }

      // get points that are inside of the domain
      m_tempPoints = new List<PointD>();
      for (int i = 0; i < m_sourcePoints.Count; i++)
      {
        IPoint point = m_sourcePoints.GetPoint(i);
        // The inside test uses the point's full X, Y and Z, but only X and Y are kept for
        // triangulation.
        if (m_propertyZone.IsInside(point.X, point.Y, point.Z))
        {
          m_tempPoints.Add(new PointD(point.X, point.Y));
        }
      }
      // At least three inside points are needed to form a triangle.
      if (m_tempPoints.Count < 3)
      {
        // throw exception           
        Logger.LogVerbose("PilotPointTriangulator throwing Argument exception, not enough points inside the zone");
        throw new ArgumentException(AquaModResourceManager.Instance().GetString("NoPilotPointInside"));
      }
      Logger.LogVerbose("PilotPointTriangulator.ProcessRawdata created points inside zone successfully");
      ProgressFeedback(++m_pos, m_length, String.Empty);
    }

    private void Triangulate()
    {
      // Holes and breaklines are passed as empty lists, so only the domain outline and the inside
      // points reach the poly file.
      IList<PointD[]> holes = new List<PointD[]>();
      IList<PointD[]> breaklines = new List<PointD[]>();
      double deletionThreshold = 0;
      double maxAreaConstraint = 0;
      int numTriangles = 0;
      double minAngle = 0;
      try
      {
        TrianglulatorDelaunay triangulator = new TrianglulatorDelaunay();
        triangulator.CreatePolyFile(m_path + m_fileName + ".poly",
          m_tempDomain, holes, breaklines, m_tempPoints,
          deletionThreshold, maxAreaConstraint, numTriangles,
          minAngle, 1);
        Logger.LogVerbose("PilotPointTriangulator created poly file");
      }
      catch {
        Logger.LogWarning("Error creating poly file for Triangle component");
        throw new ApplicationException(AquaModResourceManager.Instance().GetString("TriangleFileError"));
      }
      ProgressFeedback(++m_pos, m_length, String.Empty);
      // tr.exe must sit in the same folder as the running executable.
      string appPath = System.Windows.Forms.Application.ExecutablePath;
      appPath = Path.GetDirectoryName(appPath) + "\\";
      if (!File.Exists(appPath + "tr.exe"))
      {
        Logger.LogWarning("PilotPointTriangulator could not find the tr.exe component");
        throw new ApplicationException(AquaModResourceManager.Instance().GetString("MissingTriangleComponent"));
      }
      Process proc = new Process();
      proc.StartInfo.FileName = appPath + "tr.exe";
      // The poly path is quoted so a repository path containing spaces stays a single argument.
      proc.StartInfo.Arguments = "pc \"" + m_path + m_fileName + ".poly\"";
      System.Windows.Forms.Application.DoEvents();
      proc.StartInfo.UseShellExecute = false;
      // Standard output is redirected and read to its end, so a tool that writes more than the
      // pipe buffer does not block before it exits.
      proc.StartInfo.RedirectStandardOutput = true;
      proc.StartInfo.CreateNoWindow = true;
      proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
      proc.Start();
      Logger.LogVerbose("PilotPointTriangulator tr.exe started");
      proc.StandardOutput.ReadToEnd();
      // Waiting only after ReadToEnd avoids a deadlock on a full output pipe.
      proc.WaitForExit();
      proc.Dispose();
      Logger.LogVerbose("PilotPointTriangulator tr.exe exited");
      // The exit code is not read. The presence of the .1.poly output is the only success check.
      if (!File.Exists(m_path + m_fileName + ".1.poly"))
      {
        Logger.LogVerbose("PilotPointTriangulator");
        throw new ApplicationException(AquaModResourceManager.Instance().GetString("MissingTriangulationFile") + m_path + m_fileName + ".1.poly");
      }
      Logger.LogVerbose("PilotPointTriangulator All triangle intermediate succesfully created");
      ProgressFeedback(++m_pos, m_length, String.Empty);
    }

    /// <summary>
    /// Does nothing without a receiver. Otherwise it subscribes the receiver, broadcasts a whole
    /// percentage and a state string, and unsubscribes, so the receiver only hears this call's two
    /// messages.
    /// </summary>
    private void ProgressFeedback(int pos, int length, string state)
    {
      if (m_feedbackReceiver == null)
      {
        return;
      }
      IMessageBroadcastService broadcaster = ServiceManager.Services.Get<IMessageBroadcastService>(true);
      // Capping length at pos keeps the figure at 100. For example, pos 7 with length 5 sends
      // "100" instead of "140".
      if (pos > length)
      {
        //  We will allow for passes over 100% till we have written the
        //  correct safety functions into the building of the PEST input
        length = pos;
      }
      EventBinder binder = new EventBinder(broadcaster, m_feedbackReceiver, true);
      binder.Subscribe();
      // The percentage is computed in double and truncated. For example, pos 2 with length 5 sends
      // "40".
      broadcaster.Broadcast(((int)((double)100 * pos / length)).ToString());
      broadcaster.Broadcast(state);
      binder.Unsubscribe();
    }

   
    private IPoints CreateNewPoints()
    {
      string nodeFile = m_path + m_fileName + ".1.node";
      string elementFile = m_path + m_fileName + ".1.ele";
      PointsDataPlugin points = new PointsDataPlugin();
      try
      {
        int idxMin = 1;
        using (StreamReader nodeReader = new StreamReader(nodeFile))
        {
          // The first token of the header line is the node count, which sizes the three coordinate
          // arrays.
          int numP = Convert.ToInt32(nodeReader.ReadLine().Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)[0]);
          m_nodesX = new double[numP];
          m_nodesY = new double[numP];
          m_nodesZ = new double[numP];
          for (int i = 0; i < numP; i++)
          {
            string[] line = nodeReader.ReadLine().Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            int number = Convert.ToInt32(line[0]);
            idxMin = Math.Min(idxMin, number);
            // InvariantCulture makes "." the decimal separator regardless of the user's locale.
            double x = Convert.ToDouble(line[1], System.Globalization.CultureInfo.InvariantCulture);
            double y = Convert.ToDouble(line[2], System.Globalization.CultureInfo.InvariantCulture);
            m_nodesX[i] = x;
            m_nodesY[i] = y;
            // Each node takes its elevation from GetZValue, halfway between the zone top and
            // bottom at that X and Y.
            m_nodesZ[i] = GetZValue(x, y);
          }
        }
        m_polyTriangles = new PolygonDataPlugin();
        m_polyTriangles.Caption = "Generated triangles";
        PolygonData polygonRaw = new PolygonData();
        using (StreamReader elementReader = new StreamReader(elementFile))
        {
          string[] header = elementReader.ReadLine().Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
          // The first token of the element header is the triangle count. Each following line holds
          // the element number and then three node numbers.
          int numT = Convert.ToInt32(header[0]);
          for (int i = 0; i < numT; i++)
          {
            string[] line = elementReader.ReadLine().Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            int number = Convert.ToInt32(line[0]);
            int[] nodes = new int[3];
            nodes[0] = Convert.ToInt32(line[1]);
            nodes[1] = Convert.ToInt32(line[2]);
            nodes[2] = Convert.ToInt32(line[3]);
            MultiPointData part = new MultiPointData();
            // Node numbers are treated as 1-based and listed in order, so node n is read from
            // index n-1.
            part.AddPoint(m_nodesX[nodes[0] - 1], m_nodesY[nodes[0] - 1], m_nodesZ[nodes[0] - 1]);
            part.AddPoint(m_nodesX[nodes[1] - 1], m_nodesY[nodes[1] - 1], m_nodesZ[nodes[1] - 1]);
            part.AddPoint(m_nodesX[nodes[2] - 1], m_nodesY[nodes[2] - 1], m_nodesZ[nodes[2] - 1]);
            // Every triangle becomes one part of a single polygon, in element-file order, which
            // the loop below walks.
            polygonRaw.AddPart(part);
          }
        }
        m_polyTriangles.Data.AddPolygon(polygonRaw);
        ProgressFeedback(++m_pos, m_length, String.Empty);
        // Shared edges are visited once per adjacent triangle; a midpoint already added is skipped.
        HashSet<Tuple<double, double>> midPoints = new HashSet<Tuple<double, double>>();
        for (int i = 0; i < m_polyTriangles.PartCount; i++)
        {
          IPoints part = m_polyTriangles.Parts[i];
          IPoint point1 = part.GetPoint(0);
          IPoint point2 = part.GetPoint(1);
          IPoint point3 = part.GetPoint(2);

          double x = 0;
          double y = 0;
          double z = 0;
          //Mid-point
          if (m_isMidPoint)
          {
            // Example: the edge from (0,0) to (4,2) gives the midpoint (2,1).
            x = (point1.X + point2.X) / 2.0;
            y = (point1.Y + point2.Y) / 2.0;
            if (midPoints.Add(Tuple.Create(x, y)))
            {
              z = GetZValue(x, y);
              points.AddNewPoint(new PointData(x, y, z));
            }

            x = (point2.X + point3.X) / 2.0;
            y = (point2.Y + point3.Y) / 2.0;
            if (midPoints.Add(Tuple.Create(x, y)))
            {
              z = GetZValue(x, y);
              points.AddNewPoint(new PointData(x, y, z));
            }

            x = (point3.X + point1.X) / 2.0;
            y = (point3.Y + point1.Y) / 2.0;
            if (midPoints.Add(Tuple.Create(x, y)))
            {
              z = GetZValue(x, y);
              points.AddNewPoint(new PointData(x, y, z));
            }
          }
          // Centroids are not deduplicated, since each triangle has its own.
          if (m_isCentroidPoint)
          {
            //Centroid point
            x = (point1.X + point2.X + point3.X) / 3.0;
            y = (point1.Y + point2.Y + point3.Y) / 3.0;
            z = GetZValue(x, y);
            points.AddNewPoint(new PointData(x, y, z));
          }
          // This adds one step per triangle while m_length stays 5, so the reported percentage
          // reaches 100 after the first couple of triangles.
          ProgressFeedback(++m_pos, m_length, String.Empty);
        }
      }
      catch (Exception e)
      {
        // Parse errors, missing files and bad node indices all surface as one
        // ApplicationException, with the original kept as the inner exception.
        throw new ApplicationException(AquaModResourceManager.Instance().GetString("TriangulationNewPointsError"), e);
      }
      return points;
    }

    private void DeleteFiles()
    {
      // Rebuilding the path here overwrites m_path with the current repository setting.
      m_path = ServiceManager.Services.Get<IProjectInformationService>().ProjectSettings.DataRepository;
      m_path += "\\";
      File.Delete(m_path + m_fileName + ".poly");
      File.Delete(m_path + m_fileName + ".1.poly");
      File.Delete(m_path + m_fileName + ".1.ele");
      File.Delete(m_path + m_fileName + ".1.node");
      File.Delete(m_path + m_fileName + ".1.area");
    }

    /// <summary>
    /// Returns the average of the zone's top and bottom at (x, y). For example, a top of 10 and a
    /// bottom of 2 give 6. Any extent that is neither a surface nor a double, and any other
    /// definition method, counts as 0.
    /// </summary>
    private double GetZValue(double x, double y)
    {
      PropertyZonePlugin zone = (PropertyZonePlugin)m_propertyZone;      
      double top=0;
      double bottom=0;
      if (zone.Method == DefinitionMethod.ZoneExtents)         
      {
          if (zone.UpperExtent is ISurface){
              top = ((ISurface)zone.UpperExtent).GetValue(x, y);
          }else if (zone.UpperExtent is double){
              top = (Double)zone.UpperExtent;
          }

          if (zone.LowerExtent is ISurface){
              bottom = ((ISurface)zone.LowerExtent).GetValue(x, y);
          }else if (zone.LowerExtent is double){
              bottom = (Double)zone.LowerExtent;
          }

      }
      else if (zone.Method == DefinitionMethod.ElevationSurfaces)                       
      {
          // For ElevationSurfaces, the top is the highest top surface and the bottom is the lowest
          // bottom surface across the zone's structural zones. With no structural zones, both
          // helpers return null and GetValue throws.
          ISurface topSurface = GetTopSurface(zone);                  
          bottom = GetBottomSurface(zone).GetValue(x, y);
          top = topSurface.GetValue(x, y);                    
      }
      return ((top + bottom) / 2);
    }

      /// <summary>
      /// Picks one top surface among the structural zones. Each candidate is compared with the
      /// current choice at a single point, the centre of the candidate's own X/Y extent, and the
      /// higher one is kept.
      /// </summary>
      ISurface GetTopSurface(PropertyZonePlugin propertyZonePlugin)
      {
          ISurface topSurface = null;
          IPluginManager pluginManager;
          
          pluginManager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();
          IList<Guid> zones = propertyZonePlugin.StructZones;
          for (int k = 0; k < zones.Count; k++)
          {
              StructuralZonePlugin structZone = (StructuralZonePlugin)pluginManager.GetObjectById(zones[k]);
              
              if(topSurface == null){
                  topSurface = structZone.TopSurface;
              }
              else{


                  try
                  {
                      // The comparison point depends only on the candidate's bounds. For example,
                      // a surface spanning X 0..100 and Y 0..50 is tested at (50, 25).
                      double x = (structZone.TopSurface.GetMinX() + structZone.TopSurface.GetMaxX()) / 2.0;
                      double y = (structZone.TopSurface.GetMinY() + structZone.TopSurface.GetMaxY()) / 2.0;
                      // we are measuring tops, so we want the top higher


                      if(structZone.TopSurface.GetValue(x, y) > topSurface.GetValue(x, y))
                      {
                        topSurface = structZone.TopSurface;
                      }

                  }
                  catch(Exception e){
                      throw e;
                  }

              }
          }
          return topSurface;
      }

      /// <summary>
      /// Mirrors GetTopSurface: each candidate bottom surface is compared at the centre of its own
      /// extent, and the lower one is kept.
      /// </summary>
      ISurface GetBottomSurface(PropertyZonePlugin propertyZonePlugin)
      {
          ISurface bottomSurface = null;
          IPluginManager pluginManager;

          pluginManager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();
          IList<Guid> zones = propertyZonePlugin.StructZones;
          for (int k = 0; k < zones.Count; k++)
          {
              StructuralZonePlugin structZone = (StructuralZonePlugin)pluginManager.GetObjectById(zones[k]);

              if (bottomSurface == null)
              {
                  bottomSurface = structZone.BottomSurface;
              }
              else
              { 
                  try
                      { 
                      double x = (structZone.BottomSurface.GetMinX() + structZone.BottomSurface.GetMaxX()) / 2.0;
                      double y = (structZone.BottomSurface.GetMinY() + structZone.BottomSurface.GetMaxY()) / 2.0;
                      // we are measuring bottoms, so we want bottom lower.
                      if (structZone.BottomSurface.GetValue(x, y) < bottomSurface.GetValue(x, y))
                      {
                          bottomSurface = structZone.BottomSurface;
                      }
                  }
                  catch(Exception e){
                      throw e;
                  }
              }

          }
          return bottomSurface;

      }

    #endregion
  }

  #endregion

  #region PP Define Generation Type State

  /// <summary>
  /// Wizard step that only seeds defaults: triangulation with mid points as the infilling option,
  /// and a localized method caption.
  /// </summary>
  public class PPDefineGenerationTypeState : WizardState
  {
    private PestParameterPlugin m_pestParameter;
    /// <summary>
    /// Creates a new instance of this WizardState
    /// </summary>
    /// <param name="control">The control which shows the state contents</param>
    public PPDefineGenerationTypeState(object control):base(control){}

    #region Public Members
    /// <summary>
    /// Is called if the state should be started
    /// </summary>
    /// <param name="goNext">True, if it is stepping forwards</param>
    /// <param name="settings">State settings</param>
    public override void Start(bool goNext, ref LightWeightSettings settings)
    {
      InitializeSettings(ref settings);
      base.Start(goNext, ref settings);
    }

    private void InitializeSettings(ref LightWeightSettings settings)
    {
      // Only missing keys are filled, so values already set on an earlier pass through the wizard
      // are kept.
      if (settings["InfillingOption"] == null)
      {
          settings["InfillingOption"] = GenerationOption.TRIANGULATION_MID_POINT;
      }
      if (settings["MethodCaption"] == null)
      {
          settings["MethodCaption"] = AquaModResourceManager.Instance().GetString("PilotPointsGeneration") + " - " +
            AquaModResourceManager.Instance().GetString("Triangulation"); 
      }
    }

    /// <summary>
    /// Is called if the state should be finished
    /// </summary>
    /// <param name="goNext">True, if it is stepping forwards</param>
    /// <param name="settings">State settings</param>
    public override void Finish(bool goNext, ref LightWeightSettings settings)
    {
      base.Finish(goNext, ref settings);
    }
    #endregion
  }
  #endregion

  #region PP Define Range State

  /// <summary>
  /// Final wizard step. It makes sure the parameter ranges list exists, and on finishing forward it
  /// applies the chosen points and ranges to a pilot point object.
  /// </summary>
  public class PPDefineRangeState : WizardState
  {    
    /// <summary>
    /// Creates a new instance of this WizardState
    /// </summary>
    /// <param name="control">The control which shows the state contents</param>
    public PPDefineRangeState(object control)
      : base(control) { }
    public PPDefineRangeState() { }

    #region Public Members
    /// <summary>
    /// Is called if the state should be started
    /// </summary>
    /// <param name="goNext">True, if it is stepping forwards</param>
    /// <param name="settings">State settings</param>
    public override void Start(bool goNext, ref LightWeightSettings settings)
    {
      // Runs before base.Start so the ranges list already sits in the bag when the step's control
      // is shown.
      InitializeSettings(ref settings);
      base.Start(goNext, ref settings);
    }

    /// <summary>
    /// Is called if the state should be finished
    /// </summary>
    /// <param name="goNext">True, if it is stepping forwards</param>
    /// <param name="settings">State settings</param>
    public override void Finish(bool goNext, ref LightWeightSettings settings)
    {
      // Work happens only when moving forward. Stepping back leaves the bag and its ranges in
      // place.
      if (goNext)
      {
        IPoints points = (IPoints)((IModel)(Portal.Infrastructure.Interface.Container.GetService<IPluginManager>())).GetObjectById((Guid)settings["RawPointId"]);
        // For wells, the points are replaced by screen midpoints. Only screens with a single part
        // of exactly two points count; others are skipped. For example, (0,0,-10) to (0,0,-20)
        // gives (0,0,-15).
        if (points is IWells)
        {
          List<IPolyline> polylines = ((IWells)points).Screens;
          PointListData result = new PointListData();
          foreach (IPolyline polyline in polylines)
          {
            List<IPoints> polylineParts = polyline.Parts;
            if (polylineParts.Count == 1)
            {
              IPoints polylinePart = polylineParts[0];
              if (polylinePart.Count == 2)
              {
                IPoint polylinePart0Point0 = polylinePart.GetPoint(0);
                IPoint polylinePart0Point1 = polylinePart.GetPoint(1);
                IPoint point = new PointData((polylinePart0Point0.X + polylinePart0Point1.X) / 2, (polylinePart0Point0.Y + polylinePart0Point1.Y) / 2, (polylinePart0Point0.Z + polylinePart0Point1.Z) / 2);
                result.Add(point);
              }
            }
          }
          points = result;
        }
        // Uses the first PEST optimization model found in the current model. Without one, no pilot
        // points change, but the bag is still removed.
        IModel model = ((IPlugin)Portal.Infrastructure.Interface.Container.GetService<ICMManager>().CurrentCM).Model;
        IPestOptimizationModel pestOptimizationModel = null;
        for (int i = 0; i < model.Count; i++)
        {
          object newObj = model.GetObjectByIndex(i);
          if (newObj is IPestOptimizationModel)
          {
            pestOptimizationModel = (IPestOptimizationModel)newObj;
            break;
          }
        }
        IPilotPoints pilotPoints = null;
        if (pestOptimizationModel != null)
        {
            pilotPoints = (IPilotPoints)pestOptimizationModel.PilotPoints;
        }
        if (pilotPoints != null)
        {
          PilotPointPlugin pp;
          // With CreateNew, a new pilot point object is built from the points, given every stored
          // range and the new name, and announced with a tree reload event. Otherwise the points
          // are appended to the existing object chosen in settings.
          if ((bool)settings["CreateNew"])
          {
            pp = (PilotPointPlugin)pilotPoints.Create(points);
            InformationService service = ServiceManager.Services.Get<InformationService>(true);
            Dictionary<Guid, object> bag = service.GetBag((Guid)settings["bagId"]);
            foreach (IPestParamRange range in (List<IPestParamRange>)bag[(Guid)settings["rangesId"]])
            {
              pp.AddParameter(range.ParamType, range.RangeMethod, range.Min, range.Max);
            }
            pp.Description = (string)settings["NewName"];
            pp.Caption = (string)settings["NewName"];
            pp.InitializeSettings();
            Event eventToSend = new Event(this, Event_Type.TREE_RELOAD);
            eventToSend.SetAttribute(Event_Attr_List.DATA_TREE, pp);
            eventToSend.SetAttribute(Event_Attr_List.PARENT_ID, Portal.Infrastructure.Interface.Container.GetService<ICMManager>().CurrentCM.Id);
            MessageBus.Instance().SendEvent(eventToSend);
          }
          else
          {
            pp = (PilotPointPlugin)((IModel)(Portal.Infrastructure.Interface.Container.GetService<IPluginManager>())).GetObjectById((Guid)settings["ExistingPPId"]);
            pp.Add(points);
          }
        }
        // The shared bag is dropped once the step finishes forward, whether or not pilot points
        // were updated.
        ServiceManager.Services.Get<InformationService>(true).Remove((Guid)settings["bagId"]);
      }
      base.Finish(goNext, ref settings);
    }

    #endregion 

    #region Private Helpers

    /// <summary>
    /// Requires settings to already hold the bagId and rangesId Guids. It adds an empty ranges list
    /// only when none exists, so ranges entered earlier survive a restart of the step.
    /// </summary>
    private void InitializeSettings(ref LightWeightSettings settings)
    {
      InformationService service = ServiceManager.Services.Get<InformationService>(true);
      Guid parametersId = (Guid)settings["bagId"];
      Dictionary<Guid, object> parameters = service.GetBag(parametersId);
      if (!parameters.ContainsKey((Guid)settings["rangesId"]))
      {
        List<IPestParamRange> ranges = new List<IPestParamRange>();
        parameters[((Guid)settings["rangesId"])] = ranges;
      }
    }
    #endregion
  }

  #endregion
}

/*
 * Fills gaps in an existing set of pilot points for one property zone. It lays a square grid over
 * the zone's bounding box and visits each cell in turn. A cell gets a new point at its centre when
 * it lies inside the zone's boundary and no existing point sits in that cell within the zone's
 * vertical range. The constructor fixes the extent, the cell size and the starting point set.
 * Create walks the grid either once per structural zone or once over the zone's drawn polygon,
 * reporting progress per cell. It returns the new points wrapped in a fresh pilot point plugin, or
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Business.Model;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.GeoCalc;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Portal.Infrastructure.Interface;
using WH.Common;
using Velroren.Welnenex.AquaMod.Backbone.EventBroker;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Plugins;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
	/// <summary>
	/// Use it in this order: construct it, optionally set FeedBackReceiver to turn on progress
	/// messages, then call Create. Create reads and may extend the point set built by the
	/// constructor.
	/// </summary>
	public class GapInfillingCreator : IPilotPointCreator
	{

		private IPropertyZone m_propertyZone;
		/// <summary>
		/// After construction this holds only the supplied points that fall inside the zone's
		/// bounding box. The structural-zone walk in Create appends each point it generates here,
		/// so a later walk, or a later call to Create, treats those points as existing ones.
		/// </summary>
		private IPoints m_pilotPoints;
		/// <summary>
		/// The extent is read from the zone once, in the constructor, so later edits to the zone
		/// are not seen by Create.
		/// </summary>
		private double m_minX;
		private double m_maxX;
		private double m_minY;
		private double m_maxY;
		/// <summary>
		/// The side of one square grid cell. Cells are half-open, covering [x, x + length) by [y, y
		/// + length).
		/// </summary>
		private double m_gridCellLength;
		/// <summary>
		/// Half of a cell's side, so adding it to a cell's lower corner gives the cell's centre.
		/// </summary>
		private double m_halfCellLength;

		/// <summary>
		/// Counts cells visited across every grid walk, including repeated walks for several
		/// structural zones, so it can exceed m_maxNum.
		/// </summary>
		private int m_pos;

		/// <summary>
		/// Stays null until FeedBackReceiver is set. While it is null, ProgressMover only counts
		/// and broadcasts nothing.
		/// </summary>
		private object m_parentForm;
		private int m_maxNum;
		private IMessageBroadcastService m_broadcastService;

		/// <summary>
		/// maxDistance must be positive. Zero gives a zero cell length, and the grid loops in
		/// Create would never advance. The zone must be a PropertyZonePlugin.
		/// </summary>
		public GapInfillingCreator(IPropertyZone zone, IPoints points, double maxDistance)
		{
			m_propertyZone = zone;
			m_pilotPoints = points;

            // The hard cast throws InvalidCastException for any IPropertyZone that is not a
            // PropertyZonePlugin, so construction fails before any field but the first two is set.
            var plugin = (PropertyZonePlugin)zone;
            m_minX = plugin.GetMinX();
			m_maxX = plugin.GetMaxX();
			m_minY = plugin.GetMinY();
			m_maxY = plugin.GetMaxY();

			m_gridCellLength = maxDistance / 2.0; //considering that one is in the area with maxDistance
			m_halfCellLength = maxDistance / 4.0;
			// This is the expected number of grid cells, used only as the denominator for
			// progress. Example: a 1000 by 500 extent with 50-unit cells gives 200. It is kept at
			// one or more, since a tiny zone rounds to zero and the percentage would divide by it.
			m_maxNum = Math.Max(1, Convert.ToInt32(((m_maxX - m_minX) * (m_maxY - m_minY)) / (m_gridCellLength * m_gridCellLength)));

			// PointsInsideOfGrid reads m_pilotPoints, so the assignment from the points argument
			// above must come first. Its arguments are passed max before min, matching its
			// parameter order. The result is a new PointListData, which the cast in Create's
			// structural branch relies on.
			m_pilotPoints = PointsInsideOfGrid(m_maxX, m_minX, m_maxY, m_minY);

			m_pos = 0;
			// The service is fetched once here and reused for every progress message.
			m_broadcastService = ServiceManager.Services.Get<IMessageBroadcastService>(true);
		}

		/// <summary>
		/// Called once per grid cell, after the cell is handled, whether or not the cell raised an
		/// error. Example: with m_maxNum 200, the 150th call broadcasts "75".
		/// </summary>
		private void ProgressMover()
		{
			m_pos++;
			if (m_parentForm == null) {
				return;
			}
			// A binder ties the parent form to the broadcast service just for this one message and
			// is released right after. Without it, the form would not receive the percentage.
			EventBinder eb = new EventBinder(m_broadcastService, m_parentForm, true);
			eb.Subscribe();
			int percentage = (int)(100 * (double)m_pos / m_maxNum);
			// The cap is needed because m_pos keeps rising over repeated walks for several
			// structural zones. It can also pass the rounded estimate in m_maxNum when the grid
			// overshoots the extent.
			if (percentage > 100) {
				percentage = 100;
			}
			m_broadcastService.Broadcast(percentage.ToString());
			eb.Unsubscribe();
		}

        /// <summary>
        /// Returns a new pilot point plugin holding only the generated points, not the existing
        /// ones. It returns null in three cases: no cell needed a point, a boundary was missing, or
        /// an unexpected error was shown to the user. Each cell is checked against every existing
        /// point, so the cost grows as cells times points.
        /// </summary>
        public IPoints Create() 
        {
            try
            {
                // Plugin of my zone
                var plugin = (PropertyZonePlugin)m_propertyZone;
                PointListData listData = new PointListData();
                // Set per structural zone in the first branch, or to the zone's own polygon in the
                // second. It serves both as the 2D containment test for existing points and, in
                // the first branch, for candidate centres.
                IPolygon boundary = null;
                // Zones linked to structural zones are clipped by each structural zone's boundary
                // in turn. Other zones use their drawn polygon and their volumes.
                if (plugin.StructZones != null)
                {
                    foreach (Guid id in plugin.StructZones)
                    {
                        // The whole grid is walked again for every structural zone, so a cell
                        // covered by two structural zones is checked against both boundaries; the
                        // points added for earlier zones count as existing ones, so it receives
                        // one point only.
                        boundary = ((StructuralZonePlugin)(Container.GetService<IPluginManager>().GetObjectById(id))).Boundary;
                        // Returning here discards any points already generated for earlier
                        // structural zones in this call.
                        if (boundary == null)
                        {
                            Util.ShowErrorMsg(AquaModResourceManager.Instance().GetString("PilotPointsGenerationError_MissingZonePolygon"));
                            return null;
                        }

                        // The grid starts at the extent's minimum corner, and the last column or
                        // row may reach past the maximum. Example: minX 0, maxX 120, cell 50 gives
                        // cells starting at 0, 50 and 100.
                        for (double x = m_minX; x < m_maxX; x += m_gridCellLength)
                        {
                            for (double y = m_minY; y < m_maxY; y += m_gridCellLength)
                            {
                                try
                                {
                                    bool isExisted = false;
                                    // The break statements below leave this loop as soon as one
                                    // existing point qualifies, so isExisted then marks the whole
                                    // cell as already covered.
                                    for (int i = 0; i < m_pilotPoints.Count; i++)
                                    {
                                        IPoint pt = m_pilotPoints.GetPoint(i);
                                        // A point exactly on a cell's upper edge belongs to the
                                        // next cell. Example: with cell 50, x = 50 falls in the
                                        // cell starting at 50, not the one at 0. The point must
                                        // also lie inside the current structural zone's boundary
                                        // to count.
                                        if (pt.X >= x && pt.X < (x + m_gridCellLength) && pt.Y >= y && pt.Y < (y + m_gridCellLength)
                                            && Algorithms.PointInsidePolygon2D(pt, boundary, (IMinMax)boundary))
                                        {
                                            // When Method is neither ZoneExtents nor
                                            // ElevationSurfaces, no existing point ever counts.
                                            // Every cell centre inside the boundary then gets a
                                            // new point, with Z left at 0.
                                            if (plugin.Method == DefinitionMethod.ZoneExtents)
                                            {
                                                if (plugin.UpperExtent is ISurface)
                                                {
                                                    // upper and lower are surfaces
                                                    double z_top = ((ISurface)plugin.UpperExtent).GetValue(pt.X, pt.Y);
                                                    if (plugin.LowerExtent is ISurface)
                                                    {
                                                        double z_bottom = ((ISurface)plugin.LowerExtent).GetValue(pt.X, pt.Y);
                                                        // Both orderings are accepted, so swapped extents
                                                        // still match. Example: top 10, bottom 40 and Z 25
                                                        // counts as existing. If LowerExtent is neither a
                                                        // surface nor a double, the point never counts.
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (plugin.LowerExtent is double)
                                                    {
                                                        double z_bottom = (double)plugin.LowerExtent;
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else if (plugin.UpperExtent is double)
                                                {
                                                    // upper type is double;
                                                    double z_top = (double)plugin.UpperExtent;

                                                    if (plugin.LowerExtent is ISurface)
                                                    {
                                                        // lower type is surface;
                                                        double z_bottom = ((ISurface)plugin.LowerExtent).GetValue(pt.X, pt.Y);
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (plugin.LowerExtent is double)
                                                    {
                                                        // upper and lower values;
                                                        double z_bottom = (double)plugin.LowerExtent;
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (plugin.Method == DefinitionMethod.ElevationSurfaces)
                                            {
                                                // The two surfaces are chosen across all of the
                                                // zone's structural zones, not just the one being
                                                // walked. They are looked up again for every
                                                // matching point.
                                                ISurface topSurface = this.GetTopSurface(plugin);
                                                ISurface btmSurface = this.GetBottomSurface(plugin);

                                                double top = topSurface.GetValue(pt.X, pt.Y);
                                                double btm = btmSurface.GetValue(pt.X, pt.Y);

                                                // Unlike the extent checks above, only bottom <= Z
                                                // <= top is accepted here, so a point below the
                                                // bottom or above the top never counts.
                                                if (pt.Z >= btm && pt.Z <= top)
                                                {
                                                    isExisted = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    if (!isExisted)
                                    {
                                        //outside, then create one point
                                        double newPointX = x + m_halfCellLength;
                                        double newPointY = y + m_halfCellLength;
                                        
                                            // The centre, not the whole cell, must fall inside the
                                            // boundary. A cell that only partly overlaps the zone
                                            // gets a point only if its centre is inside.
                                            bool isIntersected = Algorithms.PointInsidePolygon2D(newPointX, newPointY, boundary, (IMinMax)boundary);
                                        if (isIntersected)                                        
                                        {                                            
                                            // These stay 0 for any extent type not handled below,
                                            // which puts the new point at Z = 0.
                                            double bottomZ = 0;
                                            double topZ = 0;
                                            if (plugin.Method == DefinitionMethod.ZoneExtents)
                                            {
                                                if (plugin.UpperExtent is ISurface)
                                                {
                                                    topZ = ((ISurface)plugin.UpperExtent).GetValue(newPointX, newPointY);
                                                }
                                                else if (plugin.UpperExtent is double)
                                                {
                                                    topZ = (double)plugin.UpperExtent;
                                                }

                                                if (plugin.LowerExtent is ISurface)
                                                {
                                                    bottomZ = ((ISurface)plugin.LowerExtent).GetValue(newPointX, newPointY);
                                                }
                                                else if (plugin.LowerExtent is double)
                                                {
                                                    bottomZ = (double)plugin.LowerExtent;
                                                }
                                            }
                                            else if (plugin.Method == DefinitionMethod.ElevationSurfaces)
                                            {
                                                ISurface topSurface = this.GetTopSurface(plugin);
                                                ISurface btmSurface = this.GetBottomSurface(plugin);

                                                bottomZ = btmSurface.GetValue(newPointX, newPointY);
                                                topZ = topSurface.GetValue(newPointX, newPointY);
                                            }

                                            // The new point sits halfway up the zone at its
                                            // location. Example: top 40 and bottom 10 give Z 25.
                                            double topmidZ = (topZ + bottomZ) / 2.0;
                                            PointData point = new PointData(newPointX, newPointY, topmidZ);
                                            point.Id = Guid.NewGuid();
                                            // The numbers use the current culture's formatting, so
                                            // the decimal separator in the caption depends on the
                                            // machine's settings.
                                            point.Caption = "point(" + newPointX.ToString() + ", " + newPointY.ToString() + ")";
                                            listData.Add(point);
                                            ((PointListData)m_pilotPoints).Add(point);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An error in one cell is logged and only that cell is
                                    // skipped. The walk goes on and the progress step below still
                                    // runs.
                                    Logger.LogException(ex, "Error generating Pilot Points using gap infilling: ");
                                }
                                // Runs once per cell for each structural zone, so progress can
                                // reach 100 before the last zone is walked. That is why
                                // ProgressMover caps the percentage.
                                ProgressMover();
                            }
                        }
                    }
                }
                else
                {
                    // Without a drawn polygon there is no boundary for the walk, so generation
                    // stops with a message and no result.
                    if (plugin.Polygon == null)
                    {
                        Util.ShowErrorMsg(AquaModResourceManager.Instance().GetString("PilotPointsGenerationError_MissingZonePolygon"));
                        return null;
                    }
                    boundary = (IPolygon)plugin.Polygon; //Drawn one, the zone itself

                    for (double x = m_minX; x < m_maxX; x = x + m_gridCellLength)
                    {
                        for (double y = m_minY; y < m_maxY; y = y + m_gridCellLength)
                        {
                            try
                            {
                                bool isExisted = false;
                                for (int i = 0; i < m_pilotPoints.Count; i++)
                                {
                                    IPoint pt = m_pilotPoints.GetPoint(i);
                                    // Only position within the cell is tested here. Containment in
                                    // the polygon is checked further in, and only when both
                                    // extents are set.
                                    if (pt.X >= x && pt.X < (x + m_gridCellLength) && pt.Y >= y && pt.Y < (y + m_gridCellLength))
                                    {
                                        if (plugin.Method == DefinitionMethod.ZoneExtents)
                                        {
                                            // When either extent is missing, the zone's volumes
                                            // decide whether the point lies inside the zone
                                            // instead.
                                            if (plugin.UpperExtent != null && plugin.LowerExtent != null)
                                            {
                                                // This continue moves to the next existing point,
                                                // not the next cell.
                                                if (!Algorithms.PointInsidePolygon2D(pt, boundary, (IMinMax)boundary)) continue;
                                                if (plugin.UpperExtent is ISurface)
                                                {
                                                    // upper and lower are surfaces
                                                    double z_top = ((ISurface)plugin.UpperExtent).GetValue(pt.X, pt.Y);
                                                    if (plugin.LowerExtent is ISurface)
                                                    {
                                                        double z_bottom = ((ISurface)plugin.LowerExtent).GetValue(pt.X, pt.Y);
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (plugin.LowerExtent is double)
                                                    {
                                                        double z_bottom = (double)plugin.LowerExtent;
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                                else if (plugin.UpperExtent is double)
                                                {
                                                    // upper type is double;
                                                    double z_top = (double)plugin.UpperExtent;

                                                    if (plugin.LowerExtent is ISurface)
                                                    {
                                                        // lower type is surface;
                                                        double z_bottom = ((ISurface)plugin.LowerExtent).GetValue(pt.X, pt.Y);
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                    else if (plugin.LowerExtent is double)
                                                    {
                                                        // upper and lower values;
                                                        double z_bottom = (double)plugin.LowerExtent;
                                                        if ((pt.Z <= z_top && pt.Z >= z_bottom)
                                                            || (pt.Z >= z_top && pt.Z <= z_bottom))
                                                        {
                                                            isExisted = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The first volume whose footprint contains the
                                                // point is the only one tested in 3D. A point lying
                                                // under an overlapping later volume is judged by the
                                                // earlier one alone.
                                                bool isInside = false;
                                                BaseVolume baseVolume = null;

                                                for (int index = 0; index < plugin.VolumeCount; index++)
                                                {
                                                    baseVolume = (BaseVolume)plugin.GetVolumes(index);
                                                    isInside = Algorithms.PointInsidePolygon2D(pt.X, pt.Y, baseVolume.Boundary, baseVolume);
                                                    if (isInside) break;
                                                }
                                                // A point outside every volume's footprint is passed
                                                // over, and the scan goes to the next existing
                                                // point.
                                                if (!isInside) continue;

                                                double maxZ = baseVolume.GetMaxZ();
                                                double minZ = baseVolume.GetMinZ();
                                                // The full 3D test belongs to the volume itself, so
                                                // both its footprint and its vertical range apply.
                                                if (baseVolume.IsInside(pt.X, pt.Y, pt.Z))
                                                {
                                                    isExisted = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else if (plugin.Method == DefinitionMethod.ElevationSurfaces)
                                        {
                                            ISurface topSurface = this.GetTopSurface(plugin);
                                            ISurface btmSurface = this.GetBottomSurface(plugin);

                                            double top = topSurface.GetValue(pt.X, pt.Y);
                                            double btm = btmSurface.GetValue(pt.X, pt.Y);

                                            if (pt.Z >= btm && pt.Z <= top)
                                            {
                                                isExisted = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // In this branch each cell is visited once, because there is only
                                // one grid walk.
                                if (!isExisted)
                                {
                                    //outside, then create one point
                                    double newPointX = x + m_halfCellLength;
                                    double newPointY = y + m_halfCellLength;
                                    
                                        // Candidate centres here are tested against the zone's
                                        // volumes, not the drawn polygon. A zone with no volumes
                                        // therefore never gets a new point in this branch.
                                        bool isIntersected = false;
                                        BaseVolume baseVolume = null;
                                        for (int index = 0; index < ((PropertyZonePlugin)m_propertyZone).VolumeCount; index++)
                                        {
                                            baseVolume = (BaseVolume)((PropertyZonePlugin)m_propertyZone).GetVolumes(index);
                                            isIntersected = Algorithms.PointInsidePolygon2D(newPointX, newPointY, baseVolume.Boundary, baseVolume);
                                            if (isIntersected)
                                            {
                                                break;
                                            }
                                        }
                                    // baseVolume now refers to the first volume containing the
                                    // centre, and the missing-extent case below relies on that.
                                    if (isIntersected)                                    
                                    {                                        
                                        double bottomZ = 0;
                                        double topZ = 0;
                                        if (plugin.Method == DefinitionMethod.ZoneExtents)
                                        {
                                            if (plugin.UpperExtent != null && plugin.LowerExtent != null)
                                            {
                                                if (plugin.UpperExtent is ISurface)
                                                {
                                                    topZ = ((ISurface)plugin.UpperExtent).GetValue(newPointX, newPointY);
                                                }
                                                else if (plugin.UpperExtent is double)
                                                {
                                                    topZ = (double)plugin.UpperExtent;
                                                }

                                                if (plugin.LowerExtent is ISurface)
                                                {
                                                    bottomZ = ((ISurface)plugin.LowerExtent).GetValue(newPointX, newPointY);
                                                }
                                                else if (plugin.LowerExtent is double)
                                                {
                                                    bottomZ = (double)plugin.LowerExtent;
                                                }
                                            }
                                            else
                                            {
                                                // Without both extents, the Z range comes from the
                                                // matching volume's overall minimum and maximum. The
                                                // midpoint must itself lie inside that volume.
                                                topZ = baseVolume.GetMaxZ();
                                                bottomZ = baseVolume.GetMinZ();
                                                if (!baseVolume.IsInside(newPointX, newPointY, (topZ + bottomZ) / 2.0))
                                                {
                                                    // This continue leaves the current cell inside the y
                                                    // loop. It skips the point and also the
                                                    // ProgressMover call for this cell.
                                                    continue;
                                                }
                                            }
                                        }
                                        else if (plugin.Method == DefinitionMethod.ElevationSurfaces)
                                        {
                                            ISurface topSurface = this.GetTopSurface(plugin);
                                            ISurface btmSurface = this.GetBottomSurface(plugin);
                                            
                                            bottomZ = btmSurface.GetValue(newPointX, newPointY);
                                            topZ = topSurface.GetValue(newPointX, newPointY);
                                        }
                                        
                                        double topmidZ = (topZ + bottomZ) / 2.0;
                                        PointData point = new PointData(newPointX, newPointY, topmidZ);
                                        point.Id = Guid.NewGuid();
                                        point.Caption = "point(" + newPointX.ToString() + ", " + newPointY.ToString() + ")";                                        
                                        // Points made here go only into the result. The grid is
                                        // walked once and cells do not overlap, so no later cell
                                        // would look for them.
                                        listData.Add(point);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.LogException(ex, "Error generating Pilot Points using gap infilling: ");
                            }
                            ProgressMover();
                        }
                    }
                }

                // When no cell needed a point, control falls through to the final return null. The
                // caller sees the same result as after an error.
                if (listData.Count > 0)
                {
                    // The caption is the zone's caption with a localized suffix appended. Each
                    // call gets a new Id.
                    PilotPointPlugin pilotPointPlugin = new PilotPointPlugin { Id = Guid.NewGuid(), Caption = m_propertyZone.Caption + AquaModResourceManager.Instance().GetString("GapInfillingGenerated") };
                    // Settings are initialized before the points are added, and the plugin then
                    // receives the whole generated list in one call.
                    pilotPointPlugin.InitializeSettings();
                    pilotPointPlugin.Add(listData);
                    return pilotPointPlugin;
                }
             }
            catch (Exception ex)
            {
                // Errors outside the per-cell handling end generation. The user sees a message
                // naming the zone, and the method returns null.
                Util.ShowErrorMsg(string.Format(AquaModResourceManager.Instance().GetString("PilotPointsGenerationError_PPGenerationException"), m_propertyZone.Caption));
                Logger.LogException(ex, "Error generating Pilot Points using gap infilling for Zone " + m_propertyZone.Caption);
            }
            
            // Reached when no points were generated or after an error was reported.
            return null;
        }

		/// <summary>
		/// Setting this to a non-null form makes ProgressMover broadcast percentages. The getter
		/// always returns null rather than the stored form.
		/// </summary>
		public object FeedBackReceiver
		{
			get
			{
				return null;
			}
			set
			{
				m_parentForm = value;
			}
		}

		/// <summary>
		/// Picks the top surface from the given structural zones in two passes. The first pass
		/// rejects any Guid.Empty before a single zone is loaded.
		/// </summary>
		private ISurface GetTopSurface(List<Guid> structZones)
		{
			ISurface topSurface = null;

			foreach (Guid id in structZones)
			{
				if (id == Guid.Empty)
				{
					throw new System.ArgumentException("structZones cannot contain Guid.Empty");
				}
			}

			foreach (Guid id in structZones)
			{
				var structZonePlugin = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(id);
				if (topSurface == null)
				{
					topSurface = structZonePlugin.TopSurface;
				}
				else
				{
					try
					{
						// The candidate is compared with the current choice at the centre of the
						// candidate's own extent. Example: if the candidate reads 35 there and the
						// current surface reads 30, the candidate replaces it.
						double x = (structZonePlugin.TopSurface.GetMinX() + structZonePlugin.TopSurface.GetMaxX()) / 2.0;
						double y = (structZonePlugin.TopSurface.GetMinY() + structZonePlugin.TopSurface.GetMaxY()) / 2.0;

						if (structZonePlugin.TopSurface.GetValue(x, y) > topSurface.GetValue(x, y))
						{
							topSurface = structZonePlugin.TopSurface;
						}
					}
					catch (Exception ex)
					{
						Logger.LogException(ex);
					}
				}
			}

			return topSurface;
		}

		/// <summary>
		/// Chooses among the zone's structural zones the top surface that lies highest, testing
		/// each candidate at its own extent centre against the current choice. StructZones must not
		/// be null, since it is enumerated directly. An empty list returns null. A comparison that
		/// throws is logged, and the current choice is kept.
		/// </summary>
		private ISurface GetTopSurface(PropertyZonePlugin propertyZonePlugin)
		{
			ISurface topSurface = null;

			foreach (Guid id in propertyZonePlugin.StructZones)
			{
                var structZonePlugin = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(id);
				if (topSurface == null)
				{
					topSurface = structZonePlugin.TopSurface;
				}
				else
				{
					try
					{
						double x = (structZonePlugin.TopSurface.GetMinX() + structZonePlugin.TopSurface.GetMaxX()) / 2.0;
						double y = (structZonePlugin.TopSurface.GetMinY() + structZonePlugin.TopSurface.GetMaxY()) / 2.0;

						if (structZonePlugin.TopSurface.GetValue(x, y) > topSurface.GetValue(x, y))
						{
							topSurface = structZonePlugin.TopSurface;
						}
					}
					catch (Exception ex)
					{
						Logger.LogException(ex);
					}
				}
			}

			return topSurface;
		}

		/// <summary>
		/// Mirrors GetTopSurface, keeping the bottom surface that reads lowest at each candidate's
		/// extent centre. Example: a candidate reading 5 replaces a current surface reading 12
		/// there. An empty list returns null, and StructZones must not be null.
		/// </summary>
		private ISurface GetBottomSurface(PropertyZonePlugin propertyZonePlugin)
		{
			ISurface bottomSurface = null;
			
			foreach (Guid id in propertyZonePlugin.StructZones)
			{
				var structZonePlugin = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(id);
				if (bottomSurface == null)
				{
					bottomSurface = structZonePlugin.BottomSurface;
				}
				else
				{
					try
					{
						double x = (structZonePlugin.BottomSurface.GetMinX() + structZonePlugin.BottomSurface.GetMaxX()) / 2.0;
						double y = (structZonePlugin.BottomSurface.GetMinY() + structZonePlugin.BottomSurface.GetMaxY()) / 2.0;

						if (structZonePlugin.BottomSurface.GetValue(x, y) < bottomSurface.GetValue(x, y))
						{
							bottomSurface = structZonePlugin.BottomSurface;
						}
					}
					catch (Exception ex)
					{
						Logger.LogException(ex);
					}
				}
			}

			return bottomSurface;
		}

		/// <summary>
		/// The same lowest-bottom selection as the overload above, taking the zone identifiers
		/// directly. A null list is rejected up front with a NullReferenceException.
		/// </summary>
		private ISurface GetBottomSurface(List<Guid> structZones)
		{
			if (structZones == null)
			{
				throw new NullReferenceException("List of StructZones cannot be NULL");
			}

			ISurface bottomSurface = null;

			foreach (Guid id in structZones)
			{
                var structZonePlugin = (StructuralZonePlugin)Container.GetService<IPluginManager>().GetObjectById(id);
				if (bottomSurface == null)
				{
					bottomSurface = structZonePlugin.BottomSurface;
				}
				else
				{
					try
					{
						double x =  (structZonePlugin.BottomSurface.GetMinX() + structZonePlugin.BottomSurface.GetMaxX()) / 2.0;
						double y = (structZonePlugin.BottomSurface.GetMinY() + structZonePlugin.BottomSurface.GetMaxY()) / 2.0;

						if (structZonePlugin.BottomSurface.GetValue(x, y) < bottomSurface.GetValue(x, y))
						{
							bottomSurface = structZonePlugin.BottomSurface;
						}
					}
					catch (Exception ex)
					{
						Logger.LogException(ex);
					}
				}
			}

			return bottomSurface;
		}

		/*Get the points inside of the grid, then the full grid will be prepared for the gap infilling method*/
		private IPoints PointsInsideOfGrid(double maxX, double minX, double maxY, double minY)
		{
			//OK, let's generate a new list
			IPoints points = m_pilotPoints;
			// A new list is built here, so this filtering never removes anything from the list the
			// caller passed in.
			PointListData data = new PointListData();

			for (int i = 0; i < points.Count; i++)
			{
				IPoint point = points.GetPoint(i);
				// The bounds are inclusive on all four sides, while grid cells are half-open. A
				// point exactly on maxX is kept, but it is only found by a cell when the last cell
				// reaches past maxX.
				if (point.X >= minX
					&& point.X <= maxX
					&& point.Y >= minY
					&& point.Y <= maxY)
				{
					data.Add(point);
				}
			}
			// This replaces m_pilotPoints, so only points inside the bounding box can ever mark a
			// cell as covered.
			return data;
		}
	}
}

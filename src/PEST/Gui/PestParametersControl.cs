/*
 * Provides a wizard page where the user picks which PEST parameters are optimized and, for each
 * parameter, which zones and pilot points take part in optimization and appear in an embedded 3D
 * view. Initialize builds the controls once, creates a fresh viewer each time, and fills the
 * checked list from the parameter collection. Selecting a parameter rebinds both grids to that
 * parameter's zones and pilot points, and redraws the 3D objects whose UsedInView is set. Checking
 * a parameter sets UsedInOpt on every row of the bound grids. Toggling a row's optimization cell
 * checks the parameter, or unchecks it once no zone or pilot point remains in use. m_selected
 * decides whether list check changes are kept, and m_programChecker marks checks made by the code
 * so that the row update is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone.EventBroker;
using Velroren.Welnenex.AquaMod.Graphics3D;
using Velroren.Welnenex.AquaMod.Infrastructure;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using WH.Common;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{

    public class PestParametersControl : WizardStateControl
    {
        /// <summary>
        /// Host for the 3D viewer; SetViewer replaces it on every Initialize.
        /// </summary>
        View3dControl m_viewControl;
        /// <summary>
        /// Maps each zone currently drawn to the Guid returned by m_viewControl.Add, so the
        /// handlers can later remove exactly that object.
        /// </summary>
        Dictionary<IPestZone, Guid> m_zones3DGuids;
        /// <summary>
        /// Keyed by the pilot point's Plugin rather than by grid row, so rows sharing one plugin
        /// share one drawn object.
        /// </summary>
        Dictionary<IPilotPoint, Guid> m_ppoints3DGuids;
        PestParamCollectionPlugin m_pestParameters;
        /// <summary>
        /// Guards InitializeComponent so the child controls are built only on the first Initialize.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// While false, ItemCheck restores the previous check state, so list clicks are ignored
        /// until a parameter has been selected.
        /// </summary>
        private bool m_selected;
        /// <summary>
        /// Set only around SetItemChecked and SetItemCheckState calls made by the grid handlers, so
        /// ItemCheck updates IsForPEST without setting UsedInOpt on every row.
        /// </summary>
        private bool m_programChecker;
        private System.ComponentModel.IContainer components;
        private CheckedListBox chkListBoxParameters;
        private DataGridView grdZonePestEdit;
        private DataGridView grdPilotPointPestEdit;
        Portal.Infrastructure.Layout.UI.DisposingPanel pnlView3D;
        /// <summary>
        /// Column Names such as ZoneOptimization and PPView are the keys the handlers use in
        /// Columns[...] lookups, so renaming one breaks those handlers.
        /// </summary>
        private DataGridViewCheckBoxColumn ZoneOptimization;
        private DataGridViewCheckBoxColumn ZoneView;
        private DataGridViewTextBoxColumn ZoneName;
        private DataGridViewCheckBoxColumn PPOptimization;
        private DataGridViewCheckBoxColumn PPView;
        private DataGridViewTextBoxColumn PPGroup;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn2;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn3;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn4;
        private Portal.Infrastructure.Layout.UI.DisposingSplitContainer splitContainer1;
        private Portal.Infrastructure.Layout.UI.DisposingSplitContainer splitContainer2;
        private Portal.Infrastructure.Layout.UI.DisposingSplitContainer splitContainer3;

        /// <summary>
        /// The cast throws InvalidCastException if the model is not a PestParamCollectionPlugin.
        /// </summary>
        public PestParametersControl(IModel pestParameters)
        {
            m_pestParameters = (PestParamCollectionPlugin)pestParameters;
            m_initialized = false;
        }
        

        public PestParametersControl()
        {
        }

        /// <summary>
        /// Can run more than once with Deinitialize in between; only the control construction is
        /// skipped on later calls.
        /// </summary>
        public override void Initialize()
        {
            if (!m_initialized)
            {
                InitializeComponent();
            }

            m_initialized = true;
            // Kept true while the list is being filled so any ItemCheck raised during loading is
            // not reverted.
            m_selected = true;
            base.Initialize();

            // Replaces the designer header texts with localized strings; the columns exist only
            // after InitializeComponent.
            this.PPOptimization.HeaderText= Velroren.Welnenex.AquaMod.I18n.AquaModResourceManager.Instance().GetString("PestOptimization");
            this.PPView.HeaderText = Velroren.Welnenex.AquaMod.I18n.AquaModResourceManager.Instance().GetString("PestView");
            this.PPGroup.HeaderText = Velroren.Welnenex.AquaMod.I18n.AquaModResourceManager.Instance().GetString("PestGroup");
            this.ZoneName.HeaderText = Velroren.Welnenex.AquaMod.I18n.AquaModResourceManager.Instance().GetString("PestZone");
            this.ZoneOptimization.HeaderText = Velroren.Welnenex.AquaMod.I18n.AquaModResourceManager.Instance().GetString("PestOptimization");
            this.ZoneView.HeaderText = Velroren.Welnenex.AquaMod.I18n.AquaModResourceManager.Instance().GetString("PestView");
            SetViewer();
            // New dictionaries each time, since the earlier Guids referred to the viewer that
            // SetViewer has just removed from the panel.
            m_zones3DGuids = new Dictionary<IPestZone, Guid>();
            m_ppoints3DGuids = new Dictionary<IPilotPoint, Guid>();
            // Must follow SetViewer, because m_viewControl is created there.
            Portal.Infrastructure.Interface.Container.GetService<IPluginManager>().CurrentView = m_viewControl.Viewer;

            for (int i = 0; i < m_pestParameters.Count; i++)
            {
                // The cast sits outside the try, so an item that is not an IPestParameter throws
                // out of Initialize instead of being logged.
                IPestParameter pestParam = (IPestParameter)m_pestParameters.GetObjectByIndex(i);
                try
                {
                    // Each item starts checked exactly when its parameter's IsForPEST is true; an
                    // item that fails to add is logged and skipped.
                    chkListBoxParameters.Items.Add(pestParam, pestParam.IsForPEST);
                }
                catch (Exception ex)
                {
                    WH.Common.Logger.LogException(ex);
                }
            }
            chkListBoxParameters.Refresh();

            object args = 1;
            // Raises ResetView to broker subscribers, with a boxed int as the data.
            EventHelper.Fire<object>(ResetView, this, args);
            // From here on, check clicks are reverted until SelectedIndexChanged sees a non-null
            // selection.
            m_selected = false;
        }
        /// <summary>
        /// Leaves the list empty and both grids unbound; the grid handlers and ItemCheck then find
        /// null DataSources until a parameter is selected again.
        /// </summary>
        public override void Deinitialize()
        {
            base.Deinitialize();
            chkListBoxParameters.Items.Clear();
            grdPilotPointPestEdit.DataSource = null;
            grdZonePestEdit.DataSource = null;
            m_selected = false;
        }


        /// <summary>
        /// Builds a new viewer control on every call and clears the panel first, so only one viewer
        /// is ever hosted.
        /// </summary>
        private void SetViewer()
        {
            m_viewControl = new View3dControl();
            View3D viewer = new View3D();
            this.m_viewControl.Viewer = viewer;
            this.m_viewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlView3D.Controls.Clear();
            this.pnlView3D.Controls.Add(m_viewControl);
        }

        /// <summary>
        /// Rebuilds the whole right side for the chosen parameter: clears every drawn object,
        /// rebinds both grids, then redraws only rows marked UsedInView.
        /// </summary>
        private void chkListBoxParameters_SelectedIndexChanged(object sender, EventArgs e)
        {
            IPestParameter selectedObject = (IPestParameter)this.chkListBoxParameters.SelectedItem;

            // SelectedItem is null when nothing is selected, for example after the list is
            // cleared; then nothing changes.
            if (selectedObject != null)
            {
            // Unlocks ItemCheck so the user can now change parameter checks.
            m_selected = true;
            foreach (Guid guid in m_ppoints3DGuids.Values)
            {
                m_viewControl.Remove(guid);
            }
            foreach (Guid guid in m_zones3DGuids.Values)
            {
                m_viewControl.Remove(guid);
            }
            m_zones3DGuids.Clear();
            m_ppoints3DGuids.Clear();
            List<IPestZone> zones = selectedObject.Zones();
            List<ParametersPilotPoint> pilotPoints = ((PestParameterPlugin)selectedObject).PestParametersPilotPoints;
            List<PestZonePlugin> input = new List<PestZonePlugin>();

            // Names unnamed zones by position, counting every zone, so with zones A, null, null
            // the unnamed ones become zone2 and zone3.
            int zoneCount = 1;
            foreach (IPestZone zone in zones)
            { 
                if (zone.Caption == null)
                    zone.Caption = "zone" + zoneCount.ToString();
                input.Add((PestZonePlugin)zone);
                zoneCount++;
            }
            
            // Bound to plain lists of the model objects, so ItemCheck calls Refresh after changing
            // their values.
            grdZonePestEdit.DataSource = input;
            grdPilotPointPestEdit.DataSource = pilotPoints;
            // The optimization columns are editable only while the parameter itself is marked
            // IsForPEST.
            if (selectedObject.IsForPEST)
                {
                    grdZonePestEdit.Columns["ZoneOptimization"].ReadOnly = false;
                    grdPilotPointPestEdit.Columns["PPOptimization"].ReadOnly = false;
                }
                else
                {
                    grdZonePestEdit.Columns["ZoneOptimization"].ReadOnly = true;
                    grdPilotPointPestEdit.Columns["PPOptimization"].ReadOnly = true;
                }

                
                
                foreach (IPestZone pestZone in zones)
            {
                if (pestZone.UsedInView)
                {
                    // The object drawn is the property zone looked up by PropertyZoneId through
                    // the plugin manager, not the PEST zone itself.
                    object zone = ((IModel)Portal.Infrastructure.Interface.Container.GetService<IPluginManager>()).GetObjectById(pestZone.PropertyZoneId);
                    m_zones3DGuids.Add(pestZone, m_viewControl.Add(zone));
                }
            }
            foreach (ParametersPilotPoint parameterPilotPoint in pilotPoints)
            {
                // As in the grid's handler, a plugin listed twice is shown once.
                if (parameterPilotPoint.UsedInView && !m_ppoints3DGuids.ContainsKey(parameterPilotPoint.Plugin))
                {
                    m_ppoints3DGuids.Add(parameterPilotPoint.Plugin, m_viewControl.Add(parameterPilotPoint.Plugin));
                }
            }
            }
        }
        /// <summary>
        /// Keeps the parameter's IsForPEST in step with its check box and, for user clicks, sets
        /// UsedInOpt to the same value on every row of both grids.
        /// </summary>
        private void chkListBoxParameters_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // When false, the else branch sets NewValue back to CurrentValue, cancelling the
            // change.
            if (m_selected == true)
            {
                // Only the Unchecked and Checked transitions are handled; Indeterminate changes
                // are accepted without updating the model.
                if (e.CurrentValue == CheckState.Unchecked && e.NewValue == CheckState.Checked)
                {
                    try
                    {
                        ((IPestParameter)this.chkListBoxParameters.Items[e.Index]).IsForPEST = true;
                        // Skipped when a grid handler changed the check, because then only one row
                        // changed and the others must keep their values.
                        if (!m_programChecker)
                        {
                            // These are the lists bound in SelectedIndexChanged; they are null
                            // before a selection is made and after Deinitialize.
                            List<PestZonePlugin> zones = (List<PestZonePlugin>)grdZonePestEdit.DataSource;
                            List<ParametersPilotPoint> pPoints = (List<ParametersPilotPoint>)grdPilotPointPestEdit.DataSource;
                            if (zones != null)
                            {
                                foreach (PestZonePlugin zone in zones)
                                {
                                    zone.UsedInOpt = true;
                                }
                                // Refresh makes the grid show the values changed directly on the
                                // bound objects.
                                grdZonePestEdit.Refresh();
                            }
                            if (pPoints != null)
                            {
                                foreach (ParametersPilotPoint pPoint in pPoints)
                                {
                                    pPoint.UsedInOpt = true;
                                }
                                grdPilotPointPestEdit.Refresh();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WH.Common.Logger.LogException(ex);
                    }
                    
                }
                else if (e.CurrentValue == CheckState.Checked && e.NewValue == CheckState.Unchecked)
                {
                    try
                    {
                        ((IPestParameter)this.chkListBoxParameters.Items[e.Index]).IsForPEST = false;
                        if (!m_programChecker)
                        {
                            List<PestZonePlugin> zones = (List<PestZonePlugin>)grdZonePestEdit.DataSource;
                            List<ParametersPilotPoint> pPoints = (List<ParametersPilotPoint>)grdPilotPointPestEdit.DataSource;
                            if (zones != null)
                            {
                                foreach (PestZonePlugin zone in zones)
                                {
                                    zone.UsedInOpt = false;
                                }
                                grdZonePestEdit.Refresh();
                            }
                            if (pPoints != null)
                            {
                                foreach (ParametersPilotPoint pPoint in pPoints)
                                {
                                    pPoint.UsedInOpt = false;
                                }
                                grdPilotPointPestEdit.Refresh();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WH.Common.Logger.LogException(ex);
                    }
                }
            }
            else
            {
                e.NewValue = e.CurrentValue;
            }
        }

        /// <summary>
        /// Handles the zone grid's two check-box columns: view adds or removes the zone in 3D, and
        /// optimization toggles UsedInOpt and keeps the parameter's check in step.
        /// </summary>
        private void grdZonePestEdit_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, which has no bound zone.
            if (e.RowIndex >= 0)
            {
                if (grdZonePestEdit.Rows.Count > 0)
                {
                    IPestZone pestZone = (IPestZone)grdZonePestEdit.Rows[e.RowIndex].DataBoundItem;

                    if (e.ColumnIndex == grdZonePestEdit.Columns["ZoneView"].Index)
                    {
                        // EditingCellFormattedValue already holds the value shown after this
                        // click, before it is committed to the bound UsedInView.
                        if ((bool)((DataGridViewCheckBoxCell)(grdZonePestEdit.Rows[e.RowIndex].Cells[e.ColumnIndex])).EditingCellFormattedValue)
                        {
                            pestZone.UsedInView = true;
                            // The ContainsKey check stops a second Add for a zone that is already
                            // drawn.
                            if (!m_zones3DGuids.ContainsKey(pestZone))
                            {
                                try
                                {
                                    object zone = ((IModel)Portal.Infrastructure.Interface.Container.GetService<IPluginManager>()).GetObjectById(pestZone.PropertyZoneId);
                                    m_zones3DGuids.Add(pestZone, m_viewControl.Add(zone));
                                }
                                catch (Exception ex)
                                {
                                    WH.Common.Logger.LogException(ex);
                                }

                            }
                        }
                        else
                        {
                            pestZone.UsedInView = false;
                            if (m_zones3DGuids.ContainsKey(pestZone))
                            {
                                // Removes the Guid from the viewer first, then drops it from the
                                // dictionary.
                                m_viewControl.Remove(m_zones3DGuids[pestZone]);
                                m_zones3DGuids.Remove(pestZone);
                            }
                        }
                    }
                    else if (e.ColumnIndex == grdZonePestEdit.Columns["ZoneOptimization"].Index)
                    {
                        DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)grdZonePestEdit.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        // The new state is taken from the model's UsedInOpt rather than the cell,
                        // and the cell is then set to match.
                        if (pestZone.UsedInOpt)
                        {
                            cell.EditingCellFormattedValue = false;
                            pestZone.UsedInOpt = false;
                            bool usedInOpt = false;
                            // With a single row, the zone just cleared is the only zone, so the
                            // zone scan is skipped.
                            if(grdZonePestEdit.Rows.Count>1)
                            {
                                foreach (DataGridViewRow row in grdZonePestEdit.Rows)
                                {
                                    if (((IPestZone)row.DataBoundItem).UsedInOpt)
                                    {
                                        usedInOpt = true;
                                        break;
                                    }
                                }
                            }
                            // If no zone remains in use, the pilot points are checked as well; for
                            // example, with two zones and one pilot point where only this zone was
                            // in use, both scans find nothing and the parameter is unchecked.
                            if (!usedInOpt)
                            {
                                if (grdPilotPointPestEdit.Rows.Count > 0)
                                {
                                    foreach (DataGridViewRow row in grdPilotPointPestEdit.Rows)
                                    {
                                        if (((ParametersPilotPoint)row.DataBoundItem).UsedInOpt)
                                        {
                                            usedInOpt = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!usedInOpt)
                            {
                                IPestParameter selectedObject = (IPestParameter)this.chkListBoxParameters.SelectedItem;
                                if (selectedObject != null)
                                {
                                    if (selectedObject.IsForPEST)
                                    {
                                        selectedObject.IsForPEST = false;
                                        // m_programChecker is set around the call so ItemCheck
                                        // only records the new state and leaves the other rows as
                                        // they are.
                                        m_programChecker = true;
                                        chkListBoxParameters.SetItemCheckState(chkListBoxParameters.SelectedIndex, CheckState.Unchecked);
                                        m_programChecker = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Turning a zone on checks its parameter if it was not already marked
                            // for PEST.
                            IPestParameter selectedObject = (IPestParameter)this.chkListBoxParameters.SelectedItem;
                            cell.EditingCellFormattedValue = true;
                            pestZone.UsedInOpt = true;
                            if (selectedObject != null)
                            {
                                if (!selectedObject.IsForPEST)
                                {
                                    selectedObject.IsForPEST = true;
                                    m_programChecker = true;
                                    chkListBoxParameters.SetItemChecked(chkListBoxParameters.SelectedIndex, true);
                                    m_programChecker = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same logic as the zone grid handler, with pilot points scanned first and zones second
        /// when deciding whether the parameter stays checked.
        /// </summary>
        private void grdPilotPointPestEdit_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                if (grdPilotPointPestEdit.Rows.Count > 0)
                {
                    ParametersPilotPoint PilotPoint = (ParametersPilotPoint)grdPilotPointPestEdit.Rows[e.RowIndex].DataBoundItem;

                    if (e.ColumnIndex == grdPilotPointPestEdit.Columns["PPView"].Index)
                    {
                        if ((bool)((DataGridViewCheckBoxCell)(grdPilotPointPestEdit.Rows[e.RowIndex].Cells[e.ColumnIndex])).EditingCellFormattedValue)
                        {
                            PilotPoint.UsedInView = true;
                            // Keyed by Plugin, so clearing view on any row that shares the plugin
                            // removes the drawn object for all of them.
                            if (!m_ppoints3DGuids.ContainsKey(PilotPoint.Plugin))
                            {
                                m_ppoints3DGuids.Add(PilotPoint.Plugin, m_viewControl.Add(PilotPoint.Plugin));
                                // Invalidate asks the viewer to repaint so the newly added point
                                // appears.
                                m_viewControl.Invalidate();
                            }
                        }
                        else
                        {
                            PilotPoint.UsedInView = false;
                            if (m_ppoints3DGuids.ContainsKey(PilotPoint.Plugin))
                            {
                                m_viewControl.Remove(m_ppoints3DGuids[PilotPoint.Plugin]);
                                m_ppoints3DGuids.Remove(PilotPoint.Plugin);
                            }
                        }
                    }
                    else if (e.ColumnIndex == grdPilotPointPestEdit.Columns["PPOptimization"].Index)
                    {
                        DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)grdPilotPointPestEdit.Rows[e.RowIndex].Cells[e.ColumnIndex];
                        // As in the zone handler, the toggle is driven by the model's UsedInOpt,
                        // not by the clicked cell.
                        if (!PilotPoint.UsedInOpt)
                        {
                            cell.EditingCellFormattedValue = true;
                            PilotPoint.UsedInOpt = true;
                            IPestParameter selectedObject = (IPestParameter)this.chkListBoxParameters.SelectedItem;
                            if (selectedObject != null)
                            {
                                if (!selectedObject.IsForPEST)
                                {
                                    selectedObject.IsForPEST = true;
                                    m_programChecker = true;
                                    chkListBoxParameters.SetItemChecked(chkListBoxParameters.SelectedIndex, true);
                                    m_programChecker = false;
                                }
                            }
                        }
                        else
                        {
                            cell.EditingCellFormattedValue = false;
                            PilotPoint.UsedInOpt = false;
                            bool usedInOpt = false;
                            // One row means the point just cleared was the only pilot point, so
                            // the scan is skipped.
                            if (grdPilotPointPestEdit.Rows.Count > 1)
                            {
                                foreach (DataGridViewRow row in grdPilotPointPestEdit.Rows)
                                {
                                    if (((ParametersPilotPoint)row.DataBoundItem).UsedInOpt)
                                    {
                                        usedInOpt = true;
                                        break;
                                    }
                                }
                            }
                            // Falls back to the zone rows; only when neither grid has a row in use
                            // is the parameter unchecked.
                            if (!usedInOpt)
                            {
                                if (grdZonePestEdit.Rows.Count > 0)
                                {
                                    foreach (DataGridViewRow row in grdZonePestEdit.Rows)
                                    {
                                        if (((IPestZone)row.DataBoundItem).UsedInOpt)
                                        {
                                            usedInOpt = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!usedInOpt)
                            {
                                IPestParameter selectedObject = (IPestParameter)this.chkListBoxParameters.SelectedItem;
                                if (selectedObject != null)
                                {
                                    if (selectedObject.IsForPEST)
                                    {
                                        selectedObject.IsForPEST = false;
                                        m_programChecker = true;
                                        chkListBoxParameters.SetItemCheckState(chkListBoxParameters.SelectedIndex, CheckState.Unchecked);
                                        m_programChecker = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disposing splitContainer1 also disposes the controls nested inside it, including the
        /// list, both grids and the 3D panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The controls exist only once Initialize has run.
                if (splitContainer1 != null)
                    splitContainer1.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Published under the broker name ResetView; Initialize raises it through
        /// EventHelper.Fire.
        /// </summary>
        [EventAttribute("ResetView")]
        public event EventHandler<DataEventArgs<object>> ResetView;

        /// <summary>
        /// Lays out three nested split containers: the outer one holds the parameter list, zone
        /// grid and pilot-point grid on the left and the 3D panel on the right. AutoGenerateColumns
        /// is off, so each grid shows only its three declared columns, bound by DataPropertyName to
        /// UsedInOpt, UsedInView and Caption. The header texts set here are replaced by localized
        /// strings in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkListBoxParameters = new System.Windows.Forms.CheckedListBox();
            this.grdZonePestEdit = new System.Windows.Forms.DataGridView();
            this.ZoneOptimization = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ZoneView = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ZoneName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.grdPilotPointPestEdit = new System.Windows.Forms.DataGridView();
            this.PPOptimization = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.PPView = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.PPGroup = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlView3D = new Portal.Infrastructure.Layout.UI.DisposingPanel();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewCheckBoxColumn4 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.splitContainer1 = new Portal.Infrastructure.Layout.UI.DisposingSplitContainer();
            this.splitContainer2 = new Portal.Infrastructure.Layout.UI.DisposingSplitContainer();
            this.splitContainer3 = new Portal.Infrastructure.Layout.UI.DisposingSplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.grdZonePestEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPilotPointPestEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkListBoxParameters
            // 
            this.chkListBoxParameters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkListBoxParameters.FormattingEnabled = true;
            this.chkListBoxParameters.Location = new System.Drawing.Point(0, 0);
            this.chkListBoxParameters.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.chkListBoxParameters.Name = "chkListBoxParameters";
            this.chkListBoxParameters.Size = new System.Drawing.Size(116, 722);
            this.chkListBoxParameters.TabIndex = 0;
            this.chkListBoxParameters.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chkListBoxParameters_ItemCheck);
            this.chkListBoxParameters.SelectedIndexChanged += new System.EventHandler(this.chkListBoxParameters_SelectedIndexChanged);
            // 
            // grdZonePestEdit
            // 
            this.grdZonePestEdit.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.grdZonePestEdit.AllowUserToAddRows = false;
            this.grdZonePestEdit.AllowUserToDeleteRows = false;
            this.grdZonePestEdit.AllowUserToResizeRows = false;
            this.grdZonePestEdit.AutoGenerateColumns = false;
            this.grdZonePestEdit.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdZonePestEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.grdZonePestEdit.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ZoneOptimization,
            this.ZoneView,
            this.ZoneName});
            this.grdZonePestEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdZonePestEdit.Location = new System.Drawing.Point(0, 0);
            this.grdZonePestEdit.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.grdZonePestEdit.MultiSelect = false;
            this.grdZonePestEdit.Name = "grdZonePestEdit";
            this.grdZonePestEdit.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.grdZonePestEdit.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Sunken;
            this.grdZonePestEdit.RowHeadersVisible = false;
            this.grdZonePestEdit.RowTemplate.Height = 24;
            this.grdZonePestEdit.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.grdZonePestEdit.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.grdZonePestEdit.Size = new System.Drawing.Size(306, 722);
            this.grdZonePestEdit.TabIndex = 1;
            this.grdZonePestEdit.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdZonePestEdit_CellContentClick);
            // 
            // ZoneOptimization
            // 
            this.ZoneOptimization.DataPropertyName = "UsedInOpt";
            this.ZoneOptimization.FillWeight = 90F;
            this.ZoneOptimization.HeaderText = "PestOptimization";
            this.ZoneOptimization.Name = "ZoneOptimization";
            // 
            // ZoneView
            // 
            this.ZoneView.DataPropertyName = "UsedInView";
            this.ZoneView.FillWeight = 60F;
            this.ZoneView.HeaderText = "PestView";
            this.ZoneView.Name = "ZoneView";
            // 
            // ZoneName
            // 
            this.ZoneName.DataPropertyName = "Caption";
            this.ZoneName.FillWeight = 80F;
            this.ZoneName.HeaderText = "PestZone";
            this.ZoneName.Name = "ZoneName";
            // 
            // grdPilotPointPestEdit
            // 
            this.grdPilotPointPestEdit.AllowUserToAddRows = false;
            this.grdPilotPointPestEdit.AllowUserToDeleteRows = false;
            this.grdPilotPointPestEdit.AllowUserToResizeRows = false;
            this.grdPilotPointPestEdit.AutoGenerateColumns = false;
            this.grdPilotPointPestEdit.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.grdPilotPointPestEdit.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdPilotPointPestEdit.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PPOptimization,
            this.PPView,
            this.PPGroup});
            this.grdPilotPointPestEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grdPilotPointPestEdit.Location = new System.Drawing.Point(0, 0);
            this.grdPilotPointPestEdit.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.grdPilotPointPestEdit.MultiSelect = false;
            this.grdPilotPointPestEdit.Name = "grdPilotPointPestEdit";
            this.grdPilotPointPestEdit.RowHeadersVisible = false;
            this.grdPilotPointPestEdit.RowTemplate.Height = 24;
            this.grdPilotPointPestEdit.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.grdPilotPointPestEdit.Size = new System.Drawing.Size(367, 722);
            this.grdPilotPointPestEdit.TabIndex = 2;
            this.grdPilotPointPestEdit.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.grdPilotPointPestEdit_CellContentClick);
            // 
            // PPOptimization
            // 
            this.PPOptimization.DataPropertyName = "UsedInOpt";
            this.PPOptimization.FillWeight = 90F;
            this.PPOptimization.HeaderText = "PestOptimization";
            this.PPOptimization.Name = "PPOptimization";
            // 
            // PPView
            // 
            this.PPView.DataPropertyName = "UsedInView";
            this.PPView.FillWeight = 60F;
            this.PPView.HeaderText = "PestView";
            this.PPView.Name = "PPView";
            // 
            // PPGroup
            // 
            this.PPGroup.DataPropertyName = "Caption";
            this.PPGroup.FillWeight = 80F;
            this.PPGroup.HeaderText = "PestGroup";
            this.PPGroup.Name = "PPGroup";
            this.PPGroup.ReadOnly = true;
            // 
            // pnlView3D
            // 
            this.pnlView3D.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlView3D.Location = new System.Drawing.Point(0, 0);
            this.pnlView3D.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pnlView3D.Name = "pnlView3D";
            this.pnlView3D.Size = new System.Drawing.Size(526, 722);
            this.pnlView3D.TabIndex = 3;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "UsedInOpt";
            this.dataGridViewCheckBoxColumn1.FillWeight = 90F;
            this.dataGridViewCheckBoxColumn1.HeaderText = "PestOptimization";
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.Width = 90;
            // 
            // dataGridViewCheckBoxColumn2
            // 
            this.dataGridViewCheckBoxColumn2.DataPropertyName = "UsedInView";
            this.dataGridViewCheckBoxColumn2.FillWeight = 60F;
            this.dataGridViewCheckBoxColumn2.HeaderText = "PestView";
            this.dataGridViewCheckBoxColumn2.Name = "dataGridViewCheckBoxColumn2";
            this.dataGridViewCheckBoxColumn2.Width = 60;
            // 
            // dataGridViewCheckBoxColumn3
            // 
            this.dataGridViewCheckBoxColumn3.DataPropertyName = "UsedInOpt";
            this.dataGridViewCheckBoxColumn3.FillWeight = 90F;
            this.dataGridViewCheckBoxColumn3.HeaderText = "PestOptimization";
            this.dataGridViewCheckBoxColumn3.Name = "dataGridViewCheckBoxColumn3";
            this.dataGridViewCheckBoxColumn3.Width = 90;
            // 
            // dataGridViewCheckBoxColumn4
            // 
            this.dataGridViewCheckBoxColumn4.DataPropertyName = "UsedInView";
            this.dataGridViewCheckBoxColumn4.FillWeight = 60F;
            this.dataGridViewCheckBoxColumn4.HeaderText = "PestView";
            this.dataGridViewCheckBoxColumn4.Name = "dataGridViewCheckBoxColumn4";
            this.dataGridViewCheckBoxColumn4.Width = 60;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.pnlView3D);
            this.splitContainer1.Size = new System.Drawing.Size(1327, 722);
            this.splitContainer1.SplitterDistance = 797;
            this.splitContainer1.TabIndex = 5;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.chkListBoxParameters);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(797, 722);
            this.splitContainer2.SplitterDistance = 116;
            this.splitContainer2.TabIndex = 5;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.grdZonePestEdit);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.grdPilotPointPestEdit);
            this.splitContainer3.Size = new System.Drawing.Size(677, 722);
            this.splitContainer3.SplitterDistance = 306;
            this.splitContainer3.TabIndex = 0;
            // 
            // PestParametersControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(941, 404);
            this.Controls.Add(this.splitContainer1);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "PestParametersControl";
            this.Size = new System.Drawing.Size(1327, 722);
            ((System.ComponentModel.ISupportInitialize)(this.grdZonePestEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdPilotPointPestEdit)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}

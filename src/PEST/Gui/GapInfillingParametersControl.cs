/*
 * Runs a wizard step that previews pilot points in an embedded 3D view and then stores them, by
 * gap infilling or by triangulation depending on m_settings["InfillingOption"], the value
 * GeneratePPDefineTypeControl saves. Initialize builds a fresh viewer, draws the parameter's
 * existing pilot points and lists its zones unchecked; checking a zone draws it and unchecking
 * removes it, through handles kept in m_zones3DGuids. The preview button removes every drawn pilot
 * point, regenerates and redraws. SaveSettings either generates (when no preview succeeded) and
 * saves gap-infilling points, or writes zone, point and parameter ids into the settings for
 * triangulation. Deinitialize and handle destruction discard generated points that were not saved.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Business.Model;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Graphics3D;
using Velroren.Welnenex.AquaMod.I18n;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;

using Portal.Infrastructure.Layout.UI;
using Portal.Infrastructure.Interface;

using Logger = WH.Common.Logger;
using Container = Portal.Infrastructure.Interface.Container;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    /// <summary>
    /// Implemented {Wizard} control display step about gap infilling 
    /// </summary>
    public class GapInfillingParametersControl : WizardStateControl
    {
        /// <summary>
        /// Replaced by a new instance on every Initialize through SetViewer, so handles from an
        /// earlier viewer must not be reused.
        /// </summary>
        private View3dControl m_viewControl = null;
        /// <summary>
        /// Maps each drawn zone to the handle m_viewControl.Add returned for it, so unchecking
        /// removes exactly that object and checking twice does not draw it twice.
        /// </summary>
        private Dictionary<IPestZone, Guid> m_zones3DGuids = null;
        private PestParameterPlugin m_pestParameter = null;
        /// <summary>
        /// Handles of the pilot points drawn now; a preview removes all of them before drawing
        /// again.
        /// </summary>
        private List<Guid> m_pilotPoints3DViewGuids = null;
        
        /// <summary>
        /// True only after a preview whose GeneratePilotPoint succeeded; SaveSettings then saves
        /// those points without generating again, and Deinitialize cleans them only when it is set.
        /// </summary>
        private bool m_pilotPointsGenerated;
        /// <summary>
        /// Gathers error texts from failing zones during triangulation; only whether it is empty
        /// decides if the error message is shown.
        /// </summary>
        private string m_errorMessage = null;

        private IContainer components = null;
        private CheckedListBox checkedListBoxPropertyZones;
        private Label labelPropertyZones;
        private DisposingPanel panel3DView;
        private Label labelMaxDistance;
        private TextBox textBoxInfillingDistance;
        private Label labelDistanceUnit;
        private Button btnPreview;
        private GroupBox groupBoxTriangulation;
        private CheckBox chckBoxCentroid;
        private CheckBox chckBoxMidPoint;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pestParameter"></param>
        public GapInfillingParametersControl(PestParameterPlugin pestParameter)
        {
            // Must run first, as it creates the labels and buttons that the following lines fill
            // with localized text.
            InitializeComponent();
            m_pestParameter = pestParameter;
            m_zones3DGuids = new Dictionary<IPestZone, Guid>();
            m_pilotPoints3DViewGuids = new List<Guid>();

            labelMaxDistance.Text = AquaModResourceManager.Instance().GetString("GapInfilling_MaxDistanceLabel");
            labelPropertyZones.Text = AquaModResourceManager.Instance().GetString("GapInfilling_PropertyZonesLabel");
            btnPreview.Text = AquaModResourceManager.Instance().GetString("GapInfilling_PreviewButton");
            // The label beside the distance box shows the project's default length unit, read once
            // when the control is built.
            labelDistanceUnit.Text = GetSystemLengthUnit();
        }
        #endregion

        #region WizardStateControl override method
        /// <summary>
        /// Override method of base class ...<see cref="WizardStateControl.Initialize"/>
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Comes first because the pilot points below are added to the viewer it creates.
            SetViewer();

            List<IPestZone> zones = m_pestParameter.Zones();
            List<IPilotPoint> points = m_pestParameter.PilotPoints();
            // Existing pilot points are drawn and their handles kept so that the first preview can
            // remove them.
            if (points != null && points.Count > 0)
            {
                foreach (IPilotPoint item in points)
                {
                    m_pilotPoints3DViewGuids.Add(m_viewControl.Add(item));
                }
            }

            // Each zone is added in its own try, so one zone that fails is logged and the others
            // are still listed; items start unchecked, so no zone is drawn until the user checks
            // it.
            foreach (IPestZone zone in zones)
            {
                try
                {
                    checkedListBoxPropertyZones.Items.Add(zone);
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            // Triangulation shows the two point checkboxes and hides the distance controls, which
            // sit in the same group box; any other option does the reverse and clears the group
            // caption.
            if ((int)m_settings["InfillingOption"] == (int)PilotPointsGeneration.Triangulation)
            {
                groupBoxTriangulation.Text = AquaModResourceManager.Instance().GetString("Triangulation");
                chckBoxCentroid.Visible = true;
                chckBoxMidPoint.Visible = true;

                labelMaxDistance.Visible = false;
                labelDistanceUnit.Visible = false;
                textBoxInfillingDistance.Visible = false;

                // Restores the saved choices; setting Checked fires the CheckedChanged handlers,
                // which write the same value back.
                if ((bool)m_settings["MidPoint"] == true)
                {
                    chckBoxMidPoint.Checked = true;
                }

                if ((bool)m_settings["CenterPoint"] == true)
                {
                    chckBoxCentroid.Checked = true;
                }                
            }
            else 
            {
                groupBoxTriangulation.Text = string.Empty;
                chckBoxCentroid.Visible = false;
                chckBoxMidPoint.Visible = false;

                labelMaxDistance.Visible = true;
                labelDistanceUnit.Visible = true;
                textBoxInfillingDistance.Visible = true;
            }                        
        }

        /// <summary>
        /// Override method of base class ...<see cref="WizardStateControl.Deinitialize"/>.
        /// </summary>
        public override void Deinitialize()
        {
            // Emptied so that the next Initialize does not list each zone twice.
            checkedListBoxPropertyZones.Items.Clear();

            // Points generated by a preview are discarded when the step is left, so saving after
            // the step is entered again generates them anew.
            if (m_pilotPointsGenerated)
            {
                m_pestParameter.CleanGeneratedPilotPoints();
                m_pilotPointsGenerated = false;
            }            

            m_viewControl.Deinitialize();
            // The handles belong to this viewer; the next Initialize draws in a new one.
            m_zones3DGuids.Clear();
            m_pilotPoints3DViewGuids.Clear();
            base.Deinitialize();
        }

        /// <summary>
        /// Save user settings on each control
        /// </summary>
        public override void SaveSettings()
        {   
            
            // Gap infilling reuses points from a successful preview; otherwise it generates them
            // now, and when the distance is invalid it returns before saving, the error having
            // been shown already.
            if ((int)m_settings["InfillingOption"] == (int)PilotPointsGeneration.GapInfilling)
            {
                if (!m_pilotPointsGenerated)
                {
                    if (!GeneratePilotPoint())
                    {
                        return;
                    }
                }
                m_pestParameter.SaveGeneratedPilotPoint();
            }
            else if ((int)m_settings["InfillingOption"] == (int)PilotPointsGeneration.Triangulation)
            {                
                // Triangulation saves no points here; it stores the ids of the checked zones, for
                // example a Guid[2] for two checked zones, plus the ids of all the parameter's
                // pilot points and the parameter id. Other options save nothing.
                m_settings["Zones"] = new Guid[checkedListBoxPropertyZones.CheckedItems.Count];
                int i = 0;
                foreach (IPestZone item in checkedListBoxPropertyZones.CheckedItems)
                {
                    ((Guid[])m_settings["Zones"])[i++] = item.PropertyZoneId;
                }

                List<IPilotPoint> points = m_pestParameter.PilotPoints();
                m_settings["PilotPoints"] = new Guid[points.Count];
                for (int j = 0; j < points.Count; j++)
                {
                    ((Guid[])m_settings["PilotPoints"])[j] = points[j].Id;                    
                }

                m_settings["PestParam"] = m_pestParameter.Id;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The panel is cleared before the new viewer is added, so it only ever hosts the latest
        /// one, filling the panel.
        /// </summary>
        private void SetViewer()
        {
            m_viewControl = new View3dControl();
            View3D viewer = new View3D();
            m_viewControl.Viewer = viewer;
            m_viewControl.Dock = DockStyle.Fill;
            panel3DView.Controls.Clear();
            panel3DView.Controls.Add(m_viewControl);
        }

        /// <summary>
        /// Manage 3D view according to displayedcheckboxlist, hide unchecked zone
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkedListBoxPropertyZones_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // Item Checked
            if (e.CurrentValue == CheckState.Unchecked && e.NewValue == CheckState.Checked)
            {
                // ItemCheck fires before the state changes, so the transition is read from
                // CurrentValue and NewValue; the zone object is fetched by its PropertyZoneId and
                // drawn only if it has no handle yet.
                IPestZone zone = (IPestZone)checkedListBoxPropertyZones.Items[e.Index];
                if (!m_zones3DGuids.Keys.Contains(zone))
                {
                    object propertyZone = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>().GetObjectById(zone.PropertyZoneId);
                    m_zones3DGuids.Add(zone, m_viewControl.Add(propertyZone));
                }
            }
            // Item UnChecked
            else if (e.CurrentValue == CheckState.Checked && e.NewValue == CheckState.Unchecked)
            {
                // Removes the zone drawn earlier by its stored handle and forgets the handle, so
                // checking again draws it anew.
                IPestZone zone = (IPestZone)checkedListBoxPropertyZones.Items[e.Index];
                if (m_zones3DGuids.Keys.Contains(zone))
                {
                    m_viewControl.Remove(m_zones3DGuids[(IPestZone)checkedListBoxPropertyZones.Items[e.Index]]);
                    m_zones3DGuids.Remove(zone);
                }
            }
        }

        /// <summary>
        /// Get System length unit to display corresponding text on the label
        /// </summary>
        /// <returns>string that describe the unit</returns>
        private string GetSystemLengthUnit()
        {
            // The unit text comes from the "Length" entry of the project's unit settings.
            IProjectInformationService service =
                 ServiceManager.Services.Get<IProjectInformationService>();
            Project project = ((Project)service.ProjectSettings);
            return project.UnitSettings["Length"].DefaultUnit.Description;
        }
        #endregion

        /// <summary>
        /// Handle destroy event which triggered when the form about to be destroyed
        /// </summary>
        /// <param name="e">EventArgs that contain the event data</param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Cleans generated points whatever the flag says, then resets the flag.
            m_pestParameter.CleanGeneratedPilotPoints();
            m_pilotPointsGenerated = false;
            base.OnHandleDestroyed(e);
        }

        private void btnPreview_Click(object sender, EventArgs e)
        {
            // Removes every drawn pilot point, including those drawn by Initialize, before
            // anything is drawn again.
            foreach (Guid guid in m_pilotPoints3DViewGuids)
            {
                m_viewControl.Remove(guid);
            }
            m_pilotPoints3DViewGuids.Clear();

            if ((int)m_settings["InfillingOption"] == (int)PilotPointsGeneration.GapInfilling)
            {
                // Earlier generated points are cleaned first so that repeated previews do not pile
                // up, and only a preview that succeeds leaves points for saving. If generation
                // fails, the remaining points are still drawn.
                m_pestParameter.CleanGeneratedPilotPoints();
                m_pilotPointsGenerated = false;
                if (GeneratePilotPoint())
                {
                    m_pilotPointsGenerated = true;
                }

                // After a successful run the parameter's points include the new ones added by
                // GeneratePilotPoint, so these are drawn together.
                List<IPilotPoint> points = m_pestParameter.PilotPoints();
                if (points != null && points.Count > 0)
                {
                    foreach (IPilotPoint item in points)
                    {
                        m_pilotPoints3DViewGuids.Add(m_viewControl.Add(item));
                    }
                }
            }
            else if (chckBoxMidPoint.Checked || chckBoxCentroid.Checked)
            {
                // In triangulation mode with at least one box checked, the new points are drawn
                // beside the existing ones but are not added to the parameter; with neither box
                // checked, the view is left without pilot points.
                foreach (var item in GeneratePilotPointByTriangulation())
                {
                    m_pilotPoints3DViewGuids.Add(m_viewControl.Add(item));
                }

                foreach (var item in m_pestParameter.PilotPoints())
                {
                    m_pilotPoints3DViewGuids.Add(m_viewControl.Add(item));
                }
            }
        }

        #region Triangulation
        private List<IPilotPoint> GeneratePilotPointByTriangulation()
        {
            // For each checked zone, a triangulation creator works from the coordinates of all the
            // parameter's pilot points and its result is wrapped in a new PilotPointPlugin; the
            // list is only returned.
            List<IPilotPoint> generated = new List<IPilotPoint>();
            List<IPilotPoint> pilotpoints = m_pestParameter.PilotPoints();
            foreach (IPestZone item in checkedListBoxPropertyZones.CheckedItems)
            {
                IPropertyZone propertyZone = (IPropertyZone)Portal.Infrastructure.Interface.Container.GetService<IPluginManager>().GetObjectById(item.PropertyZoneId);
                // The point list is built again for each zone from the same pilot points, so zones
                // do not see one another's results.
                PointListData points = new PointListData();
                foreach (IPilotPoint pp in pilotpoints)
                {
                    for (int i = 0; i < pp.Count; i++)
                    {
                        IPoint point = pp.GetPoint(i);
                        points.Add(point);
                    }
                }
                try
                {
                    // MidPoint and CenterPoint come from the settings, which the checkbox handlers
                    // keep in step with the boxes.
                    PilotPointTriangulationCreator triangulationCreator = new PilotPointTriangulationCreator(propertyZone, points,
                        (bool)m_settings["MidPoint"], (bool)m_settings["CenterPoint"])
                     {
                         FeedBackReceiver = ParentForm
                     };
                    
                    IPoints pps = triangulationCreator.Create();
                    PilotPointPlugin pp = new PilotPointPlugin();
                    // For a zone captioned "A" the caption is "A_" followed by the method caption
                    // saved by the define-type step.
                    pp.Caption = item.Caption + "_" + (string)m_settings["MethodCaption"];
                    // The default range is 1e-12 to 100000; for parameter types "ss" and "sy" it
                    // becomes 0 to 1.
                    double rangeMin = 0.000000000001;
                    double rangeMax = 100000;
                    if (m_pestParameter.ParamType.Equals("ss") || m_pestParameter.ParamType.Equals("sy"))
                    {
                        rangeMin = 0;
                        rangeMax = 1;
                    }
                    pp.AddParameter(m_pestParameter.ParamType, PestRangeMethod.NotUseRange, rangeMin, rangeMax);
                    pp.Add(pps);
                    pp.InitializeSettings();
                    generated.Add(pp);
                }
                catch (ApplicationException ae)
                {
                    // A zone that throws is skipped and its message collected; the remaining zones
                    // are still processed.
                    Logger.LogException(ae);
                    m_errorMessage = m_errorMessage + " " + ae.Message;
                }
                catch (ArgumentException argEx)
                {
                    Logger.LogException(argEx);
                    m_errorMessage = m_errorMessage + propertyZone.Caption + " " + argEx.Message;
                }
            }

            // Any collected error text is shown as one localized message, then reset for the next
            // preview.
            if (!string.IsNullOrEmpty(m_errorMessage))
            {
                Util.ShowErrorMsg(AquaModResourceManager.GetResString("NoPilotPointGenerated"));
                m_errorMessage = null;
            }
            return generated;
        }
        #endregion

        #region Gap infilling
        private bool GeneratePilotPoint()
        {
            double threshold;
            try
            {
               threshold = Convert.ToDouble(textBoxInfillingDistance.Text);
                if (threshold <= 0)
                {
                    Util.ShowErrorMsg(AquaModResourceManager.Instance().GetString("GapInfilling_MaxDistanceValueError"));
                    return false;
                }
            }
            catch (FormatException ex)
            {
                Logger.LogException(ex);
                Util.ShowErrorMsg(AquaModResourceManager.Instance().GetString("GapInfilling_MaxDistanceValueError"));
                return false;
            }
            // Coordinates of all existing pilot points are gathered once for every zone.
            List<IPilotPoint> pilotpoints = m_pestParameter.PilotPoints();
            PointListData points = new PointListData();
            foreach (IPilotPoint pp in pilotpoints)
            {
                for (int i = 0; i < pp.Count; i++)
                {
                    IPoint point = pp.GetPoint(i);
                    points.Add(point);
                }
            }
            foreach (object item in checkedListBoxPropertyZones.CheckedItems)
            {
                IPropertyZone propertyZone = (IPropertyZone)Portal.Infrastructure.Interface.Container.GetService<IPluginManager>().GetObjectById(((IPestZone)item).PropertyZoneId);
                GapInfillingCreator gapInfillingCreator = new GapInfillingCreator(propertyZone, points, threshold)
                {
                    FeedBackReceiver = ParentForm
                };
                IPoints pointContained = gapInfillingCreator.Create();
                // A zone without gaps gives no points.
                if (pointContained == null)
                {
                    continue;
                }
                // New points are appended to the shared list, so later checked zones treat them as
                // existing points and the order of checked zones can change the result.
                for (int i = 0; i < pointContained.Count; i++)
                {
                    IPoint point = pointContained.GetPoint(i);
                    points.Add(point);
                }
                // With no zone checked, the method still returns true having added nothing.
                m_pestParameter.AddPoints((IPilotPoint)pointContained);
            }
            return true;
        }
        #endregion

        #region Control-related methods
        private void GapInfillingParametersControl_ParentChanged(object sender, EventArgs e)
        {
            // The dialog title becomes the method caption saved by the define-type step.
            if (ParentForm != null)
            {
                ParentForm.Text = (string)m_settings["MethodCaption"];
            }
        }

        /// <summary>
        /// Keeps the setting in step with the box, so triangulation and saving read the current
        /// choice.
        /// </summary>
        private void chckBoxCentroid_CheckedChanged(object sender, EventArgs e)
        {
            m_settings["CenterPoint"] = chckBoxCentroid.Checked;
        }

        private void chckBoxMidPoint_CheckedChanged(object sender, EventArgs e)
        {
            m_settings["MidPoint"] = chckBoxMidPoint.Checked;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the base class handles the rest.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout comes from the resources; CheckOnClick makes one click toggle a zone and raise
        /// ItemCheck, and the distance controls are placed inside groupBoxTriangulation together
        /// with the two checkboxes.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GapInfillingParametersControl));
            this.checkedListBoxPropertyZones = new System.Windows.Forms.CheckedListBox();
            this.labelPropertyZones = new System.Windows.Forms.Label();
            this.panel3DView = new Portal.Infrastructure.Layout.UI.DisposingPanel();
            this.labelMaxDistance = new System.Windows.Forms.Label();
            this.textBoxInfillingDistance = new System.Windows.Forms.TextBox();
            this.labelDistanceUnit = new System.Windows.Forms.Label();
            this.btnPreview = new System.Windows.Forms.Button();
            this.groupBoxTriangulation = new System.Windows.Forms.GroupBox();
            this.chckBoxCentroid = new System.Windows.Forms.CheckBox();
            this.chckBoxMidPoint = new System.Windows.Forms.CheckBox();
            this.groupBoxTriangulation.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkedListBoxPropertyZones
            // 
            resources.ApplyResources(this.checkedListBoxPropertyZones, "checkedListBoxPropertyZones");
            this.checkedListBoxPropertyZones.CheckOnClick = true;
            this.checkedListBoxPropertyZones.FormattingEnabled = true;
            this.checkedListBoxPropertyZones.Name = "checkedListBoxPropertyZones";
            this.checkedListBoxPropertyZones.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxPropertyZones_ItemCheck);
            // 
            // labelPropertyZones
            // 
            resources.ApplyResources(this.labelPropertyZones, "labelPropertyZones");
            this.labelPropertyZones.Name = "labelPropertyZones";
            // 
            // panel3DView
            // 
            resources.ApplyResources(this.panel3DView, "panel3DView");
            this.panel3DView.Name = "panel3DView";
            // 
            // labelMaxDistance
            // 
            resources.ApplyResources(this.labelMaxDistance, "labelMaxDistance");
            this.labelMaxDistance.Name = "labelMaxDistance";
            // 
            // textBoxInfillingDistance
            // 
            resources.ApplyResources(this.textBoxInfillingDistance, "textBoxInfillingDistance");
            this.textBoxInfillingDistance.Name = "textBoxInfillingDistance";
            // 
            // labelDistanceUnit
            // 
            resources.ApplyResources(this.labelDistanceUnit, "labelDistanceUnit");
            this.labelDistanceUnit.Name = "labelDistanceUnit";
            // 
            // btnPreview
            // 
            resources.ApplyResources(this.btnPreview, "btnPreview");
            this.btnPreview.Name = "btnPreview";
            this.btnPreview.UseVisualStyleBackColor = true;
            this.btnPreview.Click += new System.EventHandler(this.btnPreview_Click);
            // 
            // groupBoxTriangulation
            // 
            resources.ApplyResources(this.groupBoxTriangulation, "groupBoxTriangulation");
            this.groupBoxTriangulation.Controls.Add(this.chckBoxCentroid);
            this.groupBoxTriangulation.Controls.Add(this.textBoxInfillingDistance);
            this.groupBoxTriangulation.Controls.Add(this.labelMaxDistance);
            this.groupBoxTriangulation.Controls.Add(this.chckBoxMidPoint);
            this.groupBoxTriangulation.Controls.Add(this.labelDistanceUnit);
            this.groupBoxTriangulation.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBoxTriangulation.Name = "groupBoxTriangulation";
            this.groupBoxTriangulation.TabStop = false;
            // 
            // chckBoxCentroid
            // 
            resources.ApplyResources(this.chckBoxCentroid, "chckBoxCentroid");
            this.chckBoxCentroid.Name = "chckBoxCentroid";
            this.chckBoxCentroid.UseVisualStyleBackColor = true;
            this.chckBoxCentroid.CheckedChanged += new System.EventHandler(this.chckBoxCentroid_CheckedChanged);
            // 
            // chckBoxMidPoint
            // 
            resources.ApplyResources(this.chckBoxMidPoint, "chckBoxMidPoint");
            this.chckBoxMidPoint.Name = "chckBoxMidPoint";
            this.chckBoxMidPoint.UseVisualStyleBackColor = true;
            this.chckBoxMidPoint.CheckedChanged += new System.EventHandler(this.chckBoxMidPoint_CheckedChanged);
            // 
            // GapInfillingParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxTriangulation);
            this.Controls.Add(this.btnPreview);
            this.Controls.Add(this.panel3DView);
            this.Controls.Add(this.labelPropertyZones);
            this.Controls.Add(this.checkedListBoxPropertyZones);
            this.Name = "GapInfillingParametersControl";
            this.ParentChanged += new System.EventHandler(this.GapInfillingParametersControl_ParentChanged);
            this.groupBoxTriangulation.ResumeLayout(false);
            this.groupBoxTriangulation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

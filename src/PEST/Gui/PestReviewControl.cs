/*
 * Drives a wizard step that lets the user review PEST parameters and the zones used in
 * optimization. Initialize builds the controls once, makes a fresh 3D view, adds one
 * parameter-grid row per parameter flagged IsForPEST and binds a zone list whose entries are drawn
 * in the view. Before drawing a zone it copies the property zone's stored settings onto the PEST
 * zone. Grid clicks open combo boxes by hand, and a one-shot handler rebuilds a row's IsTiedTo
 * choices when its transformation changes. Deinitialize writes the grid back into the parameters,
 * copies zone settings back to the property zones and clears the rows.
 */
using Portal.Infrastructure.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    using System.Windows.Forms;
    using System.Collections.Generic;
    using PropertyZonePlugin = Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin.PropertyZonePlugin;
    using Velroren.Welnenex.AquaMod.Graphics3D;
    using Velroren.Welnenex.AquaMod.Backbone.Services;
    using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
    using System;
    using Velroren.Welnenex.AquaMod.Interface;
    using System.ComponentModel;
    using WH.Common;

    public partial class PestReviewControl : Workflow.WizardStateControl
    {
        /// <summary>
        /// Only stores state; the controls are not built until Initialize, which is why Dispose
        /// checks panel1 for null. The handler delegate is created once, so the later -= removes
        /// the very instance that += attached.
        /// </summary>
        public PestReviewControl(IPestOptimizationModel pestModel)
        {
            m_pestModel = pestModel;
            m_zones3DGuids = new Dictionary<PestZoneSettings, Guid>();
            m_currentEventHandler = new EventHandler(transformationComboBox_SelectedIndexChanged);
            m_initialized = false;
        }

        #region WizardStateControl Virtual Methods

        public override void Initialize()
        {
            // InitializeComponent runs on the first pass only; later passes reuse the controls,
            // whose parameter rows Deinitialize has cleared.
            if (!m_initialized)
            {
                InitializeComponent();
            }

            m_initialized = true;
            panel1.Visible = true;

            base.Initialize();

            // The view of an earlier pass is released before a new one replaces it.
            if (m_view3D != null)
                m_view3D.Dispose();
            m_view3D = new View3D();
            SetViewer(m_view3D);
            
            IModel PestParameters = m_pestModel.PestParameters;
            // Only parameters flagged IsForPEST get a row, and their order here fixes the row
            // order that SaveSettings and SelectedParameter index by.
            m_pestParameters = new List<IPestParameter>();
            BindingList<PestZoneSettings> pestZonesList = new BindingList<PestZoneSettings>();
            // The zone list is bound while empty and filled below; a BindingList raises
            // list-change notifications, so each zone added later shows up as a row.
            pestZoneOptimizationDataGrid.DataSource = pestZonesList;
            for (int i = 0; i < PestParameters.Count; i++)
            {
                IPestParameter _pestParameter = (IPestParameter)PestParameters.GetObjectByIndex(i);
                if (_pestParameter.IsForPEST)
                    m_pestParameters.Add(_pestParameter);
            }

            foreach(IPestParameter pestParameter in m_pestParameters)
            {
                int rowIndex = pestParameterDataGrid.Rows.Add();
                DataGridViewRow row = pestParameterDataGrid.Rows[rowIndex];
                ((DataGridViewTextBoxCell)row.Cells["Parameter"]).Value = pestParameter.ParamType;
                // A missing transformation defaults to Log, and this writes the default into the
                // parameter itself, not only into the cell.
                if (pestParameter.Transformation == null)
                    pestParameter.Transformation = "Log";

                DataGridViewComboBoxCell transformation = (DataGridViewComboBoxCell)row.Cells["Transformation"];
                transformation.DataSource = new string[4] {"Log", "Fixed", "Tied", "None" };
                transformation.Value = pestParameter.Transformation;
                
                DataGridViewComboBoxCell cb = (DataGridViewComboBoxCell)row.Cells["IsTiedTo"];
                List<string> items = new List<string>();
                // Tie candidates are every parameter in the model, including those not flagged
                // IsForPEST, minus this one; e.g. with A, B and C in the model, B's list is A and
                // C. A tie target of null leaves the cell without a value.
                if (pestParameter.Transformation == "Tied")
                {
                    for (int j = 0; j < PestParameters.Count; j++)
                    {
                        IPestParameter tiedParameter = (IPestParameter)PestParameters.GetObjectByIndex(j);
                        if (pestParameter != tiedParameter)
                            items.Add(tiedParameter.ParamType);
                    }
                    cb.DataSource = items.ToArray();
                    if (pestParameter.IsTiedTo != null)
                        cb.Value = pestParameter.IsTiedTo.ParamType;
                }
                else
                {
                    // Untied rows get a single N/A item, so the cell's value is one of its own
                    // items.
                    items.Add("N/A");
                    cb.DataSource = items.ToArray();
                    cb.Value = "N/A";
                }

                DataGridViewComboBoxCell regularization = (DataGridViewComboBoxCell)row.Cells["Regularization"];
                regularization.DataSource = new string[2] {"On", "Off" };
                if (pestParameter.Regularization == true)
                    regularization.Value = "On";
                else
                    regularization.Value = "Off";

                // Each zone used in optimization gets a grid row and is drawn in the 3D view; an
                // exception for one zone is logged and the loop moves on. The row is added before
                // the lookups, so a zone whose lookup fails is listed but not drawn.
                foreach (IPestZone pestZone in pestParameter.Zones())
                {
                    try
                    {
                        if (pestZone.UsedInOpt)
                        {
                            PestZoneSettings zoneSettings = new PestZoneSettings((PestZonePlugin)pestZone);
                            pestZonesList.Add(zoneSettings);
                            // Keys compare by reference, as PestZoneSettings does not override
                            // equality, so a wrapper made on this pass gets its own entry.
                            if (!m_zones3DGuids.ContainsKey(zoneSettings))
                            {
                                IPluginManager pluginManager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();
                                PropertyZonePlugin instance = (PropertyZonePlugin)((IModel)pluginManager).GetObjectById(pestZone.PropertyZoneId);
                                SettingsStore settingsStore = ServiceManager.Services.Get<SettingsService>().Store;
                                // The property zone's stored settings are copied under the PEST
                                // zone's Id before the zone is added to the view; Deinitialize
                                // copies them back the other way.
                                settingsStore.SetObject(((PestZonePlugin)pestZone).Id, settingsStore.GetObject(instance.Id));
                                m_zones3DGuids.Add(zoneSettings, m_view3D.Add(pestZone));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                }
            }
        }

        public override void Deinitialize()
        {
            // Saving must come first, while the grid rows still exist, because they are cleared at
            // the end.
            SaveSettings(-1, false);

            base.Deinitialize();
            
            // Settings the PEST zones held during this step are written back under their property
            // zone's Id, reversing the copy made in Initialize; a failure for one zone is logged
            // and the rest still run.
            BindingList<PestZoneSettings> pestZonesList = (BindingList<PestZoneSettings>)pestZoneOptimizationDataGrid.DataSource;
            SettingsStore settingsStore = ServiceManager.Services.Get<SettingsService>().Store;
            foreach (PestZoneSettings zoneSettings in pestZonesList)
            {
                try
                {
                    IPluginManager pluginManager = Portal.Infrastructure.Interface.Container.GetService<IPluginManager>();
                    PropertyZonePlugin instance = (PropertyZonePlugin)((IModel)pluginManager).GetObjectById(zoneSettings.PestZone().PropertyZoneId);
                    settingsStore.SetObject(instance.Id, settingsStore.GetObject(zoneSettings.PestZone().Id));
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
            // Clearing the rows lets the next Initialize add a fresh set that lines up with its
            // rebuilt parameter list.
            pestParameterDataGrid.Rows.Clear();
        }

        #endregion

        /// <summary>
        /// Replaces whatever the 3D panel held with the given viewer, filling the panel.
        /// </summary>
        void SetViewer(System.Windows.Forms.Control viewer)
        {
            viewer.Dock = DockStyle.Fill;
            viewer.Visible = true;
            pnlView3D.Controls.Clear();
            pnlView3D.Controls.Add(viewer);
        }

        /// <summary>
        /// Writes each grid row back into the parameter at the same index. A Tied row's IsTiedTo
        /// text is resolved by name; any other transformation clears the tie. Regularization is
        /// true only for the exact text On.
        /// </summary>
        void SaveSettings(int link, bool settings)
        {
            for (int i = 0; i < m_pestParameters.Count; i++)
            {
                DataGridViewRow row = pestParameterDataGrid.Rows[i];
                IPestParameter parameter = m_pestParameters[i];
                parameter.Transformation = (string)row.Cells["Transformation"].Value;
                if (parameter.Transformation == "Tied")
                    parameter.IsTiedTo = GetParameterByName((string)row.Cells["IsTiedTo"].Value);
                else
                    parameter.IsTiedTo = null;
                if ((string)row.Cells["Regularization"].Value == "On")
                    parameter.Regularization = true;
                else
                    parameter.Regularization = false;
            }
        }

        /// <summary>
        /// Linear search over every model parameter, not only those flagged IsForPEST; the first
        /// ParamType match wins, and null comes back when nothing matches, such as for an empty tie
        /// cell.
        /// </summary>
        IPestParameter GetParameterByName(string ParamType)
        {
            IModel pestParameters = m_pestModel.PestParameters;
            for (int i = 0; i < pestParameters.Count; i++)
            {
                IPestParameter pestParameter = (IPestParameter)pestParameters.GetObjectByIndex(i);
                if (pestParameter.ParamType == ParamType)
                    return pestParameter;
            }

            return null;
        }

        #region Event handlers
        
        private void pestZoneOptimizationDataGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && pestZoneOptimizationDataGrid.Rows.Count > 0)
            {
                PestZoneSettings pestZoneSettings = (PestZoneSettings)(pestZoneOptimizationDataGrid.Rows[e.RowIndex].DataBoundItem);
                if (e.ColumnIndex == pestZoneOptimizationDataGrid.Columns["Zone"].Index)
                {
                    // EditingCellFormattedValue gives the state the click is setting, because the
                    // cell's value is not yet committed when CellContentClick fires.
                    if ((bool)((DataGridViewCheckBoxLabelCell)pestZoneOptimizationDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex]).EditingCellFormattedValue)
                    {
                        pestZoneSettings.ShowIn3DView = true;
                        // The Guid returned by the view is kept so the zone can be removed later;
                        // the ContainsKey checks stop a zone being added twice or removed when
                        // absent.
                        if (!m_zones3DGuids.ContainsKey(pestZoneSettings))
                        {
                            m_zones3DGuids.Add(pestZoneSettings, m_view3D.Add(pestZoneSettings.PestZone()));
                        }
                    }
                    else
                    {
                        pestZoneSettings.ShowIn3DView = false;
                        if (m_zones3DGuids.ContainsKey(pestZoneSettings))
                        {
                            m_view3D.Remove(m_zones3DGuids[pestZoneSettings]);
                            m_zones3DGuids.Remove(pestZoneSettings);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The grid's EditMode is EditProgrammatically, so a cell enters editing only through these
        /// BeginEdit calls; each one drops its list down at once, so a single click opens it.
        /// </summary>
        private void pestParameterDataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && pestParameterDataGrid.Rows.Count > 0)
            {
                if (e.ColumnIndex == pestParameterDataGrid.Columns["Transformation"].Index)
                {
                    pestParameterDataGrid.BeginEdit(true);
                    ComboBox comboBox = (ComboBox)pestParameterDataGrid.EditingControl;
                    if (comboBox != null)
                    {
                        comboBox.DroppedDown = true;
                        // m_selectedRowIndex records which row the handler will rewrite. The
                        // handler removes itself after the first selection change, in this cell or
                        // any other.
                        comboBox.SelectedIndexChanged += m_currentEventHandler;
                        m_selectedRowIndex = e.RowIndex;
                    }
                }
                if (e.ColumnIndex == pestParameterDataGrid.Columns["Regularization"].Index)
                {
                    pestParameterDataGrid.BeginEdit(true);
                    ComboBox comboBox = (ComboBox)pestParameterDataGrid.EditingControl;
                    if (comboBox != null)
                    {
                        comboBox.DroppedDown = true;
                    }
                }
                if (e.ColumnIndex == pestParameterDataGrid.Columns["IsTiedTo"].Index)
                {
                    // The tie column opens only for a row whose transformation is Tied, and the
                    // editing combo box is given the cell's candidate list before it drops down.
                    if ((string)((DataGridViewComboBoxCell)pestParameterDataGrid.Rows[e.RowIndex].Cells["Transformation"]).Value == "Tied")
                    {
                        pestParameterDataGrid.BeginEdit(true);
                        ComboBox comboBox = (ComboBox)pestParameterDataGrid.EditingControl;
                        if (comboBox != null)
                        {
                            DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)pestParameterDataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
                            comboBox.DataSource = comboCell.DataSource;
                            comboBox.DroppedDown = true;
                        }
                    }
                }
            }
        }

        private void transformationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // The grid's combo columns share one editing combo box, which keeps this handler when
            // the list is left unchanged; a change in any other cell only removes it.
            if (pestParameterDataGrid.CurrentCell.RowIndex != m_selectedRowIndex || pestParameterDataGrid.CurrentCell.ColumnIndex != pestParameterDataGrid.Columns["Transformation"].Index)
            {
                comboBox.SelectedIndexChanged -= m_currentEventHandler;
                return;
            }
            IModel PestParameters = m_pestModel.PestParameters;
            DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)pestParameterDataGrid.Rows[m_selectedRowIndex].Cells["IsTiedTo"];
            List<string> items = new List<string>();
            // Tied rebuilds the list from every other model parameter, compared by reference with
            // the edited row's parameter; e.g. choosing Tied on B's row with A, B and C gives A
            // and C, with A preselected. Other choices reset the list to N/A, and a null selection
            // leaves the cell as it was.
            if ((string)comboBox.SelectedItem == "Tied")
            {
                for (int j = 0; j < PestParameters.Count; j++)
                {
                    IPestParameter pestParameter = (IPestParameter)PestParameters.GetObjectByIndex(j);
                    if (SelectedParameter != pestParameter)
                        items.Add(pestParameter.ParamType);
                }
                comboCell.DataSource = items.ToArray();
                // The first candidate is preselected. If the model holds only this one parameter,
                // the list is empty and the cell is left without a value.
                comboCell.Value = items.Count > 0 ? items[0] : null;
            }
            else
            {
                if (comboBox.SelectedItem != null)
                {
                    items.Add("N/A");
                    comboCell.DataSource = items.ToArray();
                    comboCell.Value = "N/A";
                }
            }
            // The handler detaches after one change, so the next click on a Transformation cell
            // attaches it afresh.
            comboBox.SelectedIndexChanged -= m_currentEventHandler;
        }

        /// <summary>
        /// Parameter of the row being edited, found by index because the row order matches
        /// m_pestParameters.
        /// </summary>
        IPestParameter SelectedParameter
        {
            get { return m_pestParameters[m_selectedRowIndex]; }
        }

        private System.EventHandler m_currentEventHandler;
        /// <summary>
        /// Row whose Transformation cell the pending handler serves; set each time such a cell is
        /// opened.
        /// </summary>
        private int m_selectedRowIndex;
        private List<IPestParameter> m_pestParameters;
        /// <summary>
        /// Set after the first Initialize, so InitializeComponent builds the controls only once.
        /// </summary>
        private bool m_initialized;
        #endregion
    }
}

/*
 * Embeds a View3D viewer in a panel and turns two spinners into messages about it. Setting Viewer
 * docks the viewer and binds this control's attributed events to it through an EventBinder;
 * Subscribe and Unsubscribe rebuild or drop that binding. The exaggeration spinner publishes its
 * value as text. The transparency spinner, also rerun after each Add, rewrites the
 * "/Style/Area/General" table in each viewer object's external settings and sends a style-changed
 * event on the message bus. Viewer must be set before Add or Remove, since both call it directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Utility;
using Velroren.Welnenex.AquaMod.Graphics3D;
using Velroren.Welnenex.AquaMod.Backbone.EventBroker;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business.PEST.Gui
{
    public class View3dControl : UserControl
    {

        /// <summary>
        /// Passed as the third argument to every EventBinder created here, in the Viewer setter and
        /// in Subscribe.
        /// </summary>
        private const bool onlyPublicEvents = true;
        View3D m_viewer = null;
        protected EventBinder m_eventBinder;
        int m_currentSelector = -1;

        private System.ComponentModel.IContainer components;
        private Portal.Infrastructure.Layout.UI.DisposingPanel pnlView3D;
        private System.Windows.Forms.Label lblExaggeration;
        private System.Windows.Forms.Label lblTransparancy;
        private System.Windows.Forms.NumericUpDown nUpDownExaggeration;
        private System.Windows.Forms.NumericUpDown nUpDownTransparancy;

        public View3dControl()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because it reads the positions and widths of the
            // controls created there.
            SetSelectorControlsVisibility();
        }

        public View3D Viewer
        {
            get
            {
                return m_viewer;
            }
            set
            {
                // Drops the old viewer's event bindings before the new viewer replaces it, also
                // after Deinitialize; the new value must not be null, since Dock is set on it
                // directly.
                if( m_eventBinder != null )
                {
                    m_eventBinder.Unsubscribe();
                }

                // Clearing first keeps exactly one viewer in the panel; Clear only removes the old
                // viewer and does not dispose it.
                pnlView3D.Controls.Clear();
                value.Dock = DockStyle.Fill;
                pnlView3D.Controls.Add( value );

                m_viewer = value;
                m_eventBinder = new EventBinder( this, m_viewer, onlyPublicEvents );
                m_eventBinder.Subscribe();

            }
        }

        /// <summary>
        /// Only the viewer reference is dropped; the binder is kept so that Unsubscribe can still
        /// release its bindings.
        /// </summary>
        public bool Deinitialize()
        {
            m_viewer = null;

            return true;
        }
        /// <summary>
        /// Requires Viewer to be set. After the add, the current transparency is reapplied to every
        /// object in the viewer, the new one included; null sender and args are fine because the
        /// handler reads neither.
        /// </summary>
        public Guid Add( object plugin_data )
        {
            Guid rtnId = m_viewer.Add( plugin_data );

            nUpDownTransparancy_ValueChanged( null, null );

            return rtnId;
        }

        public void Remove( Guid id )
        {
            m_viewer.Remove( id );
        }
        /// <summary>
        /// Dropping the old binding first keeps repeated calls from leaving two live bindings.
        /// </summary>
        public void Subscribe()
        {
            Unsubscribe();
            m_eventBinder = new EventBinder( this, m_viewer, onlyPublicEvents );
            m_eventBinder.Subscribe();
        }
        public void Unsubscribe()
        {
            // The bindings are dropped also after Deinitialize has released the viewer.
            if( m_eventBinder != null )
            {
                m_eventBinder.Unsubscribe();
            }
        }

        /// <summary>
        /// The Event attribute gives each event its topic name; OnSelectObject is published under
        /// "SelectObject", not under its member name.
        /// </summary>
        [Event( "ChangeExaggeration" )]
        public event EventHandler<DataEventArgs<string>> ChangeExaggeration;
        [Event( "SelectSelector" )]
        public event EventHandler<DataEventArgs<object>> SelectSelector;
        [Event( "SelectObject" )]
        public event EventHandler<DataEventArgs<object>> OnSelectObject;
        [Event( "SelectFeatures" )]
        public event EventHandler<DataEventArgs<int[]>> SelectFeatures;
        [Event( "PickMode" )]
        public event EventHandler<DataEventArgs<bool>> PickMode;
        [Event( "ViewMode" )]
        public event EventHandler<DataEventArgs<bool>> ViewMode;

        public void SetFeatures(int[] features)
        {
            EventHelper.Fire( SelectFeatures, this, features );
        }

        public int CurrentSelector
        {
            get
            {
                return m_currentSelector;
            }
        }

        public void SetPickMode()
        {
            EventHelper.Fire( PickMode, this, true );
        }

        public void SetViewMode()
        {
            EventHelper.Fire( ViewMode, this, true );
        }

        private void SetSelectorControlsVisibility()
        {
            // Right-aligns the exaggeration pair against the transparency label with a 2-pixel
            // gap: with the designer sizes, 270 - (2 + 57) puts the spinner at X 211, and 270 - (2
            // + 57 + 91) puts its label at X 120.
            this.nUpDownExaggeration.Location = new Point( lblTransparancy.Location.X - ( 2 + nUpDownExaggeration.Width ), nUpDownExaggeration.Location.Y );
            this.lblExaggeration.Location = new Point( lblTransparancy.Location.X - ( 2 + nUpDownExaggeration.Width + lblExaggeration.Width ), lblExaggeration.Location.Y );
        }

        private void nUpDownExaggeration_ValueChanged( object sender, EventArgs e )
        {
            // Sends the decimal as text; with the designer minimum and default of 1, the first
            // value is "1".
            EventHelper.Fire( ChangeExaggeration, this, nUpDownExaggeration.Value.ToString() );
        }

        private void nUpDownTransparancy_ValueChanged( object sender, EventArgs e )
        {
            // Without a viewer, before the Viewer setter has run or after Deinitialize, there is
            // nothing to restyle.
            if( m_viewer == null )
            {
                return;
            }
            for (int i = 0; i < this.m_viewer.Count; i++)
            {
                object model = m_viewer.GetObjectByIndex( i );

                // A new dictionary for each object, so tables from one object never leak into
                // another's lookup.
                Dictionary<string, PropertyTable> properties = new Dictionary<string, PropertyTable>();
                // Each viewer object must implement IIdentifiable, or the cast throws
                // InvalidCastException; settings are keyed first by the object's Id, then by the
                // viewer's Id.
                ExternalSettings setting = ServiceManager.Services.Get<SettingsService>().Store.GetObject( ( (IIdentifiable)model ).Id ).GetExternalSettings( m_viewer.Id );

                if( setting != null )
                {
                    PropertyTable pt = (PropertyTable)setting.Value[ "/Style" ];
                    if( pt != null )
                    {
                        // The callback records each table it receives by Path, skipping those with
                        // no path, and a repeated path keeps the last table; the lookup below only
                        // succeeds if it was called with "/Style/Area/General".
                        pt.Register1( null, delegate( PropertyTable p )
                        {
                            System.Console.WriteLine( "Register1: " + p.Path );
                            if( p.Path != null )
                            {
                                properties[ p.Path ] = p;
                            }
                        } );
                    }
                    if( properties.ContainsKey( "/Style/Area/General" ) )
                    {
                        PropertyTable pTable = properties[ "/Style/Area/General" ];
                        // With the default 75, Transparent becomes true and Transparency 75; at 0,
                        // the lowest value, both are cleared.
                        if( this.nUpDownTransparancy.Value > 0 )
                        {
                            pTable[ "Transparent" ] = true;
                            pTable[ "Transparency" ] = Convert.ToInt32( this.nUpDownTransparancy.Value );
                        }
                        else
                        {
                            pTable[ "Transparent" ] = false;
                            pTable[ "Transparency" ] = 0;
                        }
                        // One event goes out for each object whose General table was changed,
                        // naming both the viewer and that object.
                        Event evnt = new Event( this, Event_Type.DATASOURCE_STYLE_CHANGED );
                        evnt.SetAttribute( Event_Attr_List.UI_COMPONENT, m_viewer );
                        evnt.SetAttribute( Event_Attr_List.MODELOBJECT, model );
                        MessageBus.Instance().SendEvent(evnt);
                    }
                }
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();

                this.pnlView3D.Dispose();
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Both spinner values are assigned before their ValueChanged handlers are attached, so the
        /// defaults of 1 and 75 fire no events at startup.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlView3D = new Portal.Infrastructure.Layout.UI.DisposingPanel();
            this.lblExaggeration = new System.Windows.Forms.Label();
            this.lblTransparancy = new System.Windows.Forms.Label();
            this.nUpDownExaggeration = new System.Windows.Forms.NumericUpDown();
            this.nUpDownTransparancy = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownExaggeration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownTransparancy)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlView3D
            // 
            this.pnlView3D.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlView3D.BackColor = System.Drawing.SystemColors.Control;
            this.pnlView3D.Location = new System.Drawing.Point(0, 0);
            this.pnlView3D.Margin = new System.Windows.Forms.Padding(4);
            this.pnlView3D.Name = "pnlView3D";
            this.pnlView3D.Size = new System.Drawing.Size(445, 377);
            this.pnlView3D.TabIndex = 0;
            // 
            // lblExaggeration
            // 
            this.lblExaggeration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblExaggeration.AutoSize = true;
            this.lblExaggeration.BackColor = System.Drawing.Color.Transparent;
            this.lblExaggeration.Location = new System.Drawing.Point(113, 382);
            this.lblExaggeration.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblExaggeration.Name = "lblExaggeration";
            this.lblExaggeration.Size = new System.Drawing.Size(91, 17);
            this.lblExaggeration.TabIndex = 1;
            this.lblExaggeration.Text = "Exaggeration";
            this.lblExaggeration.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTransparancy
            // 
            this.lblTransparancy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTransparancy.AutoSize = true;
            this.lblTransparancy.Location = new System.Drawing.Point(270, 382);
            this.lblTransparancy.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTransparancy.Name = "lblTransparancy";
            this.lblTransparancy.Size = new System.Drawing.Size(96, 17);
            this.lblTransparancy.TabIndex = 2;
            this.lblTransparancy.Text = "Transparancy";
            this.lblTransparancy.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // nUpDownExaggeration
            // 
            this.nUpDownExaggeration.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nUpDownExaggeration.Location = new System.Drawing.Point(209, 378);
            this.nUpDownExaggeration.Margin = new System.Windows.Forms.Padding(4);
            this.nUpDownExaggeration.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUpDownExaggeration.Name = "nUpDownExaggeration";
            this.nUpDownExaggeration.Size = new System.Drawing.Size(57, 22);
            this.nUpDownExaggeration.TabIndex = 3;
            this.nUpDownExaggeration.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nUpDownExaggeration.ValueChanged += new System.EventHandler(this.nUpDownExaggeration_ValueChanged);
            // 
            // nUpDownTransparancy
            // 
            this.nUpDownTransparancy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.nUpDownTransparancy.Location = new System.Drawing.Point(373, 378);
            this.nUpDownTransparancy.Margin = new System.Windows.Forms.Padding(4);
            this.nUpDownTransparancy.Name = "nUpDownTransparancy";
            this.nUpDownTransparancy.Size = new System.Drawing.Size(60, 22);
            this.nUpDownTransparancy.TabIndex = 4;
            this.nUpDownTransparancy.Value = new decimal(new int[] {
            75,
            0,
            0,
            0});
            this.nUpDownTransparancy.ValueChanged += new System.EventHandler(this.nUpDownTransparancy_ValueChanged);
            // 
            // View3dControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.InactiveCaption;
            this.Controls.Add(this.nUpDownTransparancy);
            this.Controls.Add(this.nUpDownExaggeration);
            this.Controls.Add(this.lblTransparancy);
            this.Controls.Add(this.lblExaggeration);
            this.Controls.Add(this.pnlView3D);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "View3dControl";
            this.Size = new System.Drawing.Size(445, 405);
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownExaggeration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nUpDownTransparancy)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}

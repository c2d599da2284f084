/*
 * Handles pilot point requests arriving on the message bus through one instance, created by the
 * static constructor, which subscribes itself to two event types. Command routes each event by
 * type to a method that builds a PestWizardConfigurer of the matching kind and opens a FormWizard
 * from its controller and workflow manager. Both methods then size the wizard from its first
 * state's control and give it the main form as owner.
 */
using System;
using System.Text;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using System.Data;
using Velroren.Welnenex.AquaMod.I18n;
using System.Drawing;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.Aqualego.Tools;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Business.Model;
using Velroren.Welnenex.AquaMod.Workflow;

namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    public class PestDispatcher : IListener
    {
        /// <summary>
        /// Each wizard that is opened replaces this, so it holds only the configurer of the most
        /// recent wizard.
        /// </summary>
        private PestWizardConfigurer m_conf;
        static PestDispatcher m_instance;

        public static PestDispatcher Instance
        {
            get { return m_instance; }
        }
        // The ctor subscribe within the bus to the event to manage
        private PestDispatcher()
        {
            MessageBus.Instance().Subscribe(this, Event_Type.CREATE_PILOT_POINT);
            MessageBus.Instance().Subscribe(this, Event_Type.GENERATE_PILOT_POINTS);
        }

        /// <summary>
        /// This runs once, before Instance is first read, so the bus subscriptions exist only after
        /// the class has been touched.
        /// </summary>
        static PestDispatcher()
        {
            m_instance = new PestDispatcher();
        }
        #region PilotPoint
        // Create dialog box or wizard which will "guide the process" and then create the gridsummary
        // As pilotpoint is suppose to belong to only pest it is out of the scope of the backbone 
        private void CreatePilotPoint(IEvent event_arg)
        {
            m_conf = new PestWizardConfigurer(PestConfigurerType.CreatePilotPoint, event_arg);

            FormWizard wizard = new FormWizard(new LightWeightSettings())
            {
                WizardService = m_conf.Controller,
                WorkflowManager = m_conf.WorkflowManager,
                Text = AquaModResourceManager.Instance().GetString("CreatePilotPoints")
            };
            // The cast requires the first state's control to be a WizardStateControl, since its
            // size sets the wizard's size.
            WizardStateControl stateControl = (WizardStateControl)m_conf.Controller.States[0].Control;

            // The client area is the control's size plus 68 pixels of height; for example, a
            // 400x300 control gives a 400x368 client area.
            wizard.ClientSize = new Size(stateControl.Size.Width, stateControl.Size.Height + 68);

            wizard.Owner = Util.GetMainForm();
            
            // Show is non-modal, so this returns while the wizard stays open.
            wizard.Show();
        }

        private void PilotPointsGeneration(IEvent event_arg)
        {
            m_conf = new PestWizardConfigurer(PestConfigurerType.PilotPointGeneration, event_arg);

            FormWizard wizard = new FormWizard(new LightWeightSettings())
            {
                WizardService = m_conf.Controller,
                WorkflowManager = m_conf.WorkflowManager
            };
            // The event's Sender must be a PestParameterPlugin or the cast throws; it is handed to
            // the configurer after the configurer is built.
            PestParameterPlugin PPP = (PestParameterPlugin)event_arg.Sender;
            m_conf.PestParameter = PPP;
            WizardStateControl stateControl = (WizardStateControl)m_conf.Controller.States[0].Control;

            wizard.ClientSize = new Size(stateControl.Size.Width, stateControl.Size.Height + 68);

            wizard.Owner = Util.GetMainForm();

            wizard.Show();
        }

        #endregion  // The derived class(es) evaluate the event for a specifc value, then take caracteristics of the event_arg
        // and do the job
        public void Command(IEvent event_arg)
        {
            // Only the two subscribed types are handled; any other type passes through with no
            // effect.
            switch (event_arg.Type)
            {
                case Event_Type.GENERATE_PILOT_POINTS:
                    this.PilotPointsGeneration(event_arg);
                    break;

                case Event_Type.CREATE_PILOT_POINT:
                    this.CreatePilotPoint(event_arg);
                    break;
            }
        }
    }
}

/*
 * Runs a PEST wizard as a workflow. The constructor takes the PEST parameter from the triggering
 * event, then calls Initialize. Initialize builds a WizardController and a new WorkflowRuntime,
 * and fills the controller with two wizard states chosen by the configurer type. It then registers
 * the controller and the tracking service on an ExternalDataExchangeService. Execute starts
 * WorkflowWizard and keeps the instance id. Runtime events are only logged. Execute needs
 * Initialize to have run first, because it uses m_workflowManager.
 */
namespace Velroren.Welnenex.AquaMod.Business.PEST
{
    using Portal.Infrastructure.Interface;
    using Velroren.Welnenex.AquaMod.Backbone;
    using Velroren.Welnenex.AquaMod.Backbone.Workflow.Hosting;
    using Velroren.Welnenex.AquaMod.Backbone.Workflow.Tracking;
    using Velroren.Welnenex.AquaMod.Interface;
    using Velroren.Welnenex.AquaMod.Workflow;
    using System;
    using System.Collections.Generic;
    using System.Workflow.Activities;
    using System.Workflow.Runtime;
    using WH.Common;

    public class PestWizardConfigurer
    {
        private Guid m_workflowId;
        private WorkflowRuntimeManager m_workflowManager;
        private WizardController m_wizardController;
        private WorkflowInstanceWrapper m_instanceWrapper;
        private PestParameterPlugin m_pestParameter = null;
        private PestConfigurerType m_type;

        public PestWizardConfigurer(PestConfigurerType type, IEvent event_arg)
        {
            m_type = type;

            // An entry-values event carries a parameter id; any other event is sent by the
            // parameter itself, if by one.
            if (event_arg.Type == Event_Type.CMD_STATE_ENTRY_VALUES)
            {
                // The attribute is unboxed to Guid, so a missing or non-Guid value throws here.
                Guid id = (Guid)event_arg.GetAttribute(Event_Attr_List.PARAMETER_ID);

                IModel pluginManager = Container.GetService<IPluginManager>();
                // A direct cast: an object of another type throws, while a null lookup result
                // leaves m_pestParameter null.
                m_pestParameter = (PestParameterPlugin)pluginManager.GetObjectById(id);
            }
            else
            {
                // "as" yields null for any other sender, so m_pestParameter may be null; only the
                // PilotPointGeneration states pass it on.
                m_pestParameter = event_arg.Sender as PestParameterPlugin;
            }

            // Runs after m_type and m_pestParameter are set, because AddServices reads both.
            Initialize();
        }

        public PestParameterPlugin PestParameter
        {
            get { return m_pestParameter; }
            set { m_pestParameter = value; }
        }

        public WorkflowRuntimeManager WorkflowManager
        {
            get { return m_workflowManager; }
        }

        public WizardController Controller
        {
            get { return m_wizardController; }
        }

        /// <summary>
        /// main entry to execute the pest configurer
        /// </summary>
        public void Execute()
        {
            // The workflow gets one parameter, "Settings", holding a new LightWeightSettings
            // rather than one from the caller.
            Dictionary<string, object> configurerParams = new Dictionary<string, object>();
            configurerParams.Add("Settings", new LightWeightSettings());

            try
            {
                WH.Common.Logger.LogVerbose("Start Pest workflow");
                // If this throws, the exception is logged and passed on to the caller.
                m_instanceWrapper = m_workflowManager.StartWorkflow(typeof(WorkflowWizard), configurerParams);

            }
            catch (Exception e)
            {
                WH.Common.Logger.LogException(e, "Error exception executing pest workflow");
                throw;
            }
            // Reached only when StartWorkflow returned; GetEventArgs uses this id to address the
            // instance.
            m_workflowId = m_instanceWrapper.WorkflowInstance.InstanceId;
        }

        public void Initialize()
        {
            m_wizardController = new WizardController();
            // Each configurer owns its runtime, and AddServices fills it before Execute starts any
            // workflow on it.
            m_workflowManager = new WorkflowRuntimeManager(new WorkflowRuntime());
            AddServices(m_workflowManager.WorkflowRuntime);
            m_workflowManager.MessageEvent += new EventHandler<WorkflowLogEventArgs>(m_workflowManager_MessageEvent);
            m_workflowManager.WorkflowRuntime.WorkflowCompleted += new EventHandler<WorkflowCompletedEventArgs>(WorkflowRuntime_WorkflowCompleted);
            m_workflowManager.WorkflowRuntime.WorkflowIdled += new EventHandler<WorkflowEventArgs>(WorkflowRuntime_WorkflowIdled);
        }

        private ExternalDataEventArgs GetEventArgs()
        {
            // WaitForIdle makes delivery wait until the instance is idle; before Execute the id is
            // the default Guid.
            return new ExternalDataEventArgs(m_workflowId) { WaitForIdle = true };
        }

        private void WorkflowRuntime_WorkflowIdled(object sender, WorkflowEventArgs e)
        {
            WH.Common.Logger.LogVerbose("Pest workflow, WorkflowRuntime_WorkflowIdled");
        }

        private void WorkflowRuntime_WorkflowCompleted(object sender, WorkflowCompletedEventArgs e)
        {
            WH.Common.Logger.LogVerbose("Pest workflow,WorkflowRuntime_WorkflowCompleted");
        }

        private void m_workflowManager_MessageEvent(object sender, WorkflowLogEventArgs e)
        {
            WH.Common.Logger.LogVerbose("Pest workflow, m_workflowManager_MessageEvent");
            WH.Common.Logger.LogVerbose(e.Message);
        }

        private void AddServices(WorkflowRuntime runTimeInstance)
        {
            ExternalDataExchangeService dataExchangeService = new ExternalDataExchangeService();
            runTimeInstance.AddService(dataExchangeService);

            // Each supported type adds exactly two states, in this order.
            switch (m_type)
            {
                case PestConfigurerType.CreatePilotPoint:
                    m_wizardController.Add(new PPGetPointDataState(new PPGetPointDataControl()));
                    m_wizardController.Add(new PPDefineRangeState(new PPDefineRangeControl()));
                    break;
                case PestConfigurerType.PilotPointGeneration:
                    m_wizardController.Add(new PPDefineGenerationTypeState(new Gui.GeneratePPDefineTypeControl()));
                    m_wizardController.Add(new PPGenerationParametersState(new Gui.GapInfillingParametersControl(m_pestParameter)));
                    break;
                default:
                    WH.Common.Logger.LogInformation("Pest workflow, Configurer type not supported");
                    // By now the exchange service is already on the runtime, but neither the
                    // controller nor tracking is registered, and the constructor fails.
                    throw new ArgumentException("Pest workflow, Configurer type not supported", "m_type");

            }
            // Registered only after the states are added, so the workflow sees a filled
            // controller.
            dataExchangeService.AddService(m_wizardController);
            dataExchangeService.AddService(TrackingService.Instance);

        }

        public void Command(IEvent event_arg)
        {
            WH.Common.Logger.LogVerbose(event_arg.Type.ToString());
        }
    }
}

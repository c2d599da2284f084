using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Portal.Infrastructure.Interface;
using Unity;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.EventBroker;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Business.Model;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Velroren.Welnenex.AquaMod.Workflow;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest;

namespace PestHost
{
    /// <summary>
    /// The host's part: registers the host's services and the PEST module's plug-in factories,
    /// builds the sample model, creates its PEST model and answers the module's requests to the host.
    /// </summary>
    public class Host : IListener
    {
        private static Host m_current;

        private Host(string dataFolder)
        {
            Project = new Project(dataFolder, new CoordinateSystem(new Coordinate(32632)),
                new UnitSettings(new UnitCategory("Length", new Unit("m")), new UnitCategory("Time", new Unit("d")),
                    new UnitCategory("Concentration", new Unit("mg/L"))));
            Plugins = new PluginManager();
            CMs = new CMManager();
            Workflows = new WorkflowManager();
            Api = new ApiFacade(Plugins);
        }

        public Project Project { get; private set; }
        public PluginManager Plugins { get; private set; }
        public CMManager CMs { get; private set; }
        public WorkflowManager Workflows { get; private set; }
        public ApiFacade Api { get; private set; }
        public SampleModel Sample { get; private set; }
        public IPestOptimizationModel PestModel { get; private set; }

        /// <summary>
        /// Chooses which of a pilot point's parameters its Delete action removes; null removes none.
        /// </summary>
        public Func<IPilotPoint, IPestParameter> ChooseParameterToDelete { get; set; }

        /// <summary>
        /// Raised when the plug-in tree has changed.
        /// </summary>
        public event EventHandler TreeChanged;

        /// <summary>
        /// Raised with the object whose caption the user is asked to edit.
        /// </summary>
        public event EventHandler RenameRequested;

        /// <summary>
        /// Starts the host on a project data folder: services, factories, the sample model and its
        /// PEST model. A host started before is shut down first.
        /// </summary>
        public static Host Start(string dataFolder)
        {
            if (m_current != null)
            {
                m_current.Shutdown();
            }
            Directory.CreateDirectory(dataFolder);
            Host host = new Host(dataFolder);
            m_current = host;
            host.RegisterServices();
            host.RegisterFactories();
            MessageBus.Instance().Subscribe(host, Event_Type.All);

            host.Sample = SampleModel.Build(host);
            host.PestModel = (IPestOptimizationModel)ServiceManager.Services.Get<IPESTService>().CreateOptimizationModel(true, host.Sample.ConceptualModel.Id);
            host.Sample.AddPestModel(host.PestModel);
            return host;
        }

        private void Shutdown()
        {
            MessageBus.Instance().Unsubscribe(this, Event_Type.All);
            Plugins.Clear();
        }

        private void RegisterServices()
        {
            Util.ProjectDataDir = Project.DataRepository;
            Util.MainForm = null;
            ServiceManager.Services.Add(new SettingsService());
            ServiceManager.Services.Add(new RenderService());
            ServiceManager.Services.Add(new InformationService());
            ServiceManager.Services.Add<IProjectInformationService>(new ProjectInformationService(Project));
            ServiceManager.Services.Add<IMessageBroadcastService>(new MessageBroadcastService());
            ServiceManager.Services.Add<IPESTService>(new PESTService());

            Container.RegisterService<IPluginManager>(Plugins);
            Container.RegisterService<ICMManager>(CMs);
            Container.RegisterService<IBusinessFacade>(new BusinessFacade(Project, Plugins, CMs));
            Container.RegisterService<IApiFacade>(Api);

            Container.NewProjectContainer();
            IUnityContainer project = Container.ProjectContainer;
            project.RegisterInstance<IPersistence>(Persistence.Instance);
            project.RegisterInstance<IWorkflowManager>(Workflows);
            project.RegisterInstance<IApiFacade>(Api);
            Persistence.Instance.Clear();
        }

        /// <summary>
        /// How the plug-in manager and the project container build the module's classes.
        /// </summary>
        private void RegisterFactories()
        {
            Plugins.RegisterFactory(PluginType.PEST_OPTIMIZATION_PARAMETER, () => PestParameterPlugin.NewPestParameterPlugin());
            Plugins.RegisterFactory(PluginType.PEST_OPTIMIZATION_ZONE, () => PestZonePlugin.NewPestZonePlugin());
            Plugins.RegisterFactory(PluginType.PilotPoint, () => PilotPointPlugin.NewPilotPointPlugin());
            Plugins.RegisterFactory(PluginType.ObservationCollection, () => ObservationsDataPlugin.NewObservationsDataPlugin());

            IUnityContainer project = Container.ProjectContainer;
            project.RegisterFactory<PestOptimizationModelPlugin>(c => PestOptimizationModelPlugin.NewPestOptimizationModelPlugin());
            project.RegisterFactory<PestParamCollectionPlugin>(c => PestParamCollectionPlugin.NewPestParamCollectionPlugin());
            project.RegisterFactory<PestZonesCollectionPlugin>(c => PestZonesCollectionPlugin.NewPestZonesCollectionPlugin());
            project.RegisterFactory<PilotPointsCollectionPlugin>(c => PilotPointsCollectionPlugin.NewPilotPointsCollectionPlugin());
            project.RegisterFactory<ObservationsCollectionPlugin>(c => ObservationsCollectionPlugin.NewObservationsCollectionPlugin());
            project.RegisterFactory<ZoneParameterPlugin>(c => ZoneParameterPlugin.NewZoneParameterPlugin());
            PestOptimizationModelPlugin.RegisterAutoFactory(project);
            PestParamCollectionPlugin.RegisterAutoFactory(project);
            PestZonesCollectionPlugin.RegisterAutoFactory(project);
            PilotPointsCollectionPlugin.RegisterAutoFactory(project);
            ObservationsCollectionPlugin.RegisterAutoFactory(project);
            ZoneParameterPlugin.RegisterAutoFactory(project);
        }

        /// <summary>
        /// The host's answers to the module's events.
        /// </summary>
        public void Command(IEvent event_arg)
        {
            switch (event_arg.Type)
            {
                case Event_Type.TREE_RELOAD:
                    // A wizard has made a pilot point set: its parameters may be new to the model.
                    Event changed = new Event(this, Event_Type.PestPilotPointsIgnoredParametersChanged);
                    changed.SetAttribute(Event_Attr_List.Id, event_arg.GetAttribute(Event_Attr_List.PARENT_ID));
                    changed.SetAttribute(Event_Attr_List.PestPilotPointData, event_arg.GetAttribute(Event_Attr_List.DATA_TREE));
                    MessageBus.Instance().SendEvent(changed);
                    break;
                case Event_Type.PEST_DeleteParameterFromPilotPoint:
                    if (ChooseParameterToDelete != null)
                    {
                        event_arg.SetAttribute(Event_Attr_List.PEST_PestParameterObject, ChooseParameterToDelete((IPilotPoint)event_arg.Sender));
                    }
                    break;
                case Event_Type.MODEL_REMOVE:
                    // The removed object leaves the collections that hold it.
                    Event removed = new Event(this, Event_Type.EVENT_REMOVE_OBJECT);
                    removed.SetAttribute(Event_Attr_List.EVENT_ATTR_DELETION_ID, event_arg.GetAttribute(Event_Attr_List.REMOVE_ID));
                    MessageBus.Instance().SendEvent(removed);
                    OnTreeChanged();
                    break;
                case Event_Type.PEST_InvalidateView:
                    // A pilot point has lost a parameter: it is deleted where it stood, and leaves
                    // the model once it has no parameter left.
                    Event deleted = new Event(this, Event_Type.OBJECT_DELETED);
                    deleted.SetAttribute(Event_Attr_List.OBJECT, event_arg.Sender);
                    MessageBus.Instance().SendEvent(deleted);
                    OnTreeChanged();
                    break;
                case Event_Type.MODEL_ELEMENT_RENAME_EDIT:
                    if (RenameRequested != null)
                    {
                        RenameRequested(event_arg.GetAttribute(Event_Attr_List.SENDER), EventArgs.Empty);
                    }
                    break;
                case Event_Type.PestPilotPointsParameterAdded:
                case Event_Type.PestPilotPointsRequestUpdate:
                case Event_Type.PEST_PARAMETER_PPOINT_ADDED:
                case Event_Type.PESTPilotPointCreated:
                case Event_Type.DATA_RELOAD:
                case Event_Type.AddPluginObject:
                case Event_Type.REGISTER_STAKEHOLDER:
                    OnTreeChanged();
                    break;
            }
        }

        private void OnTreeChanged()
        {
            if (TreeChanged != null)
            {
                TreeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The PEST run settings: a wizard over the PEST model's two pages.
        /// </summary>
        public FormWizard PestRunSettings()
        {
            WizardController controller = new WizardController();
            controller.Add((WizardState)PestModel.TranslationPestState(1));
            controller.Add((WizardState)PestModel.TranslationPestState(2));
            FormWizard wizard = new FormWizard(new LightWeightSettings()) { WizardService = controller, Text = "PEST run settings" };
            // Room for the first page above the wizard's buttons, as for the module's wizards.
            Control firstPage = (Control)controller.States[0].Control;
            wizard.ClientSize = new System.Drawing.Size(firstPage.Width, firstPage.Height + 68);
            wizard.Show();
            return wizard;
        }

        /// <summary>
        /// Writes the PEST input of the MODFLOW model into its run folder; a failure is shown and
        /// gives no project.
        /// </summary>
        public PestProject WritePestInput()
        {
            try
            {
                return new PestInput(this).Write();
            }
            catch (Exception ex)
            {
                Util.ShowErrorMsg(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Tells the plug-ins that the property zone's geometry has changed.
        /// </summary>
        public void PropertyZoneGeometryChanged(PropertyZonePlugin zone)
        {
            Event changed = new Event(this, Event_Type.PestPropertyZoneGeometryChanged);
            changed.SetAttribute(Event_Attr_List.IPropertyZoneGeometry, zone);
            MessageBus.Instance().SendEvent(changed);
            OnTreeChanged();
        }

        /// <summary>
        /// Removes the property zone from the conceptual model and tells the plug-ins.
        /// </summary>
        public void DeletePropertyZone(PropertyZonePlugin zone)
        {
            Sample.PropertyZones.Remove(zone.Id);
            Plugins.Delete(zone.Id, true);
            Event deleted = new Event(this, Event_Type.DATA_OBJECT_DELETE);
            deleted.SetAttribute(Event_Attr_List.DATA_OBJECT_ID, zone.Id);
            MessageBus.Instance().SendEvent(deleted);
            OnTreeChanged();
        }

        /// <summary>
        /// The pilot point sets of the PEST model.
        /// </summary>
        public IEnumerable<PilotPointPlugin> PilotPointSets()
        {
            IModel pilotPoints = PestModel.PilotPoints;
            for (int i = 0; i < pilotPoints.Count; i++)
            {
                yield return (PilotPointPlugin)pilotPoints.GetObjectByIndex(i);
            }
        }

        /// <summary>
        /// The PEST parameters of the PEST model.
        /// </summary>
        public IEnumerable<PestParameterPlugin> Parameters()
        {
            IModel parameters = PestModel.PestParameters;
            for (int i = 0; i < parameters.Count; i++)
            {
                yield return (PestParameterPlugin)parameters.GetObjectByIndex(i);
            }
        }

        /// <summary>
        /// Saves every persistable plug-in object into the store and the store to the file.
        /// </summary>
        public void SaveProject(string fileName)
        {
            for (int i = 0; i < Plugins.Count; i++)
            {
                IPersistable plugin = Plugins.GetObjectByIndex(i) as IPersistable;
                if (plugin != null)
                {
                    plugin.Save(fileName);
                }
            }
            Persistence.Instance.SaveToFile(fileName);
        }

        /// <summary>
        /// Reads the store from the file; the project's objects with the ids stored are read back
        /// from it in place of the ones open, also in the models that held those.
        /// </summary>
        public void OpenProject(string fileName)
        {
            Persistence.Instance.LoadFromFile(fileName);
            Guid pestModelId = ((IIdentifiable)PestModel).Id;
            Dictionary<Guid, List<Guid>> holders = Persistence.Instance.Ids.ToDictionary(id => id, Plugins.GetHolders);
            foreach (Guid id in Persistence.Instance.Ids)
            {
                Plugins.Delete(id, true);
            }
            foreach (Guid id in Persistence.Instance.Ids)
            {
                Type type = Persistence.Instance.Read(id).GetType();
                object plugin = type.GetMethod("Get" + type.Name).Invoke(null, new object[] { id });
                if (id == pestModelId)
                {
                    PestModel = (IPestOptimizationModel)plugin;
                    Plugins.Add(plugin, Sample.ModflowModel.Id);
                }
                else
                {
                    Plugins.Add(plugin);
                }
            }
            foreach (KeyValuePair<Guid, List<Guid>> held in holders)
            {
                object plugin = Plugins.GetObjectById(held.Key);
                foreach (IModel model in held.Value.Select(Plugins.GetObjectById).Select(PluginManager.ModelOf))
                {
                    if (!Enumerable.Range(0, model.Count).Any(i => model.GetObjectByIndex(i) == plugin))
                    {
                        model.Remove(held.Key);
                        model.Add(plugin);
                    }
                }
            }
            OnTreeChanged();
        }
    }
}

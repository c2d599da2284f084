/*
 * Tests that start the example host on its sample model, each in a fresh data folder, and check
 * three things. The main window's tree shows the PEST model's four collections. The PEST service
 * builds an optimization model whose collections are bound to the conceptual model and registered
 * by id. Deleting a PEST run prompts first, and only on Yes removes the workflow, sends the delete
 * request and unregisters the model and its collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PestHost;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Interface;
using WH.Routing;
using Xunit;

namespace PEST.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsTheSampleModelAndItsPestModel()
        {
            Host host = TestHost.Start();
            using (MainForm form = new MainForm(host))
            {
                // Nodes flattens the whole tree, so the "Pest" node may sit at any depth; Single
                // fails if no node or more than one node has that text.
                TreeNode pest = Nodes(form.Tree.Nodes).Single(n => n.Text == "Pest");
                // Assert.Equal compares the sequences in order, so the children must appear in
                // exactly this order.
                Assert.Equal(new[] { "PestParamCollection", "PestZonesCollection", "PestPilotPointsCollection", "PestObservationsCollection" },
                    pest.Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void CreateOptimizationModelMakesTheModelAndItsCollectionsOfTheConceptualModel()
        {
            Host host = TestHost.Start();
            Guid cmId = host.Sample.ConceptualModel.Id;
            IPESTService service = ServiceManager.Services.Get<IPESTService>();

            PestOptimizationModelPlugin model = (PestOptimizationModelPlugin)service.CreateOptimizationModel(true, cmId);

            Assert.Equal("PestModel", model.Name);
            // m_cmId is a private field read by reflection, so renaming it breaks this assertion
            // and the one inside the loop below.
            Assert.Equal(cmId, TestHost.Field(model, "m_cmId"));
            Assert.Same(model, host.Plugins.GetObjectById(model.Id));
            Assert.IsType<PestParamCollectionPlugin>(model.PestParameters);
            Assert.IsType<PestZonesCollectionPlugin>(model.PestZones);
            Assert.IsType<PilotPointsCollectionPlugin>(model.PilotPoints);
            Assert.IsType<ObservationsCollectionPlugin>(model.Observations);
            // Every collection must carry the same conceptual model id as its model and be
            // registered in host.Plugins under its own id.
            foreach (IModel collection in new[] { model.PestParameters, model.PestZones, model.PilotPoints, model.Observations })
            {
                Assert.Equal(cmId, TestHost.Field(collection, "m_cmId"));
                Assert.Same(collection, host.Plugins.GetObjectById(((IIdentifiable)collection).Id));
            }
            // Passing false instead of true yields a model whose Count is 0.
            Assert.Equal(0, ((PestOptimizationModelPlugin)service.CreateOptimizationModel(false, cmId)).Count);
        }

        [Fact]
        public void DeletePestRunAsksThenRemovesTheWorkflowAndAsksTheHostToDeleteTheRun()
        {
            Host host = TestHost.Start();
            IAction delete = TestHost.Action(host.PestModel, "Delete PEST Optimization Run");

            // Answering No must leave the sample workflow in place.
            TestHost.Answering(DialogResult.No, () => delete.Execute(null));
            Assert.Contains(host.Sample.WorkflowId, host.Workflows.GetProjectWorkflows(WorkflowFilter.Owned));

            // Answering collects the text of each message box shown, so exactly one prompt is
            // expected here.
            List<string> asked = TestHost.Answering(DialogResult.Yes, () => delete.Execute(null));
            Assert.Equal(new[] { "Delete this PEST optimization run?" }, asked);
            Assert.DoesNotContain(host.Sample.WorkflowId, host.Workflows.GetProjectWorkflows(WorkflowFilter.Owned));
            // The last request sent to the host's API must be the delete-run command carrying the
            // PEST model's id.
            SortedList request = host.Api.Requests.Last();
            Assert.Equal((int)CommandID.CmdDeleteModelRun, request["action"]);
            Assert.Equal(((IIdentifiable)host.PestModel).Id, request["modelRunId"]);
            IModel[] run = { (IModel)host.PestModel, host.PestModel.PestParameters, host.PestModel.PestZones, host.PestModel.PilotPoints, host.PestModel.Observations };
            Assert.All(run, m => Assert.Null(host.Plugins.GetObjectById(((IIdentifiable)m).Id)));
            Assert.Empty(host.Plugins.GetPlugins(PluginType.OBSERVATION_DATA));
            Assert.Null(host.Sample.ConceptualModel.GetObjectById(((IIdentifiable)host.PestModel).Id));
        }

        /// <summary>
        /// Walks depth first, each node before its descendants: roots A (child B) and C give A, B,
        /// C.
        /// </summary>
        internal static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }
    }
}

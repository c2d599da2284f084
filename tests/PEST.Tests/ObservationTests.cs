/*
 * Tests the head observation group that the host builds from the sample's wells. The tests cover
 * writing and reloading its attributes sheet, turning sheet rows into points, and keeping numbers
 * under a comma culture. They also cover renaming and deleting through the main form's tree,
 * geometry queries, subgrid remapping, statistics, and making groups from well sets. Each test
 * starts a fresh host and takes the group through SampleGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Evnevel.Business.Services.ApiInterface.SemanticModelInterface;
using PestHost;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.PEST.Observations;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Infrastructure;
using Velroren.Welnenex.AquaMod.Interface;
using Xunit;

namespace PEST.Tests
{
    public class ObservationTests
    {
        [Fact]
        public void AttributesFileHoldsARowPerObservationAndAnEditedSheetComesBack()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);
            // The show action writes the sheet to the project data directory under the group's id.
            string sheet = Path.Combine(Util.ProjectDataDir, group.Id + ".csv");

            // The rest of the test relies on the sheet being written even when opening it throws.
            try
            {
                TestHost.Action(group, "Show / Edit Attributes File...").Execute(null);
            }
            catch (Win32Exception)
            {
                // Mono cannot open a file with the program registered for it.
            }

            string[] lines = File.ReadAllLines(sheet);
            // The header has eight columns. The ten lines are the header plus one row per
            // observation, which makes nine, as StatisticsOfTheGroupAndItsWeight also counts.
            Assert.Equal("Well Name,X(m),Y(m),Obs. ID,Obs. Elev.(m),Layer,Obs. Time(d),Head(m)", lines[0]);
            Assert.Equal(10, lines.Length);
            // The first row is well W1 at X 250, Y 250, with observation W1_1 at elevation 50 in
            // layer 2, time 30 and head 95.2.
            Assert.Equal("W1,250,250,W1_1,50,2,30,95.2", lines[1]);

            // Only the first head changes, from 95.2 to 90.5, and the sheet is written back before
            // the reload.
            lines[1] = lines[1].Replace("95.2", "90.5");
            File.WriteAllLines(sheet, lines);
            // The reload sends exactly one DATA_RELOAD event, and it names the sample's MODFLOW
            // model.
            IEvent reload = TestHost.Recording(() => TestHost.Action(group, "Reload Attributes...").Execute(null), Event_Type.DATA_RELOAD).Single();

            Assert.Equal(host.Sample.ModflowModel.Id, reload.GetAttribute(Event_Attr_List.MODEL_ID));
            // The edited 90.5 comes back, the next two heads keep their values, and the group
            // still has three points.
            Assert.Equal(new[] { 90.5, 95.0, 94.7 }, group.Observations.Take(3).Select(o => o.Value));
            Assert.Equal(3, group.ObservationPointCount);
        }

        [Fact]
        public void SheetRowsMakeANewPointWhereTheWellNameChanges()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);
            string sheet = Path.Combine(host.Project.DataRepository, "edited.csv");
            // The first line is skipped as a header. A new point starts only where the well name
            // changes from the previous row: "a" joins A's point, matching case-insensitively,
            // while the later "A" after "B" makes a third point.
            File.WriteAllLines(sheet, new[] { "header", "A,1,2,a1,3,1,10,5", "a,9,9,a2,9,1,20,6", "B,4,5,b1,6,1,10,7", "A,7,8,a3,9,1,10,8" });

            Assert.True(group.LoadFromCSV(sheet, 0));

            Assert.Equal(new[] { "A", "B", "A" }, group.ObservationPoints.Cast<ObservationPoint>().Select(p => p.Caption));
            ObservationPoint first = (ObservationPoint)group.GetObservationPointByIndex(0);
            // The first point takes X 1, Y 2 and Z 3 from its first row and holds two
            // observations, a1 and a2.
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 2.0 }, new[] { first.X, first.Y, first.Z, (double)first.ObservationCount });
        }

        [Fact]
        public void SheetOfAPointOutsideTheGridHasNoLayer()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);
            // The first point is then moved to X 2000, outside the sample grid.
            string sheet = Path.Combine(host.Project.DataRepository, "outside.csv");
            ((ObservationPoint)group.GetObservationPointByIndex(0)).X = 2000;

            // Saving shows no dialog and succeeds; the moved point's layer column reads "Unknown"
            // instead of a number.
            Assert.Empty(TestHost.Answering(DialogResult.OK, () => Assert.True(group.SaveToCSV(sheet, host.Project.UnitSettings.UnitCategories, 0))));

            Assert.StartsWith("W1,2000,250,W1_1,50,Unknown,", File.ReadAllLines(sheet)[1]);
        }

        [Fact]
        public void SheetKeepsItsNumbersWhereTheDecimalSeparatorIsAComma()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);
            string sheet = Path.Combine(host.Project.DataRepository, "comma.csv");
            // Both the save and the load run under a culture whose decimal separator is a comma.
            TestHost.InCulture("de-DE", () =>
            {
                Assert.True(group.SaveToCSV(sheet, host.Project.UnitSettings.UnitCategories, 0));
                Assert.True(group.LoadFromCSV(sheet, 0));
            });

            // The round trip must give back 95.2 exactly.
            Assert.Equal(95.2, group.Observations[0].Value);
        }

        [Fact]
        public void RenameAndDeleteAreAnnouncedAndDeleteAsksFirst()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);

            using (MainForm form = new MainForm(host))
            {
                // The form must be shown for the tree's context menu and label editing to work.
                form.Show();
                form.Tree.SelectedNode = StartTests.Nodes(form.Tree.Nodes).Single(n => n.Tag == group);
                form.Tree.ContextMenuStrip.Show(form, 0, 0);
                form.Tree.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Rename").PerformClick();
                // DoEvents lets the label edit box appear in the tree before its text is set.
                Application.DoEvents();
                form.Tree.Controls.OfType<TextBox>().Single().Text = "Heads";
                TreeNode node = StartTests.Nodes(form.Tree.Nodes).Single(n => n.Tag == group);
                // EndEdit(false) commits the edit rather than cancelling it, so both the node text
                // and the group caption become "Heads".
                node.EndEdit(false);
                Assert.Equal("Heads", node.Text);
                Assert.Equal("Heads", group.Caption);
            }

            // Delete asks first: answering Cancel keeps the group registered with the plug-in
            // manager.
            IAction delete = TestHost.Action(group, "Delete observations data plugin");
            TestHost.Answering(DialogResult.Cancel, () => delete.Execute(null));
            Assert.Same(group, host.Plugins.GetObjectById(group.Id));

            // Answering OK sends one MODEL_REMOVE event carrying the group's id. The group then
            // leaves both the plug-in manager and the PEST model's observations.
            IEvent removed = TestHost.Recording(() => TestHost.Answering(DialogResult.OK, () => delete.Execute(null)), Event_Type.MODEL_REMOVE).Single();
            Assert.Equal(group.Id, removed.GetAttribute(Event_Attr_List.REMOVE_ID));
            Assert.Null(host.Plugins.GetObjectById(group.Id));
            Assert.Equal(0, host.PestModel.Observations.Count);
        }

        [Fact]
        public void GeometryGivesThePointsOfALayerRowOrColumn()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);

            // Element 0 of the "Point" result holds the X of the three points, 250, 750 and 500.
            Assert.Equal(new[] { 250.0, 750.0, 500.0 }, (double[])group.GetObject("Point")[0]);
            // Index 0 of XY gives no points and index 1 gives all three; XZ and YZ take two
            // further numbers.
            Assert.Empty((double[])group.GetObject("Point/XY/0")[0]);
            Assert.Equal(3, ((double[])group.GetObject("Point/XY/1")[0]).Length);
            object[] row = group.GetObject("Point/XZ/8/2");
            Assert.Equal(new[] { 250.0, 750.0 }, (double[])row[0]);
            Assert.Equal(new[] { 100.0, 100.0 }, (double[])row[1]);
            Assert.Equal(new[] { 250.0 }, (double[])group.GetObject("Point/YZ/3/1")[2]);
        }

        [Fact]
        public void RemapOnSubgridDropsThePointsOutsideIt()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);
            // A grid of a single cell.
            CellCenteredGrid subGrid = new CellCenteredGrid(new[] { 250.0 }, new[] { 500.0 }, new[] { 250.0 }, new[] { 500.0 }, new double[,,] { { { 100 } }, { { 0 } } });

            group.RemapOnSubgrid(null, subGrid, null, null);

            // Only W1 lies in the single cell, so the other two points are dropped.
            Assert.Equal(new[] { "W1" }, group.ObservationPoints.Cast<ObservationPoint>().Select(p => p.Caption));
        }

        [Fact]
        public void StatisticsOfTheGroupAndItsWeight()
        {
            Host host = TestHost.Start();
            ObservationsDataPlugin group = SampleGroup(host);

            // There are nine heads, from 94.7 to 99.1, summing to 873.1; the average, about
            // 97.011, is compared to six decimals.
            Assert.Equal(9, group.ObservationsNumber);
            Assert.Equal(94.7, group.Min);
            Assert.Equal(99.1, group.Max);
            Assert.Equal(873.1 / 9, group.Average, 6);
            Assert.Equal("m", group.Unit);
            // A negative weight is refused with an exception of exactly type Exception, which
            // Assert.Throws requires.
            Assert.Throws<Exception>(() => group.Weight = -1);
        }

        [Fact]
        public void GroupsFromWellsAreMadeByTheHostForHeadsAndConcentrations()
        {
            Host host = TestHost.Start();
            Guid runId = host.Sample.ModflowModel.Id;

            // The head wells already have a group, so this returns that group's id and adds no
            // point.
            Guid heads = ObservationsPluginCreator.ToObservationPlugin(host.Sample.Wells, runId, 0);
            Assert.Equal(3, SampleGroup(host).ObservationPointCount);
            Guid concentrations = ObservationsPluginCreator.ToObservationPlugin(host.Sample.ConcentrationWells, runId, 0);

            // The two requests after the first both carry action 128.
            Assert.Equal(new object[] { 128, 128 }, host.Api.Requests.Skip(1).Select(r => r["action"]).ToArray());
            Assert.Equal(SampleGroup(host).Id, heads);
            SortedList asked = host.Api.Requests.Last();
            // The concentration request passes an empty concentration group id and the id of the
            // concentration well set.
            Assert.Equal(Guid.Empty, asked[ApiKeys.cConcentrationObservationsId]);
            Assert.Equal(host.Sample.ConcentrationWells.Id, asked["wellId"]);
            // The new group is second in the model's observations and takes the unit "mg/L".
            Assert.Equal(((IIdentifiable)host.PestModel.Observations.GetObjectByIndex(1)).Id, concentrations);
            Assert.Equal("mg/L", ((ObservationsDataPlugin)host.PestModel.Observations.GetObjectByIndex(1)).Unit);
        }

        [Fact]
        public void GeneratorMakesAGroupOfEachWellSetsObservations()
        {
            Host host = TestHost.Start();
            // The generator is reached by name through reflection from the plugins' assembly.
            Type type = typeof(ObservationsDataPlugin).Assembly.GetType("Velroren.Welnenex.AquaMod.Business.PEST.ObservationGroupGenerator");
            object generator = Activator.CreateInstance(type);
            type.GetMethod("Add").Invoke(generator, new object[] { host.Sample.Wells });
            type.GetMethod("Add").Invoke(generator, new object[] { host.Sample.ConcentrationWells });

            type.GetMethod("CreateObservations").Invoke(generator, null);

            List<IObservationGroup> groups = (List<IObservationGroup>)type.GetProperty("ObservationGroups").GetValue(generator);
            // Groups come out in the order their well sets were added: heads first, with 95.2,
            // then concentrations, with 12.5.
            Assert.Equal(new[] { 95.2, 12.5 }, groups.Select(g => ((ObservationsDataPlugin)g).Observations[0].Value));
        }

        /// <summary>
        /// The head observation group the host made of the sample's wells.
        /// </summary>
        private static ObservationsDataPlugin SampleGroup(Host host)
        {
            return (ObservationsDataPlugin)host.PestModel.Observations.GetObjectByIndex(0);
        }
    }
}

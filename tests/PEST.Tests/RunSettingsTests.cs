/*
 * Tests the PEST run settings wizard and the writing of PEST input from the sample, with kx and ss
 * sets made from its raw points. The wizard tests tick parameters and observation groups, edit
 * grid cells and then read back what was written to the parameters, zones and groups. The input
 * tests use PestInput for the run folder and for contexts, call WritePestInput or a plugin's
 * UpdatePestModel, and check both the files and the PestProject they fill. SampleForPest prepares
 * the state that writing needs: both parameters are for PEST, all their zones are used, kx is tied
 * to ss, and the first observation group is marked for PEST.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using PestHost;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest;
using Xunit;

namespace PEST.Tests
{
    public class RunSettingsTests
    {
        /// <summary>
        /// The choices are made once, undone with Back and made again, so the written state has to
        /// come from the second pass.
        /// </summary>
        [Fact]
        public void RunSettingsWriteTheChoicesOnTheParametersZonesAndGroups()
        {
            Host host = SampleWithParameters();
            PestParameterPlugin kx = Parameter(host, "kx");
            PestParameterPlugin ss = Parameter(host, "ss");
            // kx is tied to ss before the wizard opens, to check that the wizard keeps the tie.
            kx.Transformation = "Tied";
            kx.IsTiedTo = ss;
            // An unsaved set added to kx makes a second row in the pilot point grid.
            kx.AddPoints(new PilotPointPlugin { Caption = "Generated" });
            FormWizard wizard = host.PestRunSettings();
            // The page stays while no parameter and no observation group are marked for PEST.
            wizard.Next();
            Assert.Equal(0, wizard.CurrentIndex);
            TestHost.Find<CheckedListBox>(wizard, "chkListBoxParameters").SelectedIndex = 0;
            // A set generated for the parameter and not saved yet is listed with its saved one.
            Assert.Equal(2, TestHost.Find<DataGridView>(wizard, "grdPilotPointPestEdit").Rows.Count);
            TestHost.Find<CheckedListBox>(wizard, "chkListBoxParameters").SetItemChecked(0, true);
            ((UltraTreeNode)TestHost.Find<UltraTree>(wizard, "ultraTreeObservationGroup").Nodes[0].Nodes[0]).CheckedState = CheckState.Checked;
            // The choices are made and Next goes forward, then Back returns, and the page is
            // filled again below.
            wizard.Next();
            wizard.Back();

            CheckedListBox parameters = TestHost.Find<CheckedListBox>(wizard, "chkListBoxParameters");
            parameters.SelectedIndex = 0;
            parameters.SetItemChecked(0, true);
            UltraTree groups = TestHost.Find<UltraTree>(wizard, "ultraTreeObservationGroup");
            // The observation tree has three top nodes, and the first group is the first child of
            // the first node.
            Assert.Equal(3, groups.Nodes.Count);
            ((UltraTreeNode)groups.Nodes[0].Nodes[0]).CheckedState = CheckState.Checked;
            // A weight of 2.0 is typed into the first group's row and checked on the group at the
            // end.
            TestHost.Find<DataGridView>(wizard, "grdPestObservationGroup").Rows[0].Cells["Weight"].Value = 2.0;
            wizard.Next();
            DataGridView review = TestHost.Find<DataGridView>(wizard, "pestParameterDataGrid");
            // Only kx appears on the review page, since ss was never ticked.
            Assert.Equal(new object[] { "kx" }, review.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Parameter"].Value).ToArray());
            review.Rows[0].Cells["Regularization"].Value = "Off";
            // This Next ends the wizard and writes every choice back to the model.
            wizard.Next();

            Assert.True(kx.IsForPEST);
            Assert.False(ss.IsForPEST);
            Assert.All(kx.Zones(), z => Assert.True(z.UsedInOpt));
            ObservationsDataPlugin group = (ObservationsDataPlugin)host.PestModel.Observations.GetObjectByIndex(0);
            Assert.True(group.IsPESTGroup);
            Assert.Equal(2.0, group.Weight);
            Assert.Equal("Tied", kx.Transformation);
            Assert.Same(ss, kx.IsTiedTo);
            Assert.False(kx.Regularization);
            // There is no translation state 3; states 1 and 2 are WizardState pages.
            Assert.Null(host.PestModel.TranslationPestState(3));
            // A page that no wizard showed is disposed without its controls.
            ((Control)((WizardState)host.PestModel.TranslationPestState(1)).Control).Dispose();
            ((Control)((WizardState)host.PestModel.TranslationPestState(2)).Control).Dispose();
        }

        /// <summary>
        /// kx is the only parameter, so Tied can be picked with nothing to tie it to, and IsTiedTo
        /// stays null.
        /// </summary>
        [Fact]
        public void ALoneParameterCanBeTied()
        {
            Host host = TestHost.Start();
            ParameterTests.ParametersChanged(host.Sample.ConceptualModel.Id, ParameterTests.PilotPointSet(host, "kx"));
            PestParameterPlugin kx = Parameter(host, "kx");
            kx.IsForPEST = true;
            FormWizard wizard = host.PestRunSettings();
            ((UltraTreeNode)TestHost.Find<UltraTree>(wizard, "ultraTreeObservationGroup").Nodes[0].Nodes[0]).CheckedState = CheckState.Checked;
            wizard.Next();
            DataGridView review = TestHost.Find<DataGridView>(wizard, "pestParameterDataGrid");

            // The user clicks the transformation cell and picks Tied.
            review.CurrentCell = review.Rows[0].Cells["Transformation"];
            // OnCellClick is called through reflection, as a mouse click would be, so the grid
            // opens its combo editor for the cell.
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(review, new object[] { new DataGridViewCellEventArgs(review.CurrentCell.ColumnIndex, 0) });
            ((ComboBox)review.EditingControl).SelectedItem = "Tied";
            // EndEdit commits the picked value to the cell before Next reads the grid.
            review.EndEdit();
            wizard.Next();

            Assert.Equal("Tied", kx.Transformation);
            Assert.Null(kx.IsTiedTo);
        }

        /// <summary>
        /// WritePestInput writes the control, bores, instruction, sample, mod2obs and template
        /// files into the run folder and returns the project it filled.
        /// </summary>
        [Fact]
        public void WritePestInputWritesTheRunFilesAndFillsThePestProject()
        {
            Host host = SampleForPest();
            PestInput input = new PestInput(host);

            PestProject project = host.WritePestInput();

            Assert.Equal("#Parameter Estimation and Uncertainty Analysis (PEST) Package", File.ReadLines(Path.Combine(input.RunFolder, "sample.PST")).First());
            Assert.Equal("BH1 250 250 2", File.ReadAllLines(Path.Combine(input.RunFolder, "pest.bores.dat"))[0]);
            Assert.Equal(10, File.ReadAllLines(Path.Combine(input.RunFolder, "pest.heads.ins")).Length);
            Assert.Equal(9, File.ReadAllLines(Path.Combine(input.RunFolder, "pest.heads.smp")).Length);
            Assert.Equal("01/01/2010", File.ReadAllLines(Path.Combine(input.RunFolder, "pest.mod2obs.in"))[8]);
            Assert.Equal(9, File.ReadAllLines(Path.Combine(input.RunFolder, "pp1_kx.tpl")).Length);
            Assert.Equal("pg_1 150 150 1 #pg_1         #", File.ReadAllLines(Path.Combine(input.RunFolder, "pp1_kx.tpl"))[0]);

            // Two parameter groups come back, pg and pg_2.
            Assert.Equal(new[] { "pg", "pg_2" }, project.B_ParameterGroups.ParameterGroups.Select(g => g.Pargpnme));
            Parameter first = project.C_Parameters.Parameters[0];
            // kx's first point is named pg_1 and is tied to pg_2_1, ss's first point, with bounds
            // 1e-3 and 1.
            Assert.Equal(new object[] { "pg_1", "kx", 1, "Tied", "pg_2_1", 1e-3, 1.0 },
                new object[] { first.ParNme, first.ParType, first.ParZone, first.ParTrans, first.TiedTo, first.ParLBnd, first.ParUBnd });
            // 18 parameters are 9 points for each of kx and ss.
            Assert.Equal(18, project.C_Parameters.Parameters.Count);
            Assert.Equal(new[] { "H1" }, project.D_ObservationGroupSection.ObservationGroups.Select(g => g.ObgNme));
            // An observation name that repeats gets a _2 suffix, as the fourth name shows.
            Assert.Equal(new[] { "OH01-31-2010", "OH02-28-2010", "OH03-31-2010", "OH01-31-2010_2" },
                project.E_Observations.Observations.Take(4).Select(o => o.ObsNme));
            Assert.Equal(9, project.E_Observations.Observations.Count);
        }

        [Fact]
        public void UnusedPilotPointsAreLeftOutAndHardPointsListed()
        {
            // The context is built for kx, and its two flag functions are replaced so that the
            // point chosen by index decides what is written.
            Host host = SampleForPest();
            PestInput input = new PestInput(host);
            PilotPointPlugin set = host.PilotPointSets().Single();
            PestProject project = new PestProject();
            MemoryStream coordinates = new MemoryStream();
            Dictionary<string, object> context = input.PilotPointContext(Parameter(host, "kx"), coordinates, new MemoryStream());
            // Every point but index 0 is used, so 8 of the 9 are written.
            context["GetPilotPointUsedFlag"] = (Func<Guid, string, int, int, bool>)((id, type, zone, index) => index != 0);
            context["GetHardPointOptionForPilotPoint"] = (Func<Guid, string, int, int, bool>)((id, type, zone, index) => index == 1);

            // The files take decimal points whatever the culture.
            TestHost.InCulture("de-DE", () => set.UpdatePestModel(project, context));

            Assert.Equal(8, project.C_Parameters.Parameters.Count);
            Assert.Equal(8, System.Text.Encoding.UTF8.GetString(coordinates.ToArray()).Trim().Split('\n').Length);
            Assert.Equal("pg_1 150 500 1 0.5005", System.Text.Encoding.UTF8.GetString(coordinates.ToArray()).Split('\n')[0].Trim());
            // Point 0 is left out, so point 1 is the first one written and takes the name pg_1; as
            // the hard point, it is the only one in HardPointList.
            Assert.Equal(new[] { "pg_1" }, ((Dictionary<string, double>)context["HardPointList"]).Keys);
        }

        [Fact]
        public void SampleFileKeepsAPointWhereTheDecimalSeparatorIsAComma()
        {
            Host host = SampleForPest();
            PestInput input = new PestInput(host);
            ObservationsDataPlugin group = (ObservationsDataPlugin)host.PestModel.Observations.GetObjectByIndex(0);
            // The group is written under de-DE, whose decimal separator is a comma; 95.2 must
            // still come out with a point.
            TestHost.InCulture("de-DE", () => group.UpdatePestModel(new PestProject(), input.ObservationContext(group)));

            Assert.Equal("BH1 01/31/2010 00:00:00 95.2", File.ReadAllLines(Path.Combine(input.RunFolder, "pest.heads.smp"))[0]);
        }

        [Fact]
        public void AMissingRunFolderIsReported()
        {
            Host host = SampleForPest();
            PestInput input = new PestInput(host);
            ObservationsDataPlugin group = (ObservationsDataPlugin)host.PestModel.Observations.GetObjectByIndex(0);
            Directory.Delete(input.RunFolder, true);

            // Writing into a folder that has been deleted throws InternalException, with a message
            // that starts with a fixed prefix.
            InternalException reported = Assert.Throws<InternalException>(() => group.UpdatePestModel(new PestProject(), input.ObservationContext(group)));

            Assert.StartsWith("The PEST observations could not be written: ", reported.Message);
            // Through WritePestInput the same failure shows one message and returns null instead
            // of a project.
            Assert.Single(TestHost.Answering(DialogResult.OK, () => Assert.Null(host.WritePestInput())));
        }

        /// <summary>
        /// The sample with the PEST parameters kx and ss of a set of its raw points.
        /// </summary>
        private static Host SampleWithParameters()
        {
            Host host = TestHost.Start();
            // A single set of the raw points carries both kx and ss, so each type gets one
            // parameter.
            ParameterTests.ParametersChanged(host.Sample.ConceptualModel.Id, ParameterTests.PilotPointSet(host, "kx", "ss"));
            return host;
        }

        /// <summary>
        /// The sample with kx tied to ss, both optimized in all their zones, and its head group
        /// marked for PEST.
        /// </summary>
        private static Host SampleForPest()
        {
            Host host = SampleWithParameters();
            foreach (PestParameterPlugin parameter in host.Parameters())
            {
                // Each parameter is set to Log first; kx is then switched to Tied below.
                parameter.IsForPEST = true;
                parameter.Transformation = "Log";
                parameter.Zones().ForEach(z => z.UsedInOpt = true);
            }
            Parameter(host, "kx").Transformation = "Tied";
            // The tie is set after the loop, because the loop sets every transformation to Log.
            Parameter(host, "kx").IsTiedTo = Parameter(host, "ss");
            ((ObservationsDataPlugin)host.PestModel.Observations.GetObjectByIndex(0)).IsPESTGroup = true;
            return host;
        }

        private static PestParameterPlugin Parameter(Host host, string type)
        {
            // Single requires exactly one parameter of the type on the host.
            return host.Parameters().Single(p => p.ParamType == type);
        }
    }
}

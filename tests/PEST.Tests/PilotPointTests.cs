/*
 * Tests how pilot point sets are created, filled in and triangulated, how their parameter ranges
 * are checked, and how the collection and the delete action keep sets and parameters in step. Most
 * cases start from the sample that TestHost.Start returns and drive the real wizards: the test
 * fills the named controls, calls Next, Back or a preview, and reads the saved sets back from the
 * host. TestHost.Answering answers every message box with OK and returns the texts shown, so a
 * refused step can be checked by its message. The triangulation case runs through Program.Main in
 * a process of its own, which finds the static method by type and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using PestHost;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Workflow;
using Xunit;

namespace PEST.Tests
{
    /// <summary>
    /// Each test works on the host that TestHost.Start returns and calls Start again when it needs
    /// a fresh sample halfway through.
    /// </summary>
    public class PilotPointTests
    {
        /// <summary>
        /// The first pass makes a set from the first point source and kx and ss ranges; the second
        /// picks the well source and checks the well points it yields.
        /// </summary>
        [Fact]
        public void CreatePilotPointsWizardMakesASetWithItsRangesAndRefusesAnEmptyName()
        {
            Host host = TestHost.Start();
            FormWizard wizard = OpenWizard(() => TestHost.Action(host.PestModel.PestParameters, "Create Pilot Point Data").Execute(null));
            Assert.Equal("Create Pilot Points", wizard.Text);

            // Next with no name leaves the wizard on its first page, and exactly one message is
            // shown.
            List<string> refused = TestHost.Answering(DialogResult.OK, wizard.Next);
            Assert.Equal(0, wizard.CurrentIndex);
            Assert.Contains("Give the new pilot point set a name.", refused.Single());

            // Source index 0 yields the 9 points that the set's count is checked against below.
            TestHost.Find<ComboBox>(wizard, "cmbPointData").SelectedIndex = 0;
            TestHost.Find<TextBox>(wizard, "txtNewName").Text = "Sample set";
            wizard.Next();
            TestHost.Find<CheckBox>(wizard, "chkUse_kx").Checked = true;
            // Only kx's minimum is typed; its maximum and both bounds of ss come from what the
            // page fills in, which gives the ranges asserted below.
            TestHost.Find<TextBox>(wizard, "txtMin_kx").Text = "0.001";
            TestHost.Find<CheckBox>(wizard, "chkUse_ss").Checked = true;
            // This Next is the last step, so the set is saved here and becomes the host's only
            // one.
            wizard.Next();

            PilotPointPlugin set = host.PilotPointSets().Single();
            Assert.Equal("Sample set", set.Caption);
            Assert.Equal(9, set.Count);
            Assert.Equal(new[] { "kx 0.001..100000", "ss 0..1" }, set.ParamRanges.Select(r => r.ParamType + " " + r.Min + ".." + r.Max));
            // Each ticked type also gets a PEST parameter on the host, kx first, then ss.
            Assert.Equal(new[] { "kx", "ss" }, host.Parameters().Select(p => p.ParamType));

            // A well set gives its wells' screen mid-points.
            wizard = OpenWizard(() => TestHost.Action(host.PestModel.PestParameters, "Create Pilot Point Data").Execute(null));
            ComboBox sources = TestHost.Find<ComboBox>(wizard, "cmbPointData");
            // The source is chosen by its caption, so the test does not depend on where the combo
            // lists it.
            sources.SelectedIndex = sources.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("Observation wells");
            TestHost.Find<TextBox>(wizard, "txtNewName").Text = "Well set";
            wizard.Next();
            TestHost.Find<CheckBox>(wizard, "chkUse_kx").Checked = true;
            wizard.Next();
            // The first set stays in the host, so the new set is the last one.
            PilotPointPlugin wells = host.PilotPointSets().Last();
            Assert.Equal("Well set", wells.Caption);
            Assert.Equal(new[] { "250 250 50", "750 300 50", "500 750 50" },
                Enumerable.Range(0, wells.Count).Select(i => wells.GetPoint(i).X + " " + wells.GetPoint(i).Y + " " + wells.GetPoint(i).Z));
        }

        /// <summary>
        /// A negative distance is refused, 2000 saves nothing, and 500 saves a set named from the
        /// parameter, the zone and the method; the second half runs the generator directly with a
        /// layer added under the aquifer.
        /// </summary>
        [Fact]
        public void GapInfillingSavesASetPerZoneWithGapsForTheParameterAndRefusesABadDistance()
        {
            Host host = TestHost.Start();
            PestParameterPlugin kx = ParameterOfSet(host, "kx");

            // The only message is the refusal, shown before any set is made.
            Assert.Equal(new[] { "The maximum distance must be a positive number." }, GapInfilling(host, kx, "-5"));
            // At 2000 no message is shown and no set is added, so the host still holds just the
            // set that ParameterOfSet made.
            Assert.Empty(GapInfilling(host, kx, "2000"));
            Assert.Single(host.PilotPointSets());

            Assert.Empty(GapInfilling(host, kx, "500"));

            PilotPointPlugin infilled = host.PilotPointSets().Last();
            Assert.Equal("Hydraulic conductivity in x_Aquifer_GapInfilling", infilled.Caption);
            // The saved set carries the kx type, so the parameter can use it.
            Assert.True(infilled.IsParamDefined("kx"));
            // Tiles of 250 m from the zone's corner: those holding a raw point at 150, 500 or 850 m
            // get none, the others a point a quarter tile in.
            Assert.Equal(new[] { "125 375", "375 125", "375 375", "375 625", "375 875", "625 375", "875 375" },
                Enumerable.Range(0, infilled.Count).Select(i => infilled.GetPoint(i).X + " " + infilled.GetPoint(i).Y).OrderBy(s => s));

            // With a second layer under the aquifer's footprint each gap gets one point, halfway
            // between the upper layer's top and the lower layer's bottom.
            host = TestHost.Start();
            kx = ParameterOfSet(host, "kx");
            StructuralZonePlugin layer = host.Sample.Layer;
            // The new layer shares the upper layer's boundary, and its top is the upper layer's
            // bottom surface, so the two layers stack with no gap.
            StructuralZonePlugin below = new StructuralZonePlugin("Layer 2", layer.Boundary, layer.BottomSurface, new PlaneSurface(-100, 0, 0, (IMinMax)layer.Boundary));
            host.Plugins.Add(below);
            // The layer's id goes into the aquifer's structural zones, so the aquifer takes in
            // both layers.
            host.Sample.Aquifer.StructZones.Add(below.Id);
            // The generator runs without the wizard, on the first zone only and at 500, and its
            // result is read through the parameter's PilotPoints rather than the host's saved
            // sets.
            kx.GeneratePilotPoints_GapInfilling(new ProgressBarHelper(new ProgressBar()), kx.Zones().Take(1).ToList(), 500);
            IPoints generated = kx.PilotPoints().Last();
            Assert.Equal(7, generated.Count);
            // The expected Z is 0.005 * X; as a midpoint, this puts the upper top plus the lower
            // bottom at 0.01 * X for that point.
            Assert.Equal(0.005 * generated.GetPoint(0).X, generated.GetPoint(0).Z, 6);
            // The direct result is cleaned away, so the wizard run that follows saves a set of its
            // own, again with 7 points.
            kx.CleanGeneratedPilotPoints();
            Assert.Empty(GapInfilling(host, kx, "500"));
            Assert.Equal(7, host.PilotPointSets().Last().Count);
        }

        /// <summary>
        /// A refused preview, or a preview left with Back, must not keep Next from saving the 7
        /// points that a distance of 500 gives.
        /// </summary>
        [Fact]
        public void GapInfillingSavesThePointsAfterARefusedPreviewOrAPreviewLeftWithBack()
        {
            // A refused preview after a good one.
            Host host = TestHost.Start();
            FormWizard wizard = GenerationWizard(host, ParameterOfSet(host, "kx"), "rdbGapInfilling");
            TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones").SetItemChecked(0, true);
            // A good preview comes first, so the refused one that follows comes after points have
            // already been previewed.
            Preview(wizard, "500");
            Assert.Single(Preview(wizard, "-5"));
            // The distance is set back to 500 before Next, so the save uses the same distance as
            // the first preview.
            TestHost.Find<TextBox>(wizard, "textBoxInfillingDistance").Text = "500";
            wizard.Next();
            Assert.Equal(7, host.PilotPointSets().Last().Count);

            // A preview left with Back, the step entered again.
            host = TestHost.Start();
            wizard = GenerationWizard(host, ParameterOfSet(host, "kx"), "rdbGapInfilling");
            TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones").SetItemChecked(0, true);
            Preview(wizard, "500");
            // Back leaves the method step after the preview, and Next enters it again.
            wizard.Back();
            wizard.Next();
            // After the step is entered again, the zone is ticked again before Next saves.
            TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones").SetItemChecked(0, true);
            wizard.Next();
            Assert.Equal(7, host.PilotPointSets().Last().Count);
        }

        [Fact]
        public void TriangulationSavesTheCentroidsOfTheTrianglesOfTheZonesPilotPoints()
        {
            // The named method is run through Program.Main in a process of the test program.
            TestHost.RunInOwnProcess(typeof(PilotPointTests), nameof(Triangulation));
        }

        /// <summary>
        /// The triangulation runs tr.exe from the folder of the running program, so it runs in a
        /// process of the test program.
        /// </summary>
        internal static void Triangulation()
        {
            // Three points inside the lens are added below as a second kx set, so the zones hold
            // both the raw points and these.
            Host host = TestHost.Start();
            PestParameterPlugin kx = ParameterOfSet(host, "kx");
            PointListData inLens = new PointListData();
            inLens.Add(new PointData(300, 300, 50));
            inLens.Add(new PointData(400, 300, 50));
            inLens.Add(new PointData(350, 400, 50));
            ParameterTests.ParametersChanged(host.Sample.ConceptualModel.Id, ParameterTests.PilotPointSet(host, inLens, "kx"));

            FormWizard wizard = GenerationWizard(host, kx, "rdbTriangulation");
            CheckedListBox zones = TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones");
            // Both listed zones, the aquifer and the lens, are ticked, and each gets a
            // triangulated set of its own.
            zones.SetItemChecked(0, true);
            zones.SetItemChecked(1, true);
            // Next shows no message, so both zones were triangulated.
            Assert.Empty(TestHost.Answering(DialogResult.OK, wizard.Next));

            PilotPointPlugin centroids = host.PilotPointSets().Single(p => p.Caption == "Hydraulic conductivity in x_Aquifer_Triangulation");
            // The zone's 4 corners and the 12 points of the two sets make 2 * 16 - 4 - 2 = 26 triangles.
            Assert.Equal(26, centroids.Count);
            IPoint first = centroids.GetPoint(0);
            Assert.True(host.Sample.Aquifer.IsInside(first.X, first.Y, first.Z));
            // Z is the mean of 100 and 0.01 * X at the centroid, so each centroid lies midway in
            // height.
            Assert.Equal((100 + 0.01 * first.X) / 2, first.Z, 6);
            // The lens, defined by its extents, takes its boundary from its structural zone.
            PilotPointPlugin lens = host.PilotPointSets().Single(p => p.Caption == "Hydraulic conductivity in x_Lens_Triangulation");
            // The lens set is checked to be non-empty, and each of its points is checked to lie
            // inside the lens.
            Assert.NotEqual(0, lens.Count);
            Assert.All(Enumerable.Range(0, lens.Count).Select(lens.GetPoint), p => Assert.True(host.Sample.Lens.IsInside(p.X, p.Y, p.Z)));

            // A zone without structural zones is triangulated within its own polygon: the lens's
            // 4 corners and the 3 points inside make 2 * 7 - 4 - 2 = 8 triangles.
            PropertyZonePlugin drawn = new PropertyZonePlugin("Drawn", DefinitionMethod.ZoneExtents) { Polygon = host.Sample.LensZone.Boundary, UpperExtent = 80.0, LowerExtent = 20.0 };
            // The creator is called directly, outside the wizard, with the drawn zone and the
            // three lens points.
            Assert.Equal(8, new PilotPointTriangulationCreator(drawn, inLens, false, true).Create().Count);

            // Mid-points only, with no conceptual model selected: each edge of the 26 triangles over
            // the aquifer's 16 points gives one, 16 + 26 - 1 = 41.
            host = TestHost.Start();
            kx = ParameterOfSet(host, "kx");
            ParameterTests.ParametersChanged(host.Sample.ConceptualModel.Id, ParameterTests.PilotPointSet(host, inLens, "kx"));
            // With no current conceptual model, the wizard still generates from the zone that is
            // ticked.
            host.CMs.CurrentCM = null;
            wizard = GenerationWizard(host, kx, "rdbTriangulation");
            // Mid-points are turned on and centroids off, so the 41 points counted below are
            // mid-points only.
            TestHost.Find<CheckBox>(wizard, "chckBoxMidPoint").Checked = true;
            TestHost.Find<CheckBox>(wizard, "chckBoxCentroid").Checked = false;
            TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones").SetItemChecked(0, true);
            Assert.Empty(TestHost.Answering(DialogResult.OK, wizard.Next));
            Assert.Equal(41, host.PilotPointSets().Last().Count);
        }

        /// <summary>
        /// Two points in the zone are refused with one message, and the host keeps only the set the
        /// test began with.
        /// </summary>
        [Fact]
        public void TriangulationRefusesFewerThanThreePointsInTheZone()
        {
            Host host = TestHost.Start();
            PointListData two = new PointListData();
            two.Add(new PointData(100, 100, 50));
            two.Add(new PointData(900, 900, 50));
            // Both points are given as the kx set, so the zone holds these two points and no
            // others.
            PestParameterPlugin kx = ParameterOfSet(host, two, "kx");

            FormWizard wizard = GenerationWizard(host, kx, "rdbTriangulation");
            TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones").SetItemChecked(0, true);
            List<string> refused = TestHost.Answering(DialogResult.OK, wizard.Next);

            Assert.Equal(new[] { "The zone holds too few pilot points to triangulate." }, refused);
            Assert.Single(host.PilotPointSets());
        }

        /// <summary>
        /// A minimum of 1e-13 for kx, a maximum of 2 for sy and the type h each throw; ss from 0 to
        /// 1 is accepted.
        /// </summary>
        [Fact]
        public void RangesOutsideATypesBoundsAreRefused()
        {
            PilotPointPlugin pilotPoint = new PilotPointPlugin();

            Assert.Throws<ArgumentException>(() => pilotPoint.AddParameter("kx", PestRangeMethod.ManuallySpecified, 1e-13, 1));
            Assert.Throws<ArgumentException>(() => pilotPoint.AddParameter("sy", PestRangeMethod.ManuallySpecified, 0, 2));
            Assert.Throws<ArgumentException>(() => pilotPoint.AddParameter("h", PestRangeMethod.ManuallySpecified, 0, 1));
            pilotPoint.AddParameter("ss", PestRangeMethod.ManuallySpecified, 0, 1);
            // None of the refused calls leaves a parameter behind; only ss is listed.
            Assert.Equal(new[] { "ss" }, pilotPoint.Parameters);
        }

        /// <summary>
        /// A delete removes only a set that no parameter uses; a child created under the MODFLOW
        /// model is adopted and is dropped on DELETE_STAKEHOLDER; data saved without the child list
        /// adopts too.
        /// </summary>
        [Fact]
        public void ThePilotPointCollectionKeepsItsSetsChildrenAndStakeholders()
        {
            Host host = TestHost.Start();
            PilotPointsCollectionPlugin collection = (PilotPointsCollectionPlugin)host.PestModel.PilotPoints;
            PilotPointPlugin used = ParameterTests.PilotPointSet(host, "kx");
            PilotPointPlugin unused = ParameterTests.PilotPointSet(host);

            Send(Event_Type.OBJECT_DELETED, Event_Attr_List.OBJECT, used);
            Send(Event_Type.OBJECT_DELETED, Event_Attr_List.OBJECT, unused);
            // The set that kx uses stays after its delete event; the unused one is removed.
            Assert.Equal(new[] { used.Id }, host.PilotPointSets().Select(p => p.Id));

            Guid child = Guid.NewGuid();
            // Recording collects the REGISTER_STAKEHOLDER events sent while the two CHILD_CREATED
            // events run.
            List<IEvent> registered = TestHost.Recording(() =>
            {
                Send(Event_Type.CHILD_CREATED, Event_Attr_List.PARENT_ID, host.Sample.PestRun.Id, Event_Attr_List.CHILDREN, new List<Guid> { Guid.NewGuid() });
                Send(Event_Type.CHILD_CREATED, Event_Attr_List.PARENT_ID, host.Sample.ModflowModel.Id, Event_Attr_List.CHILDREN, new List<Guid> { child });
            }, Event_Type.REGISTER_STAKEHOLDER);
            // Only the child under the MODFLOW model is registered; the one under the PEST run is
            // ignored.
            Assert.Equal(new object[] { child }, registered.Select(e => e.GetAttribute(Event_Attr_List.STAKEHOLDER_ID)).ToArray());
            Assert.Equal(1, ((IPluginContainer)collection).ItemCount);

            Send(Event_Type.DELETE_STAKEHOLDER, Event_Attr_List.STAKEHOLDER_ID, child);
            Assert.Equal(0, ((IPluginContainer)collection).ItemCount);

            // A collection read from older data, saved before it had a child list, adopts too.
            SerializationInfo saved = new SerializationInfo(typeof(PilotPointsCollectionPlugin), new FormatterConverter());
            collection.GetObjectData(saved, new StreamingContext());
            SerializationInfo older = new SerializationInfo(typeof(PilotPointsCollectionPlugin), new FormatterConverter());
            // Every saved entry except m_childObjects is copied, which gives data from before the
            // collection kept a child list.
            foreach (SerializationEntry entry in saved)
            {
                if (entry.Name != "m_childObjects")
                {
                    older.AddValue(entry.Name, entry.Value, entry.ObjectType);
                }
            }
            // The serialization constructor has to cope without m_childObjects.
            PilotPointsCollectionPlugin loaded = new PilotPointsCollectionPlugin(older, new StreamingContext());
            Event created = new Event(null, Event_Type.CHILD_CREATED);
            created.SetAttribute(Event_Attr_List.PARENT_ID, host.Sample.ModflowModel.Id);
            created.SetAttribute(Event_Attr_List.CHILDREN, new List<Guid> { child });
            // The event goes straight to Command on the loaded collection, an object separate from
            // the host's.
            loaded.Command(created);
            Assert.Equal(1, ((IPluginContainer)loaded).ItemCount);
        }

        /// <summary>
        /// Deleting a set removes the parameter chosen for it and takes the set off the host; the
        /// set's points can still be read afterwards.
        /// </summary>
        [Fact]
        public void APilotPointsDeleteRemovesTheChosenParameterAndGivesItsPoints()
        {
            Host host = TestHost.Start();
            PestParameterPlugin kx = ParameterOfSet(host, "kx");
            PilotPointPlugin set = host.PilotPointSets().Single();
            // The host's ChooseParameterToDelete hook returns kx for whatever set it is given.
            host.ChooseParameterToDelete = pilotPoint => kx;

            TestHost.Action(set, "Delete").Execute(null);

            Assert.Empty(set.Parameters);
            Assert.Empty(host.PilotPointSets());
            // Point data stays readable after the delete: the first array holds 9 values, one per
            // raw point, and the schema's second entry names the columns.
            object[] points = set.GetObject("Point");
            Assert.Equal(9, ((double[])points[0]).Length);
            Assert.Equal(new[] { "X", "Y", "Z", "Primary", "Parts", "Key/0D" }, (string[])set.GetObject("Point/Schema")[1]);
        }

        /// <summary>
        /// The PEST parameter of the type, made for a pilot point set of the sample's raw points.
        /// </summary>
        private static PestParameterPlugin ParameterOfSet(Host host, string type)
        {
            return ParameterOfSet(host, host.Sample.RawPoints, type);
        }

        private static PestParameterPlugin ParameterOfSet(Host host, IPoints points, string type)
        {
            // Single requires exactly one parameter of the type on the host after the change.
            ParameterTests.ParametersChanged(host.Sample.ConceptualModel.Id, ParameterTests.PilotPointSet(host, points, type));
            return host.Parameters().Single(p => p.ParamType == type);
        }

        /// <summary>
        /// The parameter's pilot point generation wizard, on its second page with the method chosen.
        /// </summary>
        private static FormWizard GenerationWizard(Host host, PestParameterPlugin parameter, string method)
        {
            // OpenWizard first closes any wizard still open, so the new one is the only
            // FormWizard.
            FormWizard wizard = OpenWizard(() => TestHost.Action(parameter, "Generate PilotPoints for zones").Execute(null));
            TestHost.Find<RadioButton>(wizard, method).Checked = true;
            // This Next leaves the method page, so the caller starts on the method's own settings.
            wizard.Next();
            return wizard;
        }

        /// <summary>
        /// Fills the first zone's gaps at the distance given; returns the messages shown.
        /// </summary>
        private static List<string> GapInfilling(Host host, PestParameterPlugin parameter, string distance)
        {
            FormWizard wizard = GenerationWizard(host, parameter, "rdbGapInfilling");
            TestHost.Find<TextBox>(wizard, "textBoxInfillingDistance").Text = distance;
            TestHost.Find<CheckedListBox>(wizard, "checkedListBoxPropertyZones").SetItemChecked(0, true);
            // All messages that Next shows are answered with OK and returned; an empty list means
            // it went through.
            return TestHost.Answering(DialogResult.OK, wizard.Next);
        }

        /// <summary>
        /// Previews the gap infilling at the distance given; returns the messages shown.
        /// </summary>
        private static List<string> Preview(FormWizard wizard, string distance)
        {
            TestHost.Find<TextBox>(wizard, "textBoxInfillingDistance").Text = distance;
            // The preview click runs under Answering as well, so a refusal comes back as a message
            // instead of blocking.
            return TestHost.Answering(DialogResult.OK, TestHost.Find<Button>(wizard, "btnPreview").PerformClick);
        }

        private static FormWizard OpenWizard(Action open)
        {
            // The list is copied with ToList before closing, because closing a form changes
            // Application.OpenForms while it is being walked.
            foreach (FormWizard old in Application.OpenForms.OfType<FormWizard>().ToList())
            {
                old.Close();
            }
            open();
            // Single fails unless the action opened exactly one wizard.
            return Application.OpenForms.OfType<FormWizard>().Single();
        }

        private static void Send(Event_Type type, params object[] attributes)
        {
            Event sent = new Event(null, type);
            // The attributes come as pairs of type and value, so i steps by 2 and reads the value
            // at i + 1.
            for (int i = 0; i < attributes.Length; i += 2)
            {
                sent.SetAttribute((Event_Attr_List)attributes[i], attributes[i + 1]);
            }
            // The event goes out on the MessageBus singleton, so every listener registered there
            // receives it.
            MessageBus.Instance().SendEvent(sent);
        }
    }
}

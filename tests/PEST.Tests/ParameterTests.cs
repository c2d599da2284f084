/*
 * Tests how PEST parameters and zones follow pilot point sets and property zones. The changes
 * reach them through events sent on the MessageBus. A zone parameter finds its run's gridded input
 * by type and adopts the run's results. The helpers build pilot point sets the way the wizard does
 * and send the ignored-parameters-changed and run-result-ready events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PestHost;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Exceptions;
using Velroren.Welnenex.AquaMod.Interface;
using Xunit;

namespace PEST.Tests
{
    public class ParameterTests
    {
        [Fact]
        public void APilotPointSetGivesAParameterPerNewTypeWithItsZones()
        {
            Host host = TestHost.Start();
            PilotPointPlugin pilotPoint = PilotPointSet(host, "kx", "ss");

            // Recording returns only the events of the listed types sent during the call.
            List<IEvent> sent = TestHost.Recording(() => ParametersChanged(host.Sample.ConceptualModel.Id, pilotPoint),
                Event_Type.PestPilotPointsParameterAdded, Event_Type.PestPilotPointsRequestUpdate);

            Assert.Equal(new[] { "Hydraulic conductivity in x", "Specific storage" }, host.Parameters().Select(p => p.Caption));
            Assert.Equal(new[] { "kx", "ss" }, host.Parameters().Select(p => p.ParamType));
            Assert.Equal(new[] { "Aquifer", "Lens" }, host.Parameters().First().Zones().Select(z => ((IIdentifiable)z).Caption));
            // One "parameter added" event is sent per new type, and then a single update request.
            Assert.Equal(new[] { Event_Type.PestPilotPointsParameterAdded, Event_Type.PestPilotPointsParameterAdded, Event_Type.PestPilotPointsRequestUpdate },
                sent.Select(e => e.Type).ToArray());

            // A second set adds only its new type, sy, because kx already exists. A set sent under
            // an unknown conceptual model id adds nothing, so kz is absent.
            ParametersChanged(host.Sample.ConceptualModel.Id, PilotPointSet(host, "kx", "sy"));
            ParametersChanged(Guid.NewGuid(), PilotPointSet(host, "kz"));
            Assert.Equal(new[] { "kx", "ss", "sy" }, host.Parameters().Select(p => p.ParamType));
        }

        [Fact]
        public void AChangedPropertyZoneGetsZonesForEveryParameter()
        {
            Host host = TestHost.Start();
            ParametersChanged(host.Sample.ConceptualModel.Id, PilotPointSet(host, "kx", "ss"));

            // After the Lens geometry changes there are four zones; kx covers both property zones
            // and ss still only Aquifer.
            host.PropertyZoneGeometryChanged(host.Sample.Lens);

            IPestZones zones = (IPestZones)host.PestModel.PestZones;
            Assert.Equal(4, host.PestModel.PestZones.Count);
            Assert.Equal(2, zones.GetZones("kx").Count);
            Assert.Equal(new[] { "Aquifer" }, zones.GetZones("ss").Select(z => ((IIdentifiable)z).Caption));
        }

        [Fact]
        public void ZonesFollowThePropertyZonesCarryingTheirType()
        {
            Host host = TestHost.Start();
            IPestZones zones = (IPestZones)host.PestModel.PestZones;

            // Each call adds zones only for property zones that carry the type, so Lens gets a kx
            // zone but no ss zone.
            zones.AddParamZones("kx");
            zones.AddParamZones("ss");

            List<IPestZone> kx = zones.GetZones("kx");
            Assert.Equal(new[] { "Aquifer", "Lens" }, kx.Select(z => ((IIdentifiable)z).Caption));
            Assert.Equal(new[] { "Aquifer" }, zones.GetZones("ss").Select(z => ((IIdentifiable)z).Caption));

            // Deleting Lens removes its kx zone.
            host.DeletePropertyZone(host.Sample.Lens);
            Assert.Equal(new[] { "Aquifer" }, zones.GetZones("kx").Select(z => ((IIdentifiable)z).Caption));
            Event unrelated = new Event(this, Event_Type.DATA_OBJECT_DELETE);
            unrelated.SetAttribute(Event_Attr_List.DATA_OBJECT_ID, Guid.NewGuid());
            // A delete event for an id that no zone uses leaves both remaining zones, Aquifer for
            // kx and Aquifer for ss.
            MessageBus.Instance().SendEvent(unrelated);
            Assert.Equal(2, host.PestModel.PestZones.Count);
        }

        [Fact]
        public void ZoneParameterFindsTheRunsGriddedInputAndAdoptsItsResults()
        {
            Host host = TestHost.Start();
            ZoneParameterPlugin parameter = host.Sample.ZoneParameter;
            Guid conductivity = ((IIdentifiable)host.Sample.PestRun.GetObjectByIndex(0)).Id;
            Guid storage = ((IIdentifiable)host.Sample.PestRun.GetObjectByIndex(1)).Id;

            // The run input is chosen by ParamType: kx selects the run's first child and sy its
            // second, while h has no input and throws.
            Assert.Equal(conductivity, parameter.DataPluginId);
            parameter.ParamType = "sy";
            Assert.Equal(storage, parameter.DataPluginId);
            parameter.ParamType = "h";
            Assert.Throws<NotImplementedException>(() => parameter.DataPluginId);

            Guid[] results = { Guid.NewGuid(), Guid.NewGuid() };
            List<IEvent> added = TestHost.Recording(() =>
            {
                // The first result names a run other than the sample's, so only the second call
                // adds objects.
                ResultReady(Guid.NewGuid(), parameter.Id, results);
                ResultReady(host.Sample.PestRun.Id, parameter.Id, results);
            }, Event_Type.AddPluginObject);

            // Each result id is announced with one AddPluginObject event, in order, and then
            // enumerated as the parameter's children.
            Assert.Equal(results, added.Select(e => e.GetAttribute(Event_Attr_List.OBJECT_ID)).Cast<Guid>());
            List<Guid> children = new List<Guid>();
            foreach (Guid child in (IPluginContainer)parameter)
            {
                children.Add(child);
            }
            Assert.Equal(results, children);
        }

        /// <summary>
        /// A pilot point set of the points, by default the sample's raw points, with ranges of the
        /// types, as the wizard makes it.
        /// </summary>
        internal static PilotPointPlugin PilotPointSet(Host host, params string[] types)
        {
            return PilotPointSet(host, host.Sample.RawPoints, types);
        }

        internal static PilotPointPlugin PilotPointSet(Host host, IPoints points, params string[] types)
        {
            PilotPointPlugin pilotPoint = (PilotPointPlugin)((IPilotPoints)host.PestModel.PilotPoints).Create(points);
            foreach (string type in types)
            {
                // The lower bound is 1e-3 for types starting with "k" and 0 otherwise; the upper
                // bound is always 1.
                pilotPoint.AddParameter(type, PestRangeMethod.ManuallySpecified, type.StartsWith("k") ? 1e-3 : 0, 1);
            }
            return pilotPoint;
        }

        internal static void ParametersChanged(Guid cmId, IPilotPoint pilotPoint)
        {
            Event changed = new Event(null, Event_Type.PestPilotPointsIgnoredParametersChanged);
            // The event carries the conceptual model id, which the receiver compares with the
            // sample's, and the pilot point set itself.
            changed.SetAttribute(Event_Attr_List.Id, cmId);
            changed.SetAttribute(Event_Attr_List.PestPilotPointData, pilotPoint);
            MessageBus.Instance().SendEvent(changed);
        }

        private static void ResultReady(Guid runId, Guid parameterId, Guid[] results)
        {
            Event ready = new Event(null, Event_Type.ModelRunResultReady);
            ready.SetAttribute(Event_Attr_List.RUNID, runId);
            // The result ids are keyed by the id of the parameter they belong to.
            ready.SetAttribute(Event_Attr_List.RESULTRETURNIDS, new Dictionary<Guid, List<Guid>> { { parameterId, results.ToList() } });
            MessageBus.Instance().SendEvent(ready);
        }
    }
}

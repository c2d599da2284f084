/*
 * Tests saving and reading PEST objects. A project save and open must give every persistable
 * object back as a new instance whose serialized fields match the original, compared recursively
 * by AssertSameValues. Further tests check that fetching from the objects cache returns copies,
 * that each type's static delete removes the stored object, and that the project container's
 * factory gives one instance per container. SampleWithPestObjects builds the objects compared
 * here, and ObjectSettingsTests uses it too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PestHost;
using Portal.Infrastructure.Interface;
using Unity;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.AquaMod.Storage;
using Xunit;

namespace PEST.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void OpenProjectReadsEverySavedObjectBackWithItsValues()
        {
            Host host = SampleWithPestObjects();
            List<object> saved = Persistables(host);
            string file = Path.Combine(host.Project.DataRepository, "sample.pest");

            host.SaveProject(file);
            host.OpenProject(file);

            // The saved objects must span ten distinct types, so the round trip covers every PEST
            // type and not just one.
            Assert.Equal(10, saved.Select(o => o.GetType()).Distinct().Count());
            foreach (object original in saved)
            {
                // Each object is looked up by its id again after the open, and the new instance
                // must be another object.
                object read = host.Plugins.GetObjectById(((IIdentifiable)original).Id);
                Assert.NotSame(original, read);
                AssertSameValues(original, read, original.GetType().Name, 0);
            }
            PilotPointPlugin pilotPoint = host.PilotPointSets().Single();
            Assert.Equal(9, pilotPoint.Count);
            // The pilot point count of 9 and the kx maximum of 10 are those set in
            // SampleWithPestObjects.
            Assert.Equal(10, pilotPoint.ParamMax("kx", 0));
            ObservationsDataPlugin group = host.Plugins.GetPlugins(PluginType.OBSERVATION_DATA).Cast<ObservationsDataPlugin>().Single();
            Assert.Equal(9, group.Observations.Count);
            // The observation links are rebuilt after the open: the model's first observation
            // entry is the very group the plug-in manager holds.
            Assert.Same(group, host.PestModel.Observations.GetObjectByIndex(0));
        }

        [Fact]
        public void FetchFromTheCacheCopiesTheFieldsAndAddsNothing()
        {
            Host host = SampleWithPestObjects();
            PestZonePlugin zone = host.Plugins.GetPlugins(PluginType.PEST_OPTIMIZATION_ZONE).Cast<PestZonePlugin>().Single();
            // Save(null) stores the zone, and the first fetch puts it in the cache.
            zone.Save(null);
            PestZonePlugin cached = PestZonePlugin.GetPestZonePlugin(zone.Id);
            List<Guid> stored = Persistence.Instance.Ids.ToList();

            PestZonePlugin copy = PestZonePlugin.GetPestZonePlugin(zone.Id);

            // A second fetch returns a fresh copy with the same fields. The cache keeps its first
            // entry, and the store gains no ids.
            Assert.NotSame(cached, copy);
            Assert.Same(cached, ObjectsCache.Instance().GetObjectById(zone.Id));
            Assert.Equal(zone.PropertyZoneId, copy.PropertyZoneId);
            Assert.Equal(stored, Persistence.Instance.Ids);

            // A pilot point set no longer held by the plug-in manager is fetched by its id's text.
            PilotPointPlugin set = host.PilotPointSets().Single();
            // The set is saved before it is deleted from the manager, so the store still holds it
            // when it is fetched by its id's text.
            set.Save(null);
            host.Plugins.Delete(set.Id, true);
            Assert.Equal(9, PilotPointPlugin.GetPilotPointPlugin(set.Id.ToString()).Count);
        }

        [Fact]
        public void DeleteRemovesTheStoredObject()
        {
            Host host = SampleWithPestObjects();
            host.SaveProject(Path.Combine(host.Project.DataRepository, "sample.pest"));

            foreach (object plugin in Persistables(host))
            {
                Type type = plugin.GetType();
                Guid id = ((IIdentifiable)plugin).Id;
                // Each persistable type has a static Delete method named after the type and taking
                // a Guid, so it is invoked with a null target.
                type.GetMethod("Delete" + type.Name).Invoke(null, new object[] { id });
                Assert.DoesNotContain(id, Persistence.Instance.Ids);
            }
            // With the cache cleared, a fetch must go to the store, which no longer holds the zone
            // and throws KeyNotFoundException.
            ObjectsCache.Instance().Clear();
            Guid zoneId = host.Plugins.GetPlugins(PluginType.PEST_OPTIMIZATION_ZONE).Cast<IIdentifiable>().Single().Id;
            Assert.Throws<KeyNotFoundException>(() => PestZonePlugin.GetPestZonePlugin(zoneId));
        }

        [Fact]
        public void AutoFactoryGivesOneInstancePerProjectContainer()
        {
            TestHost.Start();
            // Repeated calls to the resolved factory give the same instance. After a fresh start
            // with a new project container, the factory gives a different one.
            Func<PestOptimizationModelPlugin> factory = Container.ProjectContainer.Resolve<Func<PestOptimizationModelPlugin>>();
            PestOptimizationModelPlugin first = factory();

            Assert.Same(first, factory());
            TestHost.Start();
            Assert.NotSame(first, Container.ProjectContainer.Resolve<Func<PestOptimizationModelPlugin>>()());
        }

        /// <summary>
        /// The sample with a pilot point set, a PEST parameter and a PEST zone.
        /// </summary>
        internal static Host SampleWithPestObjects()
        {
            Host host = TestHost.Start();
            PilotPointPlugin pilotPoint = (PilotPointPlugin)((IPilotPoints)host.PestModel.PilotPoints).Create(host.Sample.RawPoints);
            pilotPoint.Caption = "Set 1";
            // The kx range runs from 1e-3 to 10; the round trip checks the maximum of 10.
            pilotPoint.AddParameter("kx", PestRangeMethod.ManuallySpecified, 1e-3, 10);
            PestParameterPlugin parameter = (PestParameterPlugin)host.Plugins.InstantiatePlugin(PluginType.PEST_OPTIMIZATION_PARAMETER);
            parameter.ParamType = "kx";
            parameter.Caption = "Hydraulic conductivity in x";
            parameter.Transformation = "log";
            host.PestModel.PestParameters.Add(parameter);
            PestZonePlugin zone = (PestZonePlugin)host.Plugins.InstantiatePlugin(PluginType.PEST_OPTIMIZATION_ZONE);
            zone.ParamType = "kx";
            zone.PropertyZoneId = host.Sample.Aquifer.Id;
            host.PestModel.PestZones.Add(zone);
            return host;
        }

        private static List<object> Persistables(Host host)
        {
            // The plug-in manager is walked by index, and only the objects that implement
            // IPersistable are kept.
            return Enumerable.Range(0, host.Plugins.Count).Select(host.Plugins.GetObjectByIndex).Where(o => o is IPersistable).ToList();
        }

        /// <summary>
        /// Compares the serialized fields but the serialization mode, which holds the mode of the
        /// save in the copy read: plain values, collections item by item, identifiable
        /// objects by id, and the module's data objects field by field.
        /// </summary>
        private static void AssertSameValues(object expected, object actual, string path, int depth)
        {
            // A null expected value requires a null actual value.
            if (expected == null)
            {
                Assert.True(actual == null, path);
                return;
            }
            Type type = expected.GetType();
            // Strings are matched here, before the IEnumerable branch, so they are not compared
            // character by character.
            if (type.IsPrimitive || type.IsEnum || expected is string || expected is Guid || expected is DateTime)
            {
                Assert.True(expected.Equals(actual), path + ": " + expected + " <> " + actual);
            }
            else if (depth > 0 && expected is IIdentifiable)
            {
                Assert.Equal(((IIdentifiable)expected).Id, ((IIdentifiable)actual).Id);
            }
            else if (expected is IDictionary)
            {
                IDictionary other = (IDictionary)actual;
                Assert.Equal(((IDictionary)expected).Count, other.Count);
                foreach (DictionaryEntry entry in (IDictionary)expected)
                {
                    AssertSameValues(entry.Value, other[entry.Key], path + "[" + entry.Key + "]", depth + 1);
                }
            }
            else if (expected is IEnumerable)
            {
                object[] items = ((IEnumerable)expected).Cast<object>().ToArray();
                object[] others = ((IEnumerable)actual).Cast<object>().ToArray();
                Assert.True(items.Length == others.Length, path);
                for (int i = 0; i < items.Length; i++)
                {
                    AssertSameValues(items[i], others[i], path + "[" + i + "]", depth + 1);
                }
            }
            else if (depth == 0 || type.Assembly == typeof(PilotPointPlugin).Assembly || type == typeof(PointData))
            {
                // Every instance field is compared, private or public, except those marked
                // NonSerialized or of type SerializationMode.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsNotSerialized && f.FieldType != typeof(SerializationMode)))
                {
                    AssertSameValues(field.GetValue(expected), field.GetValue(actual), path + "." + field.Name, depth + 1);
                }
            }
        }
    }
}

/*
 * Checks the "Object Settings" action on the PEST objects. For each object, the settings store
 * keeps the object's name and id under its own id. For the pilot point set, the action opens a
 * settings form instead. When the action fails, the failure is shown to the user as a message
 * rather than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PestHost;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Backbone;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Interface;
using Xunit;

namespace PEST.Tests
{
    public class ObjectSettingsTests
    {
        [Fact]
        public void ObjectSettingsPutsEachObjectsSettingsInTheStore()
        {
            Host host = PersistenceTests.SampleWithPestObjects();
            IPestOptimizationModel model = host.PestModel;

            // Covers the PEST model, its parameter, zone, pilot point and observation collections,
            // and the sample's zone parameter; each one is cast to IIdentifiable below.
            foreach (object plugin in new object[] { model, model.PestParameters, model.PestZones, model.PilotPoints, model.Observations, host.Sample.ZoneParameter })
            {
                TestHost.Action(plugin, "Object Settings").Execute(null);
                IIdentifiable identifiable = (IIdentifiable)plugin;
                // The store is keyed by the object's id. Its "/General" table nests a
                // "/General/Info" table, which holds the caption as "Name" and the id as text
                // under "Id".
                PropertyTable general = (PropertyTable)ServiceManager.Services.Get<SettingsService>().Store.GetObject(identifiable.Id).Value["/General"];
                PropertyTable info = (PropertyTable)general["/General/Info"];
                Assert.Equal(identifiable.Caption, info["Name"]);
                Assert.Equal(identifiable.Id.ToString(), info["Id"]);
            }

            // The pilot point set is checked differently: Single requires exactly one FormSettings
            // to be open after its action runs.
            TestHost.Action(host.PilotPointSets().Single(), "Object Settings").Execute(null);
            FormSettings form = Application.OpenForms.OfType<FormSettings>().Single();
            // Closing the form leaves no settings form open for a later Single to count.
            form.Close();
        }

        [Fact]
        public void AFailureIsShownNotThrown()
        {
            Host host = TestHost.Start();
            // With null registered as the business facade, the action cannot get its data.
            Container.RegisterService<IBusinessFacade>(null);

            // Every dialog is answered with OK, and the texts it showed are returned; exactly one
            // message is expected and nothing is thrown.
            List<string> shown = TestHost.Answering(DialogResult.OK, () => TestHost.Action(host.PestModel, "Object Settings").Execute(null));

            Assert.Equal(new[] { "The settings cannot be shown." }, shown);
        }
    }
}

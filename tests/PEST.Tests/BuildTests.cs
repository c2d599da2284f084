using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Business;
using Velroren.Welnenex.AquaMod.Business.PEST;
using Velroren.Welnenex.AquaMod.Business.PEST.Gui;
using Velroren.Welnenex.AquaMod.Business.Plugins.PEST;
using Xunit;

namespace PEST.Tests
{
    public class BuildTests
    {
        [Theory]
        [InlineData(typeof(PestOptimizationModelPlugin))]
        [InlineData(typeof(PestParamCollectionPlugin))]
        [InlineData(typeof(PestZonesCollectionPlugin))]
        [InlineData(typeof(PilotPointsCollectionPlugin))]
        [InlineData(typeof(ObservationsCollectionPlugin))]
        [InlineData(typeof(ObservationsDataPlugin))]
        [InlineData(typeof(PilotPointPlugin))]
        [InlineData(typeof(ZoneParameterPlugin))]
        public void EachPluginReadsItsManifest(Type pluginType)
        {
            // The static constructor loads the embedded manifest and checks its type name.
            RuntimeHelpers.RunClassConstructor(pluginType.TypeHandle);
            object manifest = pluginType.GetField("m_manifest", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.Equal(pluginType.FullName, manifest.GetType().GetProperty("TypeName").GetValue(manifest));
        }

        [Fact]
        public void ControlsFindTheirLayoutResources()
        {
            TestHost.Start();

            GapInfillingParametersControl gapInfilling = new GapInfillingParametersControl(null);
            Control preview = gapInfilling.Controls.Find("btnPreview", true).Single();
            Assert.False(preview.Size.IsEmpty);
            Assert.NotEqual(0, preview.Location.Y);

            ObjectiveFunctionControl objectiveFunction = new ObjectiveFunctionControl(EditableChildModel.NewEditableChildModel());
            objectiveFunction.Initialize();
            ImageList images = (ImageList)typeof(ObjectiveFunctionControl).GetField("treeImageList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(objectiveFunction);
            Assert.Equal(new[] { "Folder.bmp" }, images.Images.Keys.Cast<string>());
        }
    }
}

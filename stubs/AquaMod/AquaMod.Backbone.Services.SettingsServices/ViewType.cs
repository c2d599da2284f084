// Stand-in for the host application: the kinds of view an object can be shown in; the view types
// given to RegisterExternalSettings are these names.
namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices
{
	public enum ViewType
	{
		Viewer,
		ThreeDimensional,
		Planar,
		Map,
		MapView,
		Local,
		DataSetViewer,
		GraphicsViewer
	}
}

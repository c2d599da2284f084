// Stand-in for the host application: the general part of a data object's settings window - the
// General tree (Info, Details, Statistics/General) and its pages.
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;

namespace Velroren.Welnenex.AquaMod.Backbone.WinForms
{
	public class DataObjectSettings
	{
		/// <summary>
		/// The settings' window tree; null when none is built yet.
		/// </summary>
		public GuiTemplate GetDataSettingsGuiTemplate(ObjectSettings settings)
		{
			return settings.GuiTemplate;
		}

		/// <summary>
		/// Gives the settings a new tree: General with Info, Details and Statistics, the last
		/// holding General. The plugin the settings belong to does not change the tree.
		/// </summary>
		public void InitDataSettingsGuiTemplate(ObjectSettings settings, object plugin)
		{
			GuiTemplate template = new GuiTemplate();
			TNode general = template.General;
			template.Add(general, "Info", "/Info");
			template.Add(general, "Details", "/Details");
			TNode statistics = template.Add(general, "Statistics", "/Statistics");
			template.Add(statistics, "General", "/General");
			settings.GuiTemplate = template;
		}

		/// <summary>
		/// Registers new general pages under their paths in settings.Pages, replacing any there.
		/// </summary>
		public void RegisterGeneralPages(ObjectSettings settings, object plugin)
		{
			PageBase[] pages = new PageBase[]
			{
				new PageGeneralStatistics(),
				new PageGeneralDetails(),
				new PageGeneralStatisticsGeneral()
			};
			foreach (PageBase page in pages)
			{
				settings.Pages[page.Path] = page;
			}
		}
	}
}

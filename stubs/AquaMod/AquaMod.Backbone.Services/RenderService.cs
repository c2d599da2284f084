// Stand-in for the host application: the render service's colour templates by category.
using System.Collections.Generic;
using System.Drawing;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;

namespace Velroren.Welnenex.AquaMod.Backbone.Services
{
	/// <summary>
	/// Offers two seven-break colour templates, kept by name in sorted key order.
	/// </summary>
	public class RenderService
	{
		private readonly SortedList<string, ColorTemplate> m_colorTemplates = new SortedList<string, ColorTemplate>();

		public RenderService()
		{
			m_colorTemplates.Add("Elevation", new ColorTemplate(
				Color.DarkGreen, Color.ForestGreen, Color.YellowGreen, Color.Khaki,
				Color.Peru, Color.SaddleBrown, Color.White));
			m_colorTemplates.Add("16. Colors [Rainbow]", new ColorTemplate(
				Color.Violet, Color.Indigo, Color.Blue, Color.Green,
				Color.Yellow, Color.Orange, Color.Red));
		}

		public SortedList<string, ColorTemplate> ColorTemplates
		{
			get { return m_colorTemplates; }
		}
	}
}

// Stand-in for the host application: the pages of a settings window by path.
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;

namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices
{
	public class SettingsPages
	{
		private readonly Dictionary<string, PageBase> m_pages = new Dictionary<string, PageBase>();

		/// <summary>
		/// The page at the path; a missing path gives null.
		/// </summary>
		public PageBase this[string path]
		{
			get
			{
				PageBase page;
				m_pages.TryGetValue(path, out page);
				return page;
			}
			set { m_pages[path] = value; }
		}
	}
}

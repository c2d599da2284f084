// Stand-in for the host application: the settings an object has in one view (its "/Style" table)
// and the pages of the view's settings.
namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices
{
	public class ExternalSettings
	{
		private readonly PropertyTable m_value = new PropertyTable();
		private readonly SettingsPages m_pages = new SettingsPages();
		private string m_viewType;

		/// <summary>
		/// The view's tables by path, e.g. "/Style".
		/// </summary>
		public PropertyTable Value
		{
			get { return m_value; }
		}

		public SettingsPages Pages
		{
			get { return m_pages; }
		}

		/// <summary>
		/// The type of the view, as given to ObjectSettings.SetViewer.
		/// </summary>
		public string ViewType
		{
			get { return m_viewType; }
			set { m_viewType = value; }
		}
	}
}

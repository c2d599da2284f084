// Stand-in for the host application: the settings of one object - its viewer independent tables
// by path, its pages, the tree of its settings window, and the settings of each view showing it.
using System;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Backbone.WinForms;

namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices
{
	public class ObjectSettings
	{
		#region Fields
		private readonly PropertyTable m_value = new PropertyTable();
		private readonly SettingsPages m_pages = new SettingsPages();
		private readonly Dictionary<Guid, ExternalSettings> m_externals = new Dictionary<Guid, ExternalSettings>();
		private GuiTemplate m_guiTemplate;
		#endregion

		#region Properties
		/// <summary>
		/// The registered tables by path, e.g. "/General".
		/// </summary>
		public PropertyTable Value
		{
			get { return m_value; }
		}

		/// <summary>
		/// The pages of the settings window by path.
		/// </summary>
		public SettingsPages Pages
		{
			get { return m_pages; }
		}

		/// <summary>
		/// The tree of the settings window; null until one is built.
		/// </summary>
		public GuiTemplate GuiTemplate
		{
			get { return m_guiTemplate; }
			set { m_guiTemplate = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Registers a viewer independent table under "/" + name.
		/// </summary>
		public void RegisterSettings(PropertyTable table, string name, string description)
		{
			Register(m_value, table, name, description);
		}

		/// <summary>
		/// Registers a table of the view under "/" + name in the view's settings, which are created
		/// when the view has none yet.
		/// </summary>
		public void RegisterSettings(Guid viewId, PropertyTable table, string name, string description)
		{
			ExternalSettings external = GetExternalSettings(viewId);
			if (external == null)
			{
				external = new ExternalSettings();
				m_externals[viewId] = external;
			}
			Register(external.Value, table, name, description);
		}

		/// <summary>
		/// The settings of the view; null when the view has none.
		/// </summary>
		public ExternalSettings GetExternalSettings(Guid viewId)
		{
			ExternalSettings external;
			m_externals.TryGetValue(viewId, out external);
			return external;
		}

		/// <summary>
		/// Gives the view of this id and type the settings external.
		/// </summary>
		public void SetViewer(Guid viewId, string viewType, ExternalSettings external)
		{
			external.ViewType = viewType;
			m_externals[viewId] = external;
		}

		private static void Register(PropertyTable tables, PropertyTable table, string name, string description)
		{
			string path = "/" + name;
			table.Path = path;
			table.Description = description;
			tables[path] = table;
		}
		#endregion
	}
}

// Stand-in for the host application: the settings service and its store, which keeps the settings
// of every object by the object's id.
using System;
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices
{
	public class SettingsService
	{
		private readonly SettingsStore m_store = new SettingsStore();

		public SettingsStore Store
		{
			get { return m_store; }
		}
	}

	public class SettingsStore
	{
		private readonly Dictionary<Guid, ObjectSettings> m_objects = new Dictionary<Guid, ObjectSettings>();

		/// <summary>
		/// The settings of the object; the first request for an id creates them empty, so this
		/// never gives null.
		/// </summary>
		public ObjectSettings GetObject(Guid id)
		{
			ObjectSettings settings;
			if (!m_objects.TryGetValue(id, out settings))
			{
				settings = new ObjectSettings();
				m_objects[id] = settings;
			}
			return settings;
		}

		/// <summary>
		/// Makes the object with this id use the given settings.
		/// </summary>
		public void SetObject(Guid id, ObjectSettings settings)
		{
			m_objects[id] = settings;
		}
	}
}

// Stand-in for the host application: a settings table, i.e. values by key; a value may itself be a
// table, kept under its path (e.g. "/General" holds "/General/Info").
using System;
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Backbone
{
	public class PropertyTable : PropertyBag
	{
		#region Fields
		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		private string m_path;
		private string m_description;
		#endregion

		#region Constructors
		public PropertyTable()
		{
		}

		public PropertyTable(string path)
		{
			m_path = path;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The table's path among the object's settings, e.g. "/General/Info".
		/// </summary>
		public string Path
		{
			get { return m_path; }
			set { m_path = value; }
		}

		/// <summary>
		/// The description given when the table was registered with an object's settings.
		/// </summary>
		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		/// <summary>
		/// The value under the key; a missing key gives null.
		/// </summary>
		public object this[string key]
		{
			get
			{
				object value;
				m_values.TryGetValue(key, out value);
				return value;
			}
			set { m_values[key] = value; }
		}

		/// <summary>
		/// The keys in the order they were first set.
		/// </summary>
		public IEnumerable<string> Keys
		{
			get { return m_values.Keys; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Calls register for this table, then for every table nested in it, at any depth.
		/// The owner is handed on to the nested tables' visits.
		/// </summary>
		public void Register1(object owner, Action<PropertyTable> register)
		{
			register(this);
			foreach (object value in m_values.Values)
			{
				PropertyTable table = value as PropertyTable;
				if (table != null)
				{
					table.Register1(owner, register);
				}
			}
		}
		#endregion
	}
}

// Stand-in for the host application: the property bag that every settings table is, with the
// descriptions of the properties shown on the style pages.
using System;
using System.Collections.Generic;

namespace Velroren.Welnenex.AquaMod.Backbone
{
	/// <summary>
	/// Describes one property of a bag: its name (a settings path), its type, and the category
	/// and description the settings window shows.
	/// </summary>
	public class PropertySpec
	{
		private readonly string m_name;
		private readonly Type m_type;
		private readonly string m_category;
		private readonly string m_description;

		public PropertySpec(string name, Type type, string category, string description)
		{
			m_name = name;
			m_type = type;
			m_category = category;
			m_description = description;
		}

		public string Name
		{
			get { return m_name; }
		}

		public Type Type
		{
			get { return m_type; }
		}

		public string Category
		{
			get { return m_category; }
		}

		public string Description
		{
			get { return m_description; }
		}
	}

	/// <summary>
	/// A bag of described properties; PropertyTable holds the values.
	/// </summary>
	public class PropertyBag
	{
		private readonly List<PropertySpec> m_properties = new List<PropertySpec>();

		public List<PropertySpec> Properties
		{
			get { return m_properties; }
		}
	}
}

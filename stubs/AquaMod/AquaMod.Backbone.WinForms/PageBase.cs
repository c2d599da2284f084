// Stand-in for the host application: a page of the settings window; it lists the values of the
// table at its path.
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace Velroren.Welnenex.AquaMod.Backbone.WinForms
{
	public class PageBase : UserControl
	{
		#region Fields
		private readonly ListView m_values;
		private string m_path;
		#endregion

		public PageBase()
		{
			m_values = new ListView();
			m_values.Dock = DockStyle.Fill;
			m_values.View = View.Details;
			m_values.FullRowSelect = true;
			m_values.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			m_values.Columns.Add("Name", 150);
			m_values.Columns.Add("Value", 250);
			Controls.Add(m_values);
		}

		#region Properties
		/// <summary>
		/// The path of the settings the page shows, e.g. "/General/Details".
		/// </summary>
		public string Path
		{
			get { return m_path; }
			set { m_path = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Calls register for this page, then for the pages it holds.
		/// </summary>
		public void Register(object owner, Action<PageBase> register)
		{
			register(this);
			RegisterHeldPages(this, owner, register);
		}

		/// <summary>
		/// Lists the table's values (nested tables have their own pages); null clears the list.
		/// </summary>
		public virtual void ShowTable(PropertyTable table)
		{
			m_values.Items.Clear();
			if (table == null)
			{
				return;
			}

			foreach (string key in table.Keys)
			{
				object value = table[key];
				if (!(value is PropertyTable))
				{
					m_values.Items.Add(new ListViewItem(new string[] { key, Format(value) }));
				}
			}
		}

		private static void RegisterHeldPages(Control parent, object owner, Action<PageBase> register)
		{
			foreach (Control control in parent.Controls)
			{
				PageBase page = control as PageBase;
				if (page != null)
				{
					page.Register(owner, register);
				}
				else
				{
					RegisterHeldPages(control, owner, register);
				}
			}
		}

		private static string Format(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}

			IDictionary dictionary = value as IDictionary;
			if (dictionary != null)
			{
				StringBuilder text = new StringBuilder();
				foreach (DictionaryEntry entry in dictionary)
				{
					text.AppendFormat("{0}{1} = {2}", text.Length > 0 ? "; " : "", entry.Key, Format(entry.Value));
				}
				return text.ToString();
			}

			if (value is Array)
			{
				StringBuilder text = new StringBuilder();
				foreach (object item in (Array)value)
				{
					text.AppendFormat("{0}{1}", text.Length > 0 ? ", " : "", Format(item));
				}
				return text.ToString();
			}

			return value.ToString();
		}
		#endregion
	}
}

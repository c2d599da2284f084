// Stand-in for the host application: the settings window of an object - the tree of its settings
// on the left, the page of the chosen node on the right.
using System;
using System.Drawing;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates;
using Velroren.Welnenex.AquaMod.Backbone.Utility;

namespace Velroren.Welnenex.AquaMod.Backbone.WinForms
{
	public class FormSettings : Form
	{
		#region Fields
		private readonly ObjectSettings m_settings;
		private readonly ExternalSettings m_external;
		private readonly TreeView m_tree;
		private readonly Label m_caption;
		private readonly Panel m_pageHost;
		private readonly PageBase m_defaultPage = new PageBase();
		#endregion

		/// <summary>
		/// Shows the settings of owner: the general tree of its GuiTemplate (or of its tables when
		/// it has none) and the style of the view viewId, if the object has settings there.
		/// userData is kept in Tag.
		/// </summary>
		public FormSettings(ObjectSettings settings, Guid viewId, object owner, object userData)
		{
			m_settings = settings;
			m_external = settings.GetExternalSettings(viewId);
			Tag = userData;

			Text = "Settings - " + ObjectName(settings, owner);
			Size = new Size(640, 420);
			StartPosition = FormStartPosition.CenterParent;

			m_pageHost = new Panel();
			m_pageHost.Dock = DockStyle.Fill;

			m_caption = new Label();
			m_caption.Dock = DockStyle.Top;
			m_caption.Height = 24;
			m_caption.TextAlign = ContentAlignment.MiddleLeft;

			m_tree = new TreeView();
			m_tree.Dock = DockStyle.Left;
			m_tree.Width = 200;
			m_tree.HideSelection = false;
			m_tree.AfterSelect += new TreeViewEventHandler(OnAfterSelect);

			Controls.Add(m_pageHost);
			Controls.Add(m_caption);
			Controls.Add(m_tree);

			FillTree();
		}

		#region Tree
		private void FillTree()
		{
			GuiTemplate template = m_settings.GuiTemplate;
			if (template != null)
			{
				AddTemplateNode(m_tree.Nodes, template.General);
			}
			else
			{
				AddTableNodes(m_tree.Nodes, m_settings.Value);
			}

			if (m_external != null)
			{
				AddTableNodes(m_tree.Nodes, m_external.Value);
			}

			m_tree.ExpandAll();
			if (m_tree.Nodes.Count > 0)
			{
				m_tree.SelectedNode = m_tree.Nodes[0];
			}
		}

		private static void AddTemplateNode(TreeNodeCollection nodes, TNode node)
		{
			TreeNode treeNode = nodes.Add(node.Text);
			treeNode.Tag = node.Path;
			foreach (TNode child in node.Nodes)
			{
				AddTemplateNode(treeNode.Nodes, child);
			}
		}

		/// <summary>
		/// A node for every table nested in table, named after the last part of its path.
		/// </summary>
		private static void AddTableNodes(TreeNodeCollection nodes, PropertyTable table)
		{
			foreach (string key in table.Keys)
			{
				PropertyTable nested = table[key] as PropertyTable;
				if (nested != null)
				{
					string path = nested.Path ?? key;
					TreeNode treeNode = nodes.Add(path.Substring(path.LastIndexOf('/') + 1));
					treeNode.Tag = path;
					AddTableNodes(treeNode.Nodes, nested);
				}
			}
		}
		#endregion

		#region Pages
		private void OnAfterSelect(object sender, TreeViewEventArgs e)
		{
			string path = (string)e.Node.Tag;
			PropertyTable table = FindTable(m_settings.Value, path);
			PageBase page = m_settings.Pages[path];
			if (m_external != null)
			{
				table = table ?? FindTable(m_external.Value, path);
				page = m_external.Pages[path] ?? page;
			}
			page = page ?? m_defaultPage;

			m_caption.Text = table != null && table.Description != null
				? e.Node.Text + " - " + table.Description
				: e.Node.Text;

			m_pageHost.Controls.Clear();
			page.ShowTable(table);
			page.Dock = DockStyle.Fill;
			m_pageHost.Controls.Add(page);
		}

		private static PropertyTable FindTable(PropertyTable root, string path)
		{
			PropertyTable found = null;
			root.Register1(null, delegate(PropertyTable table)
			{
				if (found == null && table.Path == path)
				{
					found = table;
				}
			});
			return found;
		}

		/// <summary>
		/// The registered pages belong to the object's settings: they are taken off the window
		/// before it is disposed.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			m_pageHost.Controls.Clear();
			m_defaultPage.Dispose();
			base.OnFormClosed(e);
		}
		#endregion

		private static string ObjectName(ObjectSettings settings, object owner)
		{
			PropertyTable general = settings.Value[StringKey.Path_General] as PropertyTable;
			PropertyTable info = general == null ? null : general[StringKey.Path_General_Info] as PropertyTable;
			object name = info == null ? null : info["Name"];
			if (name != null)
			{
				return name.ToString();
			}
			return owner == null ? string.Empty : owner.ToString();
		}
	}
}

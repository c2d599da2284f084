// Stand-in for the host application: the tree of an object's settings window. The General branch
// holds the viewer independent pages ("/General/Info", ...), the Viewer branch ("/Style") the
// pages of the view's style.
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Backbone.Utility;

namespace Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices.Templates
{
	/// <summary>
	/// A node of the tree: its text and the path of the settings it shows.
	/// </summary>
	public class TNode
	{
		private readonly List<TNode> m_nodes = new List<TNode>();
		private string m_text;
		private string m_path;

		public TNode()
		{
		}

		public TNode(string text, string path)
		{
			m_text = text;
			m_path = path;
		}

		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public string Path
		{
			get { return m_path; }
			set { m_path = value; }
		}

		public List<TNode> Nodes
		{
			get { return m_nodes; }
		}
	}

	public class GuiTemplate
	{
		#region Fields
		private readonly TNode m_general = new TNode("General", StringKey.Path_General);
		private TNode m_viewer;
		#endregion

		#region Properties
		/// <summary>
		/// The root of the viewer independent pages, at "/General".
		/// </summary>
		public TNode General
		{
			get { return m_general; }
		}

		/// <summary>
		/// The root of the view's style pages; a node set here without a path becomes "/Style".
		/// </summary>
		public TNode Viewer
		{
			get { return m_viewer; }
			set
			{
				if (value != null && value.Path == null)
				{
					value.Path = StringKey.Path_Style;
					value.Text = "Style";
				}
				m_viewer = value;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds a node under parent; its path is the parent's path followed by path
		/// (e.g. "/General" and "/Info" give "/General/Info").
		/// </summary>
		public TNode Add(TNode parent, string text, string path)
		{
			TNode node = new TNode(text, parent.Path + path);
			parent.Nodes.Add(node);
			return node;
		}

		/// <summary>
		/// Removes the node of this path with its branch; removing the Viewer root clears Viewer.
		/// </summary>
		public void RemoveNode(string path)
		{
			if (m_viewer != null && m_viewer.Path == path)
			{
				m_viewer = null;
				return;
			}

			if (!RemoveNode(m_general, path) && m_viewer != null)
			{
				RemoveNode(m_viewer, path);
			}
		}

		private static bool RemoveNode(TNode parent, string path)
		{
			for (int i = 0; i < parent.Nodes.Count; i++)
			{
				if (parent.Nodes[i].Path == path)
				{
					parent.Nodes.RemoveAt(i);
					return true;
				}
				if (RemoveNode(parent.Nodes[i], path))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}

/*
 * Shows the host's plug-in objects as a tree and turns the user's clicks into calls on the host.
 * The tree is rebuilt from the plug-in manager each time the host raises TreeChanged and after
 * each action run from the menu, so nodes never outlive a change. The selected node is shared
 * state: a left or right click selects it, and it is read when the right-click menu opens and when
 * a pilot point asks which parameter to delete. The Project menu calls the host's own steps and
 * shows their results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Business.Plugins.PropertyZonePlugin;
using Velroren.Welnenex.AquaMod.Business.Utils;
using Velroren.Welnenex.AquaMod.Interface;
using Velroren.Welnenex.Aqualego.Business.DomainModel.Pest;

namespace PestHost
{
    /// <summary>
    /// The main window: the project's objects in a tree, whose right-click menu lists and runs the
    /// selected object's actions, and the host's own steps in the menu.
    /// </summary>
    public class MainForm : Form
    {
        private readonly Host m_host;
        private readonly TreeView m_tree = new TreeView();
        /// <summary>
        /// Cleared and refilled each time it opens, so it always lists the current selection's
        /// actions.
        /// </summary>
        private readonly ContextMenuStrip m_actions = new ContextMenuStrip();

        public MainForm(Host host)
        {
            m_host = host;
            Text = "PEST module - " + host.Sample.Project.Caption;
            ClientSize = new System.Drawing.Size(600, 700);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem project = new ToolStripMenuItem("Project");
            // The wizard is shown without blocking; making this form its owner keeps it above the
            // main window.
            project.DropDownItems.Add("PEST run settings...", null, (s, e) => host.PestRunSettings().Owner = this);
            project.DropDownItems.Add("Write PEST input", null, (s, e) => WritePestInput());
            project.DropDownItems.Add("Save project...", null, (s, e) => SaveProject());
            project.DropDownItems.Add("Open project...", null, (s, e) => OpenProject());
            project.DropDownItems.Add("Exit", null, (s, e) => Close());
            menu.Items.Add(project);

            m_tree.Dock = DockStyle.Fill;
            m_tree.ContextMenuStrip = m_actions;
            // A TreeView does not select on right click by itself; selecting here makes
            // SelectedNode the clicked node before the menu's Opening event reads it.
            m_tree.NodeMouseClick += (s, e) => m_tree.SelectedNode = e.Node;
            // Cancelling the opening hides the menu when the selected object offers no action.
            m_actions.Opening += (s, e) => e.Cancel = !ListActions();

            Controls.Add(m_tree);
            Controls.Add(menu);
            MainMenuStrip = menu;
            // Replaces the null the host set while registering services, so later error messages
            // have this window as their owner.
            Util.MainForm = this;
            host.TreeChanged += (s, e) => RefreshTree();
            host.RenameRequested += (s, e) => Rename(s);
            // A pilot point's Delete removes the parameter it is shown under.
            host.ChooseParameterToDelete = pilotPoint => m_tree.SelectedNode == null || m_tree.SelectedNode.Parent == null
                ? null : m_tree.SelectedNode.Parent.Tag as IPestParameter;
            m_tree.AfterLabelEdit += (s, e) =>
            {
                // Label is null when the user cancels the edit, and the caption is then left as it
                // was.
                if (e.Label != null)
                {
                    ((IIdentifiable)e.Node.Tag).Caption = e.Label;
                }
            };
            RefreshTree();
        }

        public TreeView Tree
        {
            get { return m_tree; }
        }

        /// <summary>
        /// Shows the objects without a parent and, below each, its children.
        /// </summary>
        public void RefreshTree()
        {
            // BeginUpdate suspends redrawing while every node is removed and re-added.
            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            for (int i = 0; i < m_host.Plugins.Count; i++)
            {
                object item = m_host.Plugins.GetObjectByIndex(i);
                // Only objects without a parent become roots; every other object is reached
                // through its parent's children.
                if (m_host.Plugins.GetParent(((IIdentifiable)item).Id) == Guid.Empty)
                {
                    m_tree.Nodes.Add(Node(item, new List<object>()));
                }
            }
            m_tree.ExpandAll();
            m_tree.EndUpdate();
        }

        /// <summary>
        /// Builds a node and its subtree recursively; ancestors holds the path from the root down
        /// to this item. A child already on that path is skipped, so a loop such as A under B under
        /// A ends after B instead of recursing forever. The item is removed again on return, so the
        /// same object can still appear in another branch.
        /// </summary>
        private TreeNode Node(object item, List<object> ancestors)
        {
            TreeNode node = new TreeNode(((IIdentifiable)item).Caption) { Tag = item };
            ancestors.Add(item);
            foreach (Guid id in m_host.Plugins.GetChildren(item))
            {
                object child = m_host.Plugins.GetObjectById(id);
                // An id with no object behind it is skipped.
                if (child != null && !ancestors.Contains(child))
                {
                    node.Nodes.Add(Node(child, ancestors));
                }
            }
            ancestors.Remove(item);
            return node;
        }

        /// <summary>
        /// Lets the user edit the object's caption in the tree, once the tree shows what the
        /// action that asked has done.
        /// </summary>
        private void Rename(object item)
        {
            // BeginInvoke runs this after the current handler returns, and so after Run has
            // rebuilt the tree; the node is searched for in the new tree, not in the one about to
            // be cleared.
            BeginInvoke((Action)(() =>
            {
                TreeNode node = Find(m_tree.Nodes, item);
                if (node != null)
                {
                    m_tree.LabelEdit = true;
                    node.BeginEdit();
                }
            }));
        }

        private static TreeNode Find(TreeNodeCollection nodes, object item)
        {
            foreach (TreeNode node in nodes)
            {
                // Depth-first search by reference; the first node tagged with the object wins.
                TreeNode found = node.Tag == item ? node : Find(node.Nodes, item);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the right-click menu with the selected object's actions; false when it has none.
        /// </summary>
        private bool ListActions()
        {
            m_actions.Items.Clear();
            // A node whose Tag is not a plug-in offers no actions.
            IPlugin plugin = m_tree.SelectedNode == null ? null : m_tree.SelectedNode.Tag as IPlugin;
            IActionList actions = plugin == null ? null : plugin.ActionList;
            for (int i = 0; actions != null && i < actions.Count; i++)
            {
                IAction action = actions.GetAction(i);
                // action is declared inside the loop body, so each menu item's handler runs its
                // own action.
                m_actions.Items.Add(action.Caption, null, (s, e) => Run(action)).Enabled = action.Enabled;
            }
            // Property zones get two extra items that call the host directly.
            PropertyZonePlugin zone = plugin as PropertyZonePlugin;
            if (zone != null)
            {
                m_actions.Items.Add("Property zone geometry changed", null, (s, e) => m_host.PropertyZoneGeometryChanged(zone));
                m_actions.Items.Add("Delete property zone", null, (s, e) => m_host.DeletePropertyZone(zone));
            }
            return m_actions.Items.Count > 0;
        }

        private void Run(IAction action)
        {
            try
            {
                // Errors are shown rather than thrown, and the tree is refreshed either way, since
                // the action may have changed objects before it failed.
                action.Execute(null);
            }
            catch (Exception ex)
            {
                Util.ShowErrorMsg(ex.Message);
            }
            RefreshTree();
        }

        /// <summary>
        /// Writes the PEST input and lists what the PEST project holds.
        /// </summary>
        private void WritePestInput()
        {
            PestProject pest = m_host.WritePestInput();
            // Null means writing failed and the host has already shown the error.
            if (pest == null)
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            text.AppendLine("Parameter groups: " + string.Join(", ", pest.B_ParameterGroups.ParameterGroups.Select(g => g.Pargpnme)));
            foreach (Parameter parameter in pest.C_Parameters.Parameters)
            {
                text.AppendLine(string.Format("Parameter {0} {1} zone {2} {3} {4} [{5}, {6}] tied to {7}", parameter.ParNme, parameter.ParType,
                    parameter.ParZone, parameter.ParTrans, parameter.ParVal, parameter.ParLBnd, parameter.ParUBnd, parameter.TiedTo));
            }
            text.AppendLine("Observation groups: " + string.Join(", ", pest.D_ObservationGroupSection.ObservationGroups.Select(g => g.ObgNme)));
            foreach (Observation observation in pest.E_Observations.Observations)
            {
                text.AppendLine(string.Format("Observation {0} {1} {2} weight {3}", observation.ObsNme, observation.ObgNme, observation.ObsVal, observation.Weight));
            }
            // The summary is modal and is disposed when it closes.
            using (Form summary = new Form { Text = "PEST input", ClientSize = new System.Drawing.Size(600, 400) })
            {
                summary.Controls.Add(new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = text.ToString() });
                summary.ShowDialog(this);
            }
        }

        private void SaveProject()
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PEST project|*.pest" })
            {
                // Cancelling the dialog saves nothing.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_host.SaveProject(dialog.FileName);
                }
            }
        }

        private void OpenProject()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "PEST project|*.pest" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    m_host.OpenProject(dialog.FileName);
                }
            }
        }
    }
}

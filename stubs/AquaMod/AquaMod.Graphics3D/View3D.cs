// Stand-in for the host application: the 3D viewer. The renderer is not rebuilt: this control keeps
// the objects added to it and lists them by caption.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velroren.Welnenex.AquaMod.Backbone.Services;
using Velroren.Welnenex.AquaMod.Backbone.Services.SettingsServices;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Graphics3D
{
    public class View3D : UserControl, IModel, IIdentifiable, IViewer
    {
        private readonly List<KeyValuePair<Guid, object>> m_objects = new List<KeyValuePair<Guid, object>>();
        private readonly ListBox m_list = new ListBox();

        public View3D()
        {
            Id = Guid.NewGuid();
            m_list.Dock = DockStyle.Fill;
            m_list.DisplayMember = "Caption";
            Controls.Add(m_list);
        }

        public Guid Id { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }

        public int Count
        {
            get { return m_objects.Count; }
        }

        /// <summary>
        /// Shows the object; the returned handle removes it again.
        /// </summary>
        public Guid Add(object item)
        {
            Guid handle = Guid.NewGuid();
            m_objects.Add(new KeyValuePair<Guid, object>(handle, item));
            m_list.Items.Add(item);
            return handle;
        }

        public void Remove(Guid handle)
        {
            int index = m_objects.FindIndex(o => o.Key == handle);
            if (index >= 0)
            {
                m_list.Items.Remove(m_objects[index].Value);
                m_objects.RemoveAt(index);
            }
        }

        public object GetObjectByIndex(int index)
        {
            return m_objects[index].Value;
        }

        public object GetObjectById(Guid id)
        {
            KeyValuePair<Guid, object> found = m_objects.Find(o => o.Value is IIdentifiable && ((IIdentifiable)o.Value).Id == id);
            return found.Value;
        }

        /// <summary>
        /// Gives the plug-in its style settings for this view.
        /// </summary>
        public void PrepareStyleSettings(object plugin)
        {
            ObjectSettings settings = ServiceManager.Services.Get<SettingsService>().Store.GetObject(((IIdentifiable)plugin).Id);
            if (settings.GetExternalSettings(Id) == null)
            {
                settings.RegisterSettings(Id, new Settings4Viewer(), "Style", "Viewer Dependent Settings");
            }
        }
    }
}

// Stand-in for the host application: a list of child objects, each kept in a wrapper that is found
// by the child's id.
using System;
using System.Collections.Generic;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Business
{
    [Serializable]
    public class EditableChildModel : IModel
    {
        private readonly List<EditableChildWrapper> m_children = new List<EditableChildWrapper>();

        public static EditableChildModel NewEditableChildModel()
        {
            return new EditableChildModel();
        }

        public int Count
        {
            get { return m_children.Count; }
        }

        public Guid Add(object item)
        {
            EditableChildWrapper wrapper = new EditableChildWrapper(item);
            m_children.Add(wrapper);
            return wrapper.Id;
        }

        public void Remove(Guid id)
        {
            m_children.RemoveAll(c => c.Id == id);
        }

        public object GetObjectById(Guid id)
        {
            return m_children.Find(c => c.Id == id);
        }

        public object GetObjectByIndex(int index)
        {
            return m_children[index];
        }
    }

    [Serializable]
    public class EditableChildWrapper
    {
        public EditableChildWrapper(object realObject)
        {
            RealObject = realObject;
        }

        public object RealObject { get; private set; }

        public Guid Id
        {
            get { return ((IIdentifiable)RealObject).Id; }
        }
    }
}

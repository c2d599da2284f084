// Stand-in for CSLA .NET: the description of a registered property.
using System;

namespace Csla
{
    [Serializable]
    public class PropertyInfo<T> : Csla.Core.IPropertyInfo
    {
        private string m_name;

        public PropertyInfo(string name)
        {
            m_name = name;
        }

        public string Name
        {
            get { return m_name; }
        }
    }
}

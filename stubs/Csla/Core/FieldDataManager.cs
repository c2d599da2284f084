// Stand-in for CSLA .NET: the field manager of a business object - the values of its
// registered properties set through SetProperty, and the saving of the child business
// objects among them.
using System;
using System.Collections.Generic;

namespace Csla.Core
{
    public class FieldDataManager
    {
        #region Fields

        private List<IPropertyInfo> m_registeredProperties;
        private Dictionary<string, object> m_values = new Dictionary<string, object>();

        #endregion

        internal FieldDataManager(List<IPropertyInfo> registeredProperties)
        {
            m_registeredProperties = registeredProperties;
        }

        internal void SetFieldData(IPropertyInfo propertyInfo, object value)
        {
            if (!m_registeredProperties.Contains(propertyInfo))
            {
                throw new InvalidOperationException("Property " + propertyInfo.Name + " is not registered");
            }
            m_values[propertyInfo.Name] = value;
        }

        /// <summary>
        /// Saves every dirty business object held as a registered property value of the parent.
        /// </summary>
        public void UpdateChildren(object parent)
        {
            foreach (object value in m_values.Values)
            {
                BusinessBase child = value as BusinessBase;
                if (child != null && child != parent)
                {
                    child.SaveObject();
                }
            }
        }
    }
}

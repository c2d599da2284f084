// Stand-in for CSLA .NET: the editable business object base class - registered properties
// read and written through their backing fields, and Save().
using System;
using System.Collections.Generic;
using Csla.Core;

namespace Csla
{
    [Serializable]
    public abstract class BusinessBase<T> : Csla.Core.BusinessBase
        where T : BusinessBase<T>
    {
        #region Registered properties

        private static List<IPropertyInfo> s_registeredProperties = new List<IPropertyInfo>();

        /// <summary>
        /// Registers a property of T; returns the same property info.
        /// </summary>
        protected static PropertyInfo<P> RegisterProperty<P>(PropertyInfo<P> info)
        {
            lock (s_registeredProperties)
            {
                s_registeredProperties.Add(info);
            }
            return info;
        }

        internal override List<IPropertyInfo> GetRegisteredProperties()
        {
            return s_registeredProperties;
        }

        protected P GetProperty<P>(PropertyInfo<P> propertyInfo, P field)
        {
            return field;
        }

        /// <summary>
        /// Writes the backing field; a changed value is kept by the field manager and marks
        /// the object dirty.
        /// </summary>
        protected void SetProperty<P>(PropertyInfo<P> propertyInfo, ref P field, P newValue)
        {
            if (!EqualityComparer<P>.Default.Equals(field, newValue))
            {
                field = newValue;
                FieldManager.SetFieldData(propertyInfo, newValue);
                MarkDirty();
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves the object through its own DataPortal_Insert or DataPortal_Update, and returns it.
        /// </summary>
        public T Save()
        {
            SaveObject();
            return (T)this;
        }

        #endregion
    }
}

// Stand-in for CSLA .NET: the non-generic part of an editable business object - its
// new/dirty state, its validation rules, its field manager, cloning, and the save
// step that the data portal methods of the object itself carry out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Csla.Validation;

namespace Csla.Core
{
    /// <summary>
    /// State and save logic shared by every <see cref="Csla.BusinessBase{T}"/>.
    /// </summary>
    [Serializable]
    public abstract class BusinessBase
    {
        #region Fields

        [NotUndoable]
        private bool m_isNew = true;
        [NotUndoable]
        private bool m_isDirty = true;

        [NonSerialized, NotUndoable]
        private ValidationRules m_validationRules;
        [NonSerialized, NotUndoable]
        private FieldDataManager m_fieldManager;

        #endregion

        #region State

        protected void MarkDirty()
        {
            m_isDirty = true;
        }

        protected internal void MarkNew()
        {
            m_isNew = true;
            MarkDirty();
        }

        protected internal void MarkOld()
        {
            m_isNew = false;
            m_isDirty = false;
        }

        #endregion

        #region Rules and fields

        /// <summary>
        /// The object's validation rules; AddAuthorizationRules and AddBusinessRules run once,
        /// when they are first asked for.
        /// </summary>
        protected ValidationRules ValidationRules
        {
            get
            {
                if (m_validationRules == null)
                {
                    m_validationRules = new ValidationRules(this);
                    AddAuthorizationRules();
                    AddBusinessRules();
                }
                return m_validationRules;
            }
        }

        /// <summary>
        /// Holds the values of the registered properties set through SetProperty.
        /// </summary>
        protected FieldDataManager FieldManager
        {
            get
            {
                if (m_fieldManager == null)
                {
                    m_fieldManager = new FieldDataManager(GetRegisteredProperties());
                }
                return m_fieldManager;
            }
        }

        internal abstract List<IPropertyInfo> GetRegisteredProperties();

        protected virtual void AddBusinessRules()
        {
        }

        protected virtual void AddAuthorizationRules()
        {
        }

        #endregion

        #region Identity

        /// <summary>
        /// The value that identifies the object.
        /// </summary>
        protected abstract object GetIdValue();

        public override string ToString()
        {
            object id = GetIdValue();
            return id == null ? string.Empty : id.ToString();
        }

        #endregion

        #region Clone

        /// <summary>
        /// A deep copy of the object, made by serializing and deserializing it.
        /// </summary>
        protected virtual object GetClone()
        {
            BinaryFormatter formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        #endregion

        #region Data portal methods

        protected virtual void DataPortal_Create()
        {
            ValidationRules.CheckRules();
        }

        protected abstract void DataPortal_Insert();

        protected abstract void DataPortal_Update();

        protected abstract void DataPortal_DeleteSelf();

        /// <summary>
        /// Saves the object when it is dirty, after checking its rules: a new one through
        /// DataPortal_Insert, an old one through DataPortal_Update; both leave it old and clean.
        /// </summary>
        internal void SaveObject()
        {
            if (!m_isDirty)
            {
                return;
            }
            ValidationRules.CheckRules();
            if (m_isNew)
            {
                DataPortal_Insert();
            }
            else
            {
                DataPortal_Update();
            }
            MarkOld();
        }

        #endregion
    }
}

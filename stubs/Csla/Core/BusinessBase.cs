// Stand-in for CSLA .NET: the non-generic part of an editable business object - its
// new/dirty/deleted state, its validation rules, its field manager, cloning, and the save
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
        [NotUndoable]
        private bool m_isDeleted;

        [NonSerialized, NotUndoable]
        private ValidationRules m_validationRules;
        [NonSerialized, NotUndoable]
        private FieldDataManager m_fieldManager;

        #endregion

        #region State

        /// <summary>
        /// True until the object has been fetched from or saved to the data store.
        /// </summary>
        public bool IsNew
        {
            get { return m_isNew; }
        }

        /// <summary>
        /// True when the object has changes not yet saved.
        /// </summary>
        public bool IsDirty
        {
            get { return m_isDirty; }
        }

        /// <summary>
        /// True when the object is marked for deletion by the next <c>Save()</c>.
        /// </summary>
        public bool IsDeleted
        {
            get { return m_isDeleted; }
        }

        /// <summary>
        /// Marks the object for deletion; the next <c>Save()</c> calls DataPortal_DeleteSelf.
        /// </summary>
        public void Delete()
        {
            m_isDeleted = true;
            MarkDirty();
        }

        protected void MarkDirty()
        {
            m_isDirty = true;
        }

        protected internal void MarkNew()
        {
            m_isNew = true;
            m_isDeleted = false;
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
        /// Saves the object when it is dirty: a deleted object through DataPortal_DeleteSelf
        /// (it is new again afterwards), a new one through DataPortal_Insert, an old one through
        /// DataPortal_Update (both leave it old and clean). Throws ValidationException when the
        /// rules of an object that is not deleted are broken.
        /// </summary>
        internal void SaveObject()
        {
            if (!m_isDirty)
            {
                return;
            }
            if (m_isDeleted)
            {
                if (!m_isNew)
                {
                    DataPortal_DeleteSelf();
                }
                MarkNew();
                return;
            }

            ValidationRules.CheckRules();
            if (!ValidationRules.IsValid)
            {
                throw new ValidationException("Object is not valid and can not be saved: " +
                    ValidationRules.BrokenRulesText);
            }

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

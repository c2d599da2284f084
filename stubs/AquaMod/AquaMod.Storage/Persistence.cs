// Stand-in for the host application: the persistence layer, an in-memory store of serialized copies
// of the plug-ins keyed by id, which the whole project can be saved to a file from and loaded back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Portal.Infrastructure.Interface;
using Velroren.Welnenex.AquaMod.Business.Managers;
using Velroren.Welnenex.AquaMod.Interface;

namespace Velroren.Welnenex.AquaMod.Storage
{
    public interface IPersistence : IDisposable
    {
        IDisposable InStream(Guid id);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SkipSerializationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeAsIdAttribute : Attribute
    {
    }

    public class Persistence : IPersistence
    {
        private static readonly Persistence m_instance = new Persistence();
        private Dictionary<Guid, byte[]> m_store = new Dictionary<Guid, byte[]>();

        public static Persistence Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// The ids of the objects stored.
        /// </summary>
        public IEnumerable<Guid> Ids
        {
            get { return new List<Guid>(m_store.Keys); }
        }

        /// <summary>
        /// A copy of the stored object of the id.
        /// </summary>
        public object Read(Guid id)
        {
            using (MemoryStream stream = new MemoryStream(m_store[id]))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// Empties the store and the cache, as for a new project.
        /// </summary>
        public void Clear()
        {
            m_store.Clear();
            ObjectsCache.Instance().Clear();
        }

        /// <summary>
        /// Writes a serialized copy of the object under its id.
        /// </summary>
        public void DoInsertUpdate(string path, object obj, object data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, obj);
                m_store[((IIdentifiable)obj).Id] = stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the stored copy of the id back into the target; data receives the copy read.
        /// </summary>
        public void DataPortal_Fetch(Guid id, object target, ref object data)
        {
            if (!m_store.ContainsKey(id))
            {
                throw new KeyNotFoundException(String.Format("No object with id {0} is stored", id));
            }
            data = Read(id);
            ObjectFieldsCopy(data, target);
        }

        public void Delete(Guid id)
        {
            m_store.Remove(id);
            ObjectsCache.Instance().Remove(id);
        }

        /// <summary>
        /// Copies every instance field of the target's class from the source.
        /// </summary>
        public void ObjectFieldsCopy(object source, object target)
        {
            foreach (FieldInfo field in Fields(target.GetType()))
            {
                field.SetValue(target, field.GetValue(source));
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context, object obj)
        {
            foreach (FieldInfo field in Fields(obj.GetType()))
            {
                if (!field.IsNotSerialized)
                {
                    info.AddValue(field.Name, field.GetValue(obj), field.FieldType);
                }
            }
        }

        public void SetObjectData(SerializationInfo info, StreamingContext context, object obj)
        {
            foreach (SerializationEntry entry in info)
            {
                FieldInfo field = obj.GetType().GetField(entry.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null)
                {
                    field.SetValue(obj, entry.Value);
                }
            }
        }

        public void SaveToFile(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                new BinaryFormatter().Serialize(stream, m_store);
            }
        }

        public void LoadFromFile(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                m_store = (Dictionary<Guid, byte[]>)new BinaryFormatter().Deserialize(stream);
            }
            ObjectsCache.Instance().Clear();
        }

        public IDisposable InStream(Guid id)
        {
            return this;
        }

        public void Dispose()
        {
        }

        private static FieldInfo[] Fields(Type type)
        {
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }

    /// <summary>
    /// The objects already read from the store, by id.
    /// </summary>
    public class ObjectsCache
    {
        private static readonly ObjectsCache m_instance = new ObjectsCache();
        private readonly Dictionary<Guid, object> m_objects = new Dictionary<Guid, object>();

        public static ObjectsCache Instance()
        {
            return m_instance;
        }

        public object GetObjectById(Guid id)
        {
            object obj;
            m_objects.TryGetValue(id, out obj);
            return obj;
        }

        public void Add(object obj)
        {
            m_objects[((IIdentifiable)obj).Id] = obj;
        }

        public void Remove(Guid id)
        {
            m_objects.Remove(id);
        }

        public void Clear()
        {
            m_objects.Clear();
        }
    }

    /// <summary>
    /// Makes an object read from the store the one the plug-in manager holds under its id.
    /// </summary>
    public static class Parenter
    {
        public static void ForceOwnership(Guid id, object obj)
        {
            ForceOwnership(id, obj, true);
        }

        public static void ForceOwnership(Guid id, object obj, bool recursive)
        {
            PluginManager manager = Container.GetService<IPluginManager>() as PluginManager;
            if (manager != null)
            {
                manager.Replace(obj);
            }
        }
    }
}

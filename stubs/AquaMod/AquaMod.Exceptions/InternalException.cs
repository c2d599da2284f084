// Stand-in for the host application: the host's exception for internal errors, with an error code.
using System;

namespace Velroren.Welnenex.AquaMod.Exceptions
{
    public class InternalException : ApplicationException
    {
        public enum Errors
        {
            Unknown,
            UnExpectedError,
            Serialize,
            SerializeObject,
            GetSerializedObject,
            PluginCollectionSerialize,
            PluginCollectionDeserialize,
            InvalidConfiguration,
            TaskSerializationError__s,
            DIRECTORY_NOT_FOUND_ERROR,
            SerializationFault,
            Serialization_InstantiateClass,
            Persistence_SavePlugin
        }

        public InternalException(string message)
            : this(Errors.Unknown, message, null)
        {
        }

        public InternalException(Enum error, string message)
            : this(error, message, null)
        {
        }

        public InternalException(Enum error, string message, Exception inner)
            : base(message, inner)
        {
            Error = error;
        }

        public Enum Error { get; private set; }
    }
}

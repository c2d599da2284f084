// Stand-in for CSLA .NET: thrown by Save() when the object's validation rules are broken.
using System;

namespace Csla.Validation
{
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }
    }
}

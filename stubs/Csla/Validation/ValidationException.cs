// Stand-in for CSLA .NET: the exception Save() throws when the object's validation rules are
// broken.
using System;

namespace Csla.Validation
{
    [Serializable]
    public class ValidationException : Exception
    {
    }
}

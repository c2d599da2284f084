// Stand-in for CSLA .NET: the attributes its business objects carry. This data portal always
// runs in the caller's process and opens no transaction (the module's persistence enlists in
// none), and there is no undo; so these attributes only mark their fields and methods.
using System;

namespace Csla
{
    /// <summary>
    /// Marks a field that an undo snapshot leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NotUndoableAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a data portal method that runs on the client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RunLocalAttribute : Attribute
    {
    }

    public enum TransactionalTypes
    {
        TransactionScope
    }

    /// <summary>
    /// Marks a data portal method with the kind of transaction it runs in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TransactionalAttribute : Attribute
    {
        public TransactionalAttribute(TransactionalTypes transactionType)
        {
        }
    }
}

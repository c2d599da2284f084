// Stand-in for CSLA .NET: what a registered property is known by, whatever its type.
namespace Csla.Core
{
    public interface IPropertyInfo
    {
        string Name { get; }
    }
}

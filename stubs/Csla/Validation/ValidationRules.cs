// Stand-in for CSLA .NET: the validation rules of a business object. The module's objects add
// no rule, so checking them finds none broken.
namespace Csla.Validation
{
    public class ValidationRules
    {
        internal ValidationRules(object target)
        {
        }

        public void CheckRules()
        {
        }
    }
}

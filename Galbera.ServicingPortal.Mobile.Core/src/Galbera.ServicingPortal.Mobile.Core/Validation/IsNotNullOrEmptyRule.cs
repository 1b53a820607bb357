/*
 * Validation rule that fails for a null value or for any value whose string form is empty or only
 * whitespace.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Validation
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null) return false;
            return !string.IsNullOrWhiteSpace($"{value}");
        }
    }
}

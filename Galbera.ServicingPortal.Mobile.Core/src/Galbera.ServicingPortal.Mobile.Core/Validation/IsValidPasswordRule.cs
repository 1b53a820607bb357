/*
 * Validation rule that matches the value's string form against a replaceable regex; the default
 * needs 8 to 20 allowed characters, with at least one uppercase letter, one digit and one listed
 * symbol.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Validation
{
    public class IsValidPasswordRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return RegexPassword.IsMatch($"{value}");
        }

        public System.Text.RegularExpressions.Regex RegexPassword { get; set; } = new System.Text.RegularExpressions.Regex(@"^(?=.*[A-Z])(?=.*\d)(?=.*[¡!@#$%*¿?\-_.\(\)])[A-Za-z\d¡!@#$%*¿?\-\(\)&]{8,20}$");
    }
}

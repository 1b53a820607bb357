/*
 * Validation rule that accepts a value only when MailAddress parses its string form and the parsed
 * address matches that text exactly.
 */
using System.Net.Mail;

namespace Galbera.ServicingPortal.Mobile.Core.Validation
{
    public class IsValidEmailRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            try
            {
                var addr = new MailAddress($"{value}");
                return addr.Address == $"{value}";
            }
            catch
            {
                return false;
            }
        }
    }
}

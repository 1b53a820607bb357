/*
 * Declares a contravariant validation rule with a settable message and a bool Check on a T.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Validation
{
    public interface IValidationRule<in T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}

/*
 * Names three linking keys: email, policy number and phone number.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum LinkedByValue
    {
        Email,
        PolicyNumber,
        PhoneNumber
    }
}

/*
 * Email kinds for ICustomerCommService.SendEmailConfirmation; values start at 1, so 0 names none.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum CcPublishType
    {
        SignUp = 1,
        ChangeEmail = 2,
        ChangePassword = 3,
        ForgotPassword = 4,
        Payment = 5
    }
}

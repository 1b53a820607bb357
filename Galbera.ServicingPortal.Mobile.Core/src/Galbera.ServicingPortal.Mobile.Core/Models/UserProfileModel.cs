/*
 * Plain profile holder with no JSON attributes: email, user name, first and last name, and an
 * IsCAUser flag.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class UserProfileModel : BaseApiResponseModel
    {
        public string Email { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public bool IsCAUser { get; set; }
    }
}

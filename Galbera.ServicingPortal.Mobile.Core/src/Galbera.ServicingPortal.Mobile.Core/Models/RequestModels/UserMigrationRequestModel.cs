/*
 * An IRequestModel with no data; its constructor does nothing.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    public class UserMigrationRequestModel : IRequestModel
    {
        public UserMigrationRequestModel()
        {

        }
    }
}

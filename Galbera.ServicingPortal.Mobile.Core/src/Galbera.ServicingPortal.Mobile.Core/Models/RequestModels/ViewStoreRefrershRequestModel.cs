/*
 * Carries a policy summary id and a category id as int, while other models here hold these ids as
 * long.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    public class ViewStoreRefrershRequestModel
    {
        public int PolicySummaryId { get; set; }

        public int CategoryId { get; set; }
    }
}

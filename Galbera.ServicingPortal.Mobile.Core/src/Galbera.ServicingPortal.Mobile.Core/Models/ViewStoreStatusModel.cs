/*
 * Status reply for a tracked request, holding status text, a track id, a message body and a UUID.
 * GetStatus turns the status text into a PollingStatus.
 */
using Newtonsoft.Json;
using Galbera.ServicingPortal.Mobile.Core.Enums;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ViewStoreStatusModel : BaseApiResponseModel
    {
        public string Status { get; set; }
        public string TrackId { get; set; }
        public string MessageBody { get; set; }
        public string UUID { get; set; }

        public PollingStatus GetStatus()
        {
            var status = PollingStatus.None;

            // Matches are exact and case-sensitive. Any other text, including null or "success",
            // leaves PollingStatus.None.
            switch (Status)
            {
                case "Pending": status = PollingStatus.Pending; break;
                case "InProgress": status = PollingStatus.InProgress; break;
                case "Success": status = PollingStatus.Success; break;
                case "Failure": status = PollingStatus.Failure; break;
            }

            return status;
        }
    }
}

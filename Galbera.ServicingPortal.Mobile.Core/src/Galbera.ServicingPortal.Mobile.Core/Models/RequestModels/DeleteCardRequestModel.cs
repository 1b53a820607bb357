/*
 * Request naming a policy summary id and a payment mapping Guid. Because both are value types,
 * they stay 0 and Guid.Empty unless set.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using System;
using Xamarin.Essentials;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    public class DeleteCardRequestModel : IRequestModel
    {
        /// <summary>
        /// Gets or sets the PolicySummaryId.
        /// </summary>
        public long PolicySummaryId { get; set; }

        public Guid PaymentMappingId { get; set; }
    }
}

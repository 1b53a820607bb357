using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    /// <summary>
    /// LinkedByValue is passed through as an int. Dob is nullable, so an unset date is sent as null
    /// rather than DateTime.MinValue.
    /// </summary>
    public class LinkPolicyRequestModel : IRequestModel
    {
        //
        // Summary:
        //     Gets or sets the LinkedByValue.
        public int LinkedByValue { get; set; }

        //
        // Summary:
        //     Gets or sets the PolicyNumber.
        public string PolicyNumber { get; set; }
        //
        // Summary:
        //     Gets or sets the PhoneNumber.
        public string PhoneNumber { get; set; }
        //
        // Summary:
        //     Gets or sets the Email.
        public string Email { get; set; }
        //
        // Summary:
        //     Gets or sets the Dob.
        public DateTime? Dob { get; set; }
        //
        // Summary:
        //     Gets or sets the ZipCode.
        public string ZipCode { get; set; }
    }
}

/*
 * Saved payment method as returned by the server, extended with bindable UI state for a list row.
 * The server fields are plain auto-properties. IsDelete, IsLastItemLineVisible and CardIcon go
 * through SetProperty so views update when they change, and none of those three is mapped by a
 * JsonProperty attribute.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class PaymentMethodsModel : BaseApiResponseModel
    {
        
        [JsonProperty(PropertyName = "paymentMappingId")]
        public Guid PaymentMappingId { get; set; }
        
        [JsonProperty(PropertyName = "policySummaryId")]
        public long PolicySummaryId { get; set; }
        
        [JsonProperty(PropertyName = "paymentType")]
        public string PaymentType { get; set; }
        
        [JsonProperty(PropertyName = "cardType")]
        public string CardType { get; set; }
        
        [JsonProperty(PropertyName = "number")]
        public string Number { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        //UI
        private bool _isDelete;
        public bool IsDelete
        {
            get
            {
                return _isDelete;
            }
            set
            {
                SetProperty(ref _isDelete, value);
            }
        }

        /// <summary>
        /// Defaults to true, unlike the other flag; callers must clear it explicitly.
        /// </summary>
        private bool _isLastItemLineVisible = true;
        public bool IsLastItemLineVisible
        {
            get
            {
                return _isLastItemLineVisible;
            }
            set
            {
                SetProperty(ref _isLastItemLineVisible, value);
            }
        }
        
        /// <summary>
        /// Null until a caller assigns an image; nothing here derives it from CardType.
        /// </summary>
        private ImageSource _cardIcon;
        public ImageSource CardIcon
        {
            get
            {
                return _cardIcon;
            }
            set
            {
                SetProperty(ref _cardIcon, value);
            }
        }
    }
}

/*
 * Bindable card entry with a name, a number and an IsDelete flag, each raising change notification
 * through SetProperty only when its value changes. Unlike the response models, it carries no
 * JsonProperty attributes and no base response type.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class CreditCardInfoModel : BaseModel
    {
        private string _cardName;
        public string CardName
        {
            get
            { 
                return _cardName;
            }
            set
            {
                SetProperty(ref _cardName, value);
            }
        }

        private string _cardNumber;
        public string CardNumber
        {
            get
            {
                return _cardNumber;
            }
            set
            {
                SetProperty(ref _cardNumber, value);
            }
        }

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
    }
}

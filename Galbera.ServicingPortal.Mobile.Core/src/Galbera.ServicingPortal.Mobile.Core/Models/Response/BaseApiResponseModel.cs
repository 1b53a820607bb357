/*
 * Shared base for API response models: a BaseModel implementing IResponseModel that carries an
 * Etag string.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class BaseApiResponseModel : BaseModel, Core.APIClient.Interface.IResponseModel
    {
        public string Etag { get; set; }

        public BaseApiResponseModel()
        {
        }
    }
}

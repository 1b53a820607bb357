/*
 * Response models must expose a settable Etag string; IRestApiClient's GetAsync results require
 * this.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface
{
    public interface IResponseModel
    {
        public string Etag { get; set; }
    }
}

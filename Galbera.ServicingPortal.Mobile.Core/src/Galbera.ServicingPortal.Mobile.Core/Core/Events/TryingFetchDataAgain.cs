/*
 * A Prism event that carries an IResponseModel when an updated response is fetched again.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
using Prism.Events;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Events
{
    public class TryingFetchUpdatedResponse : PubSubEvent<IResponseModel>
    {
    }
}

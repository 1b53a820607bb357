/*
 * A Prism event with no payload, published when the user signs out.
 */
using Prism.Events;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Events
{
    public class UserSignoutEvent : PubSubEvent
    {
    }
}

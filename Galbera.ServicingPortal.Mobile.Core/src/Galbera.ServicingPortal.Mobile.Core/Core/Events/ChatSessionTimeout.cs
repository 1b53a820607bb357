/*
 * A Prism event with no payload, signalling that a chat session timed out.
 */
using Prism.Events;

namespace Galbera.ServicingPortal.Mobile.Core.Core.Events
{
    public class ChatSessionTimeoutEvent : PubSubEvent
    {

    }
}

/*
 * Chooses a chat cell template for each message. A message whose ParticipantId equals the current
 * chat session's ParticipationId gets the outgoing cell, and every other message gets the incoming
 * cell. Both DataTemplates are built once per selector instance and reused for every item.
 */
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.TemplateSelectors
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate incomingDataTemplate;
        private readonly DataTemplate outgoingDataTemplate;

        public MessageTemplateSelector()
        {
            incomingDataTemplate = new DataTemplate(typeof(IncomingMessageViewCell));
            outgoingDataTemplate = new DataTemplate(typeof(OutgoingMessageViewCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Resolved from the App container on every call and before the try, so a resolution
            // failure is not caught here.
            var logger = (Application.Current as App).Container.Resolve<ILogger>();
            var sessionStore = (Application.Current as App).Container.Resolve<ISessionStore>();
            try
            {
                // Read before the item check. A missing chat session throws, is logged, and yields
                // null.
                var participantId = sessionStore.ChatSession.ParticipationId;
                var message = item as Message;
                if (message == null)
                {
                    // Items that are not Message get no template.
                    return null;
                }

                return (message.ParticipantId == participantId) ?
                        outgoingDataTemplate :
                        incomingDataTemplate;
            }
            catch (System.Exception ex)
            {
                logger.LogException(ex, "ChatSession or ParticipantId was null");
            }
            return null;
        }
    }
}

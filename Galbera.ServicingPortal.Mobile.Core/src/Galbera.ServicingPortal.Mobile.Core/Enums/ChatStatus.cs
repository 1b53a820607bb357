/*
 * States held in IChatManager.ChatStatus; NotStarted is the default value 0.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    public enum ChatStatus
    {
        NotStarted,
        StartedInInteractiveActiveMode,
        StartedInNonInteractiveActiveMode,
        Paused
    }
}

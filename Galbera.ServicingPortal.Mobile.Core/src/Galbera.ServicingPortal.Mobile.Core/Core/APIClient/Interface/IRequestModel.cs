/*
 * Marker interface with no members, used to type request model classes.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface
{
    public interface IRequestModel
    {
    }
}

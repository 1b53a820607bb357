/*
 * Holds a TrackId string and a KeepTrack flag on top of BaseModel.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Models
{
    public class ViewStoreRefreshModel : BaseModel
    {
        public string TrackId { get; set; }
        public bool KeepTrack { get; set; }
    }
}

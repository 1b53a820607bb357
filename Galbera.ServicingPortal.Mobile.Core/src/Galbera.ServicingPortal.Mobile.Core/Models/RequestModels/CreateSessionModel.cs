namespace Galbera.ServicingPortal.Mobile.Core.Models.RequestModels
{
    /// <summary>
    /// The lowercase name is also the serialized name, because no attribute renames it.
    /// </summary>
    public class CreateSessionModel
    {
        //
        // Summary:
        //     Gets or sets the sourceSystem.
        public string sourceSystem { get; set; }
    }
}

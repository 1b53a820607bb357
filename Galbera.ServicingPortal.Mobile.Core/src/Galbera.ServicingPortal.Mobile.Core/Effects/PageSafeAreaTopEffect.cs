using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Effects
{
    public class PageSafeAreaTopEffect : RoutingEffect
    {
        /// <summary>
        /// The id must match the "group.name" a platform effect is exported under.
        /// </summary>
        public PageSafeAreaTopEffect() : base("Galbera.PageSafeAreaTopEffect")
        {
        }
    }
}

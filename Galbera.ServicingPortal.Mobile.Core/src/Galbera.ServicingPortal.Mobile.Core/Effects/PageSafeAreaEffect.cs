using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Effects
{
    public class PageSafeAreaEffect : RoutingEffect
    {
        /// <summary>
        /// The id must match the "group.name" a platform effect is exported under.
        /// </summary>
        public PageSafeAreaEffect() : base("Galbera.PageSafeAreaEffect")
        {
        }
    }
}

using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Effects
{
    public class SafeAreaTopEffect : RoutingEffect
    {
        /// <summary>
        /// The id must match the "group.name" a platform effect is exported under.
        /// </summary>
        public SafeAreaTopEffect() : base("Galbera.SafeAreaTopEffect")
        {
        }
    }
}

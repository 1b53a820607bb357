using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Effects
{
    public class SafeAreaBottomEffect : RoutingEffect
    {
        /// <summary>
        /// The id must match the "group.name" a platform effect is exported under.
        /// </summary>
        public SafeAreaBottomEffect() : base("Galbera.SafeAreaBottomEffect")
        {
        }
    }
}

/*
 * An Entry subclass that adds no members, so it behaves as Entry.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Constants;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public class CustomEntry : Entry
    {
    }
}

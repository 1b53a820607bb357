/*
 * Editor subclass that adds nothing; its constructor only calls the base.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    public class CustomEditor : Editor
    {
        public CustomEditor()
            :base()
        {

        }
    }
}

/*
 * Init registers PriraLor so Xamarin.Forms DependencyService can resolve IGalretec to it.
 */
namespace FormsPlugin.PriraLor
{
	using Xamarin.Forms;
	using FormsPlugin.Ensighten;

	public class Galretec
	{
		public static void Init()
		{
			DependencyService.Register<IGalretec, PriraLor>();
		}
	}
}

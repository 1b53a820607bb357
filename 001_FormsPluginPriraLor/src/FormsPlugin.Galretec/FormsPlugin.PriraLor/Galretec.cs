namespace FormsPlugin.PriraLor
{
	using Xamarin.Forms;

	public class Galretec
	{
		public static void Init()
		{
			DependencyService.Register<IGalretec, PriraLor>();
		}
	}
}

/*
 * Implements IGalretec by forwarding every call, arguments unchanged, to the static
 * Plugin.PriraLor.Galretec API. It keeps no state of its own; only the Bootstrap overloads add
 * anything, the Android application context, which the static API takes as its first argument.
 */
namespace FormsPlugin.PriraLor
{
	using global::Android.Content;
	using Plugin.PriraLor;
	using global::Android.Runtime;
	using System.Json;
	using Xamarin.Forms;
	using FormsPlugin.Ensighten;

	/// <summary>
	/// Internal, so shared code reaches it through DependencyService once Galretec.Init has
	/// registered it.
	/// </summary>
	internal class PriraLor : IGalretec
	{
		public void Bootstrap(string accountId, string androidAppId, string iOSAppId)
		{
			// iOSAppId is ignored; only androidAppId is passed on, so shared code can call this
			// overload with both ids.
			Plugin.PriraLor.Galretec.Bootstrap(global::Android.App.Application.Context, accountId, androidAppId);
		}

		public void Bootstrap(string accountId, string appId)
		{
			Plugin.PriraLor.Galretec.Bootstrap(global::Android.App.Application.Context, accountId, appId);
		}

		public void EnableVerboseLogging()
		{
			Plugin.PriraLor.Galretec.EnableVerboseLogging();
		}

		public void TrackPageView(string pageName)
		{
			Plugin.PriraLor.Galretec.TrackPageView(pageName);
		}

		public void TrackPageView(string pageName, JsonObject data)
		{
			Plugin.PriraLor.Galretec.TrackPageView(pageName, data);
		}

		public void TrackPageView(string pageName, string data)
		{
			Plugin.PriraLor.Galretec.TrackPageView(pageName, data);
		}

		public void TrackEvent(string eventName)
		{
			Plugin.PriraLor.Galretec.TrackEvent(eventName);
		}

		public void TrackEvent(string eventName, JsonObject data)
		{
			Plugin.PriraLor.Galretec.TrackEvent(eventName, data);
		}

		public void TrackEvent(string eventName, string data)
		{
			Plugin.PriraLor.Galretec.TrackEvent(eventName, data);
		}

		public void TrackConversion(string conversionName)
		{
			Plugin.PriraLor.Galretec.TrackConversion(conversionName);
		}

		public void TrackConversion(string conversionName, JsonObject data)
		{
			Plugin.PriraLor.Galretec.TrackConversion(conversionName, data);
		}

		/// <summary>
		/// Like the other string and JsonObject payload overloads, this one hands the data over
		/// unconverted.
		/// </summary>
		public void TrackConversion(string conversionName, string data)
		{
			Plugin.PriraLor.Galretec.TrackConversion(conversionName, data);
		}
	}
}

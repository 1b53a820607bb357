/*
 * Builds per-user cache keys for three API responses. Each getter pulls the session store from the
 * running Prism application's container, joins the configured "baseUrl" with fixed path segments
 * through CombineUri, and appends "|" plus the value ParseAudienceFromToken returns for the
 * current access token when that value is non-empty. Keys are rebuilt on every read, so they
 * follow whatever token and profile the session store holds at that moment. Application.Current
 * must be a PrismApplicationBase, or the cast throws.
 */
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;

namespace Galbera.ServicingPortal.Mobile.Core.Core.APIClient
{
    public static class CacheKeyConstants
    {
        public static string BillingHomeCacheKey
        {
            get
            {
                var accessToken = ((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<Services.Authentication.ISessionStore>().AccessToken;

                string key = Helpers.UriHelper.CombineUri(AppConfigurations.Instance().GetValue("baseUrl"), "policy", "home");

                var idInToken = Helpers.JwtTokenHelper.ParseAudienceFromToken(accessToken);

                // With a parsed value of "abc" the key becomes the CombineUri result followed by
                // "|abc"; a null or empty value leaves the bare URL as the key.
                if (!string.IsNullOrEmpty(idInToken))
                {
                    key += $"|{idInToken}";
                }
                return key;
            }
        }

        public static string PaymentHistoryCacheKey
        {
            get
            {
                var accessToken = ((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<Services.Authentication.ISessionStore>().AccessToken;

                // A missing user profile falls back to 0, so the path segment becomes "0" rather
                // than the key failing to build.
                var policySummaryId = ((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<Services.Authentication.ISessionStore>().UserProfile?.PolicySummaryId ?? 0L;

                string key = Helpers.UriHelper.CombineUri(AppConfigurations.Instance().GetValue("baseUrl"), "payment", $"{policySummaryId}", "history");

                var idInToken = Helpers.JwtTokenHelper.ParseAudienceFromToken(accessToken);

                if (!string.IsNullOrEmpty(idInToken))
                {
                    key += $"|{idInToken}";
                }
                return key;
            }
        }

        public static string PolicySummaryCacheKey
        {
            get
            {
                var accessToken = ((Prism.PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<Services.Authentication.ISessionStore>().AccessToken;

                string key = Helpers.UriHelper.CombineUri(AppConfigurations.Instance().GetValue("baseUrl"), "policy", "summary");

                var idInToken = Helpers.JwtTokenHelper.ParseAudienceFromToken(accessToken);

                if (!string.IsNullOrEmpty(idInToken))
                {
                    key += $"|{idInToken}";
                }
                return key;
            }
        }
    }
}

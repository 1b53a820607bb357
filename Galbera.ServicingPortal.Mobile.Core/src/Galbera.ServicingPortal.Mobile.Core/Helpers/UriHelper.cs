using System.Linq;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public static class UriHelper
    {
        /// <summary>
        /// Joins the base url and the path segments with a single '/'
        /// </summary>
        public static string CombineUri(params string[] uriParts)
        {
            var parts = uriParts.Where(part => !string.IsNullOrEmpty(part)).ToList();
            return string.Join("/", parts.Select((part, index) => index == 0 ? part.TrimEnd('/') : part.Trim('/')));
        }
    }
}

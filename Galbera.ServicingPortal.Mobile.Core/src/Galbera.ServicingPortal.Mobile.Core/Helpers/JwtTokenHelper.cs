/*
 * Decodes a JWT's payload segment into JSON claims to read the user id.
 */
using System;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Galbera.ServicingPortal.Mobile.Core.Helpers
{
    public static class JwtTokenHelper
    {
        /// <summary>
        /// Returns the signed-in user's object id (oid, else sub) from the token, or an empty string
        /// </summary>
        public static string ParseAudienceFromToken(string token)
        {
            var claims = ParseClaims(token);
            // oid is preferred, and sub is used only when oid is absent.
            return (string)(claims?["oid"] ?? claims?["sub"]) ?? string.Empty;
        }

        private static JObject ParseClaims(string token)
        {
            var parts = token?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return null;
            }

            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                // Restores base64 padding: a 10-character payload gets two '=' to reach 12, and a
                // 12-character one gets none.
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception)
            {
                // Malformed base64 or JSON gives null, which the caller turns into an empty
                // string.
                return null;
            }
        }
    }
}

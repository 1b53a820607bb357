// Stand-in for Azure AD B2C (not served here): the oauth2/v2.0/token endpoint MSAL calls for the password and refresh_token grants.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Galbera.Servers;

public static class B2C
{
    static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>
    /// Tokens carry alg none and an empty signature part, whereas Azure AD B2C signs its tokens
    /// with RS256, so a client that checks the signature rejects them.
    /// </summary>
    static string Jwt(JsonObject claims) => B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64(claims.ToJsonString()) + ".";

    static string TenantGuid(Store store) => Store.IdOf(store.TenantName + ".onmicrosoft.com").ToString();

    static IResult Fail(int status, string error, string description) =>
        Api.Json(new JsonObject { ["error"] = error, ["error_description"] = description, ["correlation_id"] = Guid.NewGuid().ToString() }, status);

    static IResult Issue(Store store, JsonObject user, string policy, string scope)
    {
        var now = DateTimeOffset.UtcNow;
        var linked = store.Linked(user).Count > 0;
        JsonObject Claims(string aud) => new()
        {
            ["iss"] = $"https://{store.TenantName}.b2clogin.com/{TenantGuid(store)}/v2.0/", ["exp"] = now.AddHours(1).ToUnixTimeSeconds(),
            ["nbf"] = now.ToUnixTimeSeconds(), ["iat"] = now.ToUnixTimeSeconds(), ["aud"] = aud, ["sub"] = (string)user["id"], ["oid"] = (string)user["id"],
            ["name"] = $"{user["firstName"]} {user["lastName"]}", ["given_name"] = (string)user["firstName"], ["family_name"] = (string)user["lastName"],
            ["email"] = (string)user["email"], ["emails"] = new JsonArray((string)user["email"]), ["idp"] = "LocalAccount", ["tfp"] = policy, ["newUser"] = false
        };
        var id = Claims(store.ClientId);
        if (linked) id["extension_LinkedPolicy"] = true;
        var access = Claims(store.ClientId);
        access["scp"] = "read";
        access["jti"] = Guid.NewGuid().ToString();
        var accessToken = Jwt(access);
        var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        lock (store.Gate)
        {
            store.AccessTokens[accessToken] = ((string)user["id"], now.AddHours(1));
            store.RefreshTokens[refreshToken] = (string)user["id"];
        }
        // Lifetimes are fixed at one hour for access tokens and fourteen days for refresh tokens.
        // In Azure AD B2C they come from the user flow's token settings.
        return Api.Json(new JsonObject
        {
            ["access_token"] = accessToken, ["id_token"] = Jwt(id), ["token_type"] = "Bearer", ["expires_in"] = 3600, ["ext_expires_in"] = 3600,
            ["refresh_token"] = refreshToken, ["refresh_token_expires_in"] = 1209600, ["scope"] = scope,
            ["client_info"] = B64(new JsonObject { ["uid"] = $"{user["id"]}-{policy.ToLowerInvariant()}", ["utid"] = TenantGuid(store) }.ToJsonString())
        });
    }

    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/{**path}", async (HttpRequest r, string path) =>
        {
            if (!path.EndsWith("oauth2/v2.0/token", StringComparison.OrdinalIgnoreCase) || !r.HasFormContentType) return Results.NotFound();
            var form = await r.ReadFormAsync();
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var policy = parts.Length >= 4 ? parts[^4] : "B2C_1_signin";
            if (form["client_id"] != store.ClientId)
                return Fail(400, "unauthorized_client", $"AADB2C90117: The application '{form["client_id"]}' is not registered in tenant '{store.TenantName}'.");
            JsonObject user;
            switch ((string)form["grant_type"])
            {
                case "password":
                    lock (store.Gate) user = store.UserByEmail(form["username"]);
                    if (user == null || (string)user["password"] != form["password"])
                        return Fail(400, "invalid_grant", "AADB2C90225: The username or password provided in the request are invalid.");
                    break;
                case "refresh_token":
                    lock (store.Gate) user = store.RefreshTokens.Remove((string)form["refresh_token"] ?? "", out var uid) ? store.User(uid) : null;
                    if (user == null) return Fail(400, "invalid_grant", "AADB2C90080: The provided grant has expired. Please re-authenticate and try again.");
                    break;
                default:
                    return Fail(400, "unsupported_grant_type", $"AADB2C90086: The supplied grant_type [{form["grant_type"]}] is not supported.");
            }
            return Issue(store, user, policy, form["scope"]);
        });
    }
}

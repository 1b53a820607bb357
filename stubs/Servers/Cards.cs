// Stand-in for the card tokenization vendors (GuideWire and AutoPilot; not served here): checks the card number's form, returns a token made from it.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Galbera.Servers;

public static class Cards
{
    static async Task<JsonObject> Body(HttpRequest r)
    {
        var text = await new StreamReader(r.Body).ReadToEndAsync();
        return (string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true })) as JsonObject ?? new JsonObject();
    }

    static string Str(JsonObject b, string key) => b[key]?.ToString();

    // null when fine, else why the request is refused
    static string Check(Store store, string source, string session, string number)
    {
        lock (store.Gate)
            if (session == null || !store.CardSessions.TryGetValue(session, out var s) || s != source) return "Unknown or expired session.";
        return Store.Luhn(number) ? null : "Invalid card number.";
    }

    static string Token(string prefix, string session, string number) =>
        prefix + "-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(session + ":" + number)))[..20] + "-" + number[^4..];

    public static void Map(WebApplication app, Store store)
    {
        app.MapPost("/guidewire/verify", async (HttpRequest r) =>
        {
            var b = await Body(r);
            var number = Str(b, "creditCardNumber");
            var error = Check(store, "PolicyCenter", Str(b, "sessionId"), number);
            return Api.Json(new JsonObject
            {
                ["sessionId"] = Str(b, "sessionId"), ["responseCode"] = error == null ? "00" : error.StartsWith("Unknown") ? "96" : "14",
                ["responseMessage"] = error ?? "Card verified.", ["creditCardType"] = error != null ? 0 : Store.IsDebit(number) ? 2 : 1
            });
        });

        app.MapPost("/autopilot/verify", async (HttpRequest r) =>
        {
            var b = await Body(r);
            var number = Str(b, "creditCardNumber");
            var error = Check(store, "AutoPilot", Str(b, "sessionId"), number);
            return Api.Json(new JsonObject { ["isSuccessful"] = error == null, ["typeOfCard"] = error != null ? null : Store.IsDebit(number) ? "Debit" : "Credit", ["error"] = error });
        });

        app.MapPost("/{vendor}/tokenize", async (HttpRequest r, string vendor) =>
        {
            if (vendor != "guidewire" && vendor != "autopilot") return Results.NotFound();
            var b = await Body(r);
            var number = Str(b, "cardNumber");
            var session = Str(b, "sessionId");
            var error = Check(store, vendor == "guidewire" ? "PolicyCenter" : "AutoPilot", session, number);
            int.TryParse(Str(b, "expirationMonth"), out var month);
            int.TryParse(Str(b, "expirationYear"), out var year);
            if (error == null && (month < 1 || month > 12 || new DateTime(Math.Max(year, 1), month, 1).AddMonths(1) <= DateTime.Today)) error = "Invalid expiration date.";
            var token = error == null ? Token(vendor == "guidewire" ? "GW" : "AP", session, number) : null;
            if (token != null) lock (store.Gate) store.CardTokens[token] = session;
            var now = DateTimeOffset.Now.ToString("o");
            if (vendor == "guidewire")
                return Api.Json(new JsonObject
                {
                    ["status"] = new JsonObject { ["isSuccessful"] = error == null, ["errorDescription"] = error, ["responseCode"] = error == null ? "00" : "14" },
                    ["responseData"] = error != null ? null : new JsonObject
                    {
                        ["cardType"] = Store.Brand(number), ["cardExpirationMonth"] = month, ["cardExpirationYear"] = year, ["customerName"] = Str(b, "customerName"),
                        ["holderZip"] = Str(b, "holderZip"), ["sessionId"] = session, ["tokenId"] = token, ["lastFourDigits"] = number[^4..], ["transactionDate"] = now
                    }
                });
            return Api.Json(new JsonObject
            {
                ["status"] = new JsonObject { ["isSuccessful"] = error == null, ["sessionKey"] = session, ["responseCode"] = error == null ? "00" : "14", ["errorDescription"] = error },
                ["responseData"] = error != null ? null : new JsonObject { ["cardType"] = Store.Brand(number), ["sessionId"] = session, ["tokenId"] = token, ["transactionDate"] = now }
            });
        });
    }
}

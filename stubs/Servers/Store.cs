// Stand-in for the Galbera back office (not served here): in-memory store seeded from data.json, shared by all stand-in servers.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Galbera.Servers;

public class Store
{
    public readonly object Gate = new();
    public JsonObject Data { get; }
    public string ApiKey { get; }
    public string ClientId { get; }
    public string TenantName { get; }
    public readonly Dictionary<string, (string User, DateTimeOffset Expires)> AccessTokens = new();
    public readonly Dictionary<string, string> RefreshTokens = new();
    public readonly Dictionary<string, JsonObject> Payments = new();
    public readonly Dictionary<string, int> RefreshTracks = new();
    public readonly Dictionary<string, string> CardSessions = new();      // sessionKey -> sourceSystem
    public readonly Dictionary<string, string> CardTokens = new();        // tokenId -> sessionKey
    public readonly List<JsonObject> Communications = new();

    public Store(string dataPath, string configPath)
    {
        Data = JsonNode.Parse(File.ReadAllText(dataPath))!.AsObject();
        var config = JsonNode.Parse(File.ReadAllText(configPath))!.AsObject();
        ApiKey = (string)config["APIKey"];
        var b2c = JsonNode.Parse((string)config["azureB2CConfig"])!;
        ClientId = (string)b2c["clientId"];
        TenantName = (string)b2c["tenantName"];
    }

    public IEnumerable<JsonObject> Users => Data["users"]!.AsArray().Select(u => u!.AsObject());
    public IEnumerable<JsonObject> Policies => Data["policies"]!.AsArray().Select(p => p!.AsObject());

    public JsonObject User(string id) => Users.FirstOrDefault(u => (string)u["id"] == id);
    public JsonObject UserByEmail(string email) => Users.FirstOrDefault(u => string.Equals((string)u["email"], email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public List<JsonObject> Linked(JsonObject user) =>
        user["linkedPolicies"]!.AsArray().Select(n => Policies.FirstOrDefault(p => (string)p["policyNumber"] == (string)n)).Where(p => p != null).ToList();

    // a policy of the user by policy number or policy summary id
    public JsonObject LinkedPolicy(JsonObject user, string key) =>
        Linked(user).FirstOrDefault(p => (string)p["policyNumber"] == key || p["policySummaryId"]!.ToString() == key);

    public JsonObject Active(JsonObject user, string policyNumber)
    {
        var linked = Linked(user);
        return linked.FirstOrDefault(p => (string)p["policyNumber"] == policyNumber) ?? linked.FirstOrDefault();
    }

    public static Guid IdOf(string text) => new(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    public static string Date(DateTimeOffset d) => d.ToString("yyyy-MM-dd'T'HH:mm:sszzz");

    public static DateTimeOffset Today => new(DateTime.Today, TimeZoneInfo.Local.GetUtcOffset(DateTime.Today));

    public static DateTimeOffset Start(JsonObject p) => Today.AddDays(-(int)p["startDaysAgo"]);

    public static DateTimeOffset Expire(JsonObject p) => Start(p).AddDays((int)p["termDays"]);

    public static string Money(double d) => d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);

    public static bool Luhn(string number)
    {
        if (string.IsNullOrEmpty(number) || number.Length < 13 || number.Length > 19 || !number.All(char.IsDigit)) return false;
        var sum = 0;
        for (int i = 0; i < number.Length; i++)
        {
            var d = number[number.Length - 1 - i] - '0';
            if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
            sum += d;
        }
        return sum % 10 == 0;
    }

    public static string Brand(string number) =>
        number.StartsWith('4') ? "Visa" : number.StartsWith("34") || number.StartsWith("37") ? "Amex" : number.StartsWith('6') ? "Discover" : number[0] is '5' or '2' ? "MasterCard" : "Card";

    public static bool IsDebit(string number) => number.StartsWith("4000056");
}

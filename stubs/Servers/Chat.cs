// Stand-in for the Genesys web chat API (not served here): start, send-message, messages, message-history, typing-state, reconnect, exit.
using System.Text.Json.Nodes;

namespace Galbera.Servers;

public static class Chat
{
    class Session
    {
        public string ChatId, ParticipantId, AgentId = Guid.NewGuid().ToString("N"), Name;
        public readonly List<JsonObject> Transcript = new();
        public int Delivered;
        public bool Ended;
    }

    static readonly Dictionary<string, Session> Sessions = new();

    static void Say(Session s, string who, string name, string text, string type = "urn:inin.com:webChat:textMessage") => s.Transcript.Add(new JsonObject
    {
        ["__type"] = type, ["displayName"] = name, ["participantId"] = who, ["timestamp"] = DateTimeOffset.Now.ToString("o"),
        ["sequenceNumber"] = s.Transcript.Count, ["state"] = null, ["participantType"] = who == s.ParticipantId ? "WebUser" : "Agent",
        ["value"] = text, ["contentType"] = "text/plain"
    });

    static IResult Messages(IEnumerable<JsonObject> list) =>
        Api.Json(new JsonObject { ["messages"] = new JsonArray(list.Select(m => m.DeepClone()).ToArray()), ["pollWaitSuggestion"] = 1000 });

    static async Task<JsonObject> Body(HttpRequest r)
    {
        var text = await new StreamReader(r.Body).ReadToEndAsync();
        return (string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true })) as JsonObject ?? new JsonObject();
    }

    public static IReadOnlyList<JsonObject> TranscriptOf(string participantId)
    {
        lock (Sessions) return Sessions.TryGetValue(participantId, out var s) ? s.Transcript.ToList() : new List<JsonObject>();
    }

    public static void Map(WebApplication app)
    {
        var chat = app.MapGroup("/chat");

        chat.MapPost("/start", async (HttpRequest r) =>
        {
            var b = await Body(r);
            var s = new Session { ChatId = Guid.NewGuid().ToString("N"), ParticipantId = Guid.NewGuid().ToString("N"), Name = (string)b["participantName"] ?? "Guest" };
            if (string.IsNullOrWhiteSpace((string)b["targetName"])) return Results.BadRequest();
            lock (Sessions)
            {
                Sessions[s.ParticipantId] = s;
                Say(s, s.AgentId, "Agent", $"Agent: Hello {s.Name.Split(':')[0].Trim()}, you are connected to {b["targetName"]}. How can I help you?");
            }
            return Api.Json(new JsonObject { ["__type"] = "urn:inin.com:webChat:startChatResponse", ["pollWaitSuggestion"] = 1000, ["participantId"] = s.ParticipantId, ["chatId"] = s.ChatId });
        });

        chat.MapPost("/send-message/{pid}", async (HttpRequest r, string pid) =>
        {
            var b = await Body(r);
            lock (Sessions)
            {
                if (!Sessions.TryGetValue(pid, out var s) || s.Ended) return Results.NotFound();
                var text = (string)b["message"] ?? "";
                Say(s, s.ParticipantId, s.Name, text);
                // Each visitor message gets an immediate automatic reply that echoes it back. The
                // Genesys web chat does not answer by itself; its replies come from an agent.
                Say(s, s.AgentId, "Agent", $"Agent: received {text}");
                return Api.Json(new JsonObject());
            }
        });

        chat.MapGet("/messages/{pid}", (string pid) =>
        {
            lock (Sessions)
            {
                if (!Sessions.TryGetValue(pid, out var s)) return Results.NotFound();
                var fresh = s.Transcript.Skip(s.Delivered).ToList();
                s.Delivered = s.Transcript.Count;
                return Messages(fresh);
            }
        });

        chat.MapGet("/message-history/{pid}", (string pid) =>
        {
            lock (Sessions) return Sessions.TryGetValue(pid, out var s) ? Messages(s.Transcript) : Results.NotFound();
        });

        chat.MapPost("/typing-state/{pid}", (string pid) =>
        {
            lock (Sessions) return Sessions.TryGetValue(pid, out var s) && !s.Ended ? Api.Json(new JsonObject()) : Results.NotFound();
        });

        chat.MapPost("/reconnect", async (HttpRequest r) =>
        {
            var b = await Body(r);
            lock (Sessions)
                return Sessions.TryGetValue((string)b["participantId"] ?? "", out var s) && !s.Ended && s.ChatId == (string)b["chatId"] ? Api.Json(new JsonObject()) : Results.NotFound();
        });

        chat.MapPost("/exit/{pid}", (string pid) =>
        {
            lock (Sessions)
            {
                if (!Sessions.TryGetValue(pid, out var s) || s.Ended) return Results.NotFound();
                Say(s, s.AgentId, "Agent", "Agent: the chat has ended. Thank you for contacting Galbera.");
                s.Ended = true;
                return Api.Json(new JsonObject());
            }
        });
    }
}

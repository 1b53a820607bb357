// Stand-in for the Galbera servicing API (not served here): the /api endpoints the app's services call, on the in-memory store.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Galbera.Servers;

public static class Api
{
    static readonly string[] NoToken = { "/api/policy/getlink/", "/api/v/1/checkach", "/api/user/" };

    static readonly JsonSerializerOptions Relaxed = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static IResult Json(JsonNode node, int status = 200) => Results.Text(node?.ToJsonString(Relaxed) ?? "null", "application/json", null, status);

    public static IResult Sar(JsonNode result) => Json(new JsonObject
    {
        ["meta"] = new JsonObject { ["errors"] = new JsonArray(), ["hasErrors"] = false },
        ["result"] = result, ["statusCode"] = 200, ["activityId"] = Guid.NewGuid().ToString()
    });

    public static IResult Error(int status, string message) => Json(new JsonObject
    {
        ["meta"] = new JsonObject { ["errors"] = new JsonArray(new JsonObject { ["message"] = message }), ["hasErrors"] = true },
        ["result"] = null, ["statusCode"] = status, ["activityId"] = Guid.NewGuid().ToString()
    }, status);

    static async Task<JsonObject> Body(HttpRequest r)
    {
        var text = await new StreamReader(r.Body).ReadToEndAsync();
        var node = string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
        return node as JsonObject ?? new JsonObject();
    }

    static string S(JsonObject o, string key) => o.TryGetPropertyValue(key, out var v) && v != null ? (v.GetValueKind() == JsonValueKind.String ? (string)v : v.ToJsonString()) : null;

    static JsonObject User(HttpContext c) => (JsonObject)c.Items["user"];

    // The user the bearer token was issued to (null if none), after checking the APIKey header.
    public static async Task Guard(HttpContext c, Func<Task> next, Store store)
    {
        var path = c.Request.Path.Value ?? "";
        if (path.StartsWith("/api/"))
        {
            var open = NoToken.Any(path.StartsWith);
            if (!path.StartsWith("/api/policy/getlink/") && !path.StartsWith("/api/v/1/checkach") && c.Request.Headers["APIKey"] != store.ApiKey)
            {
                await Error(403, "Invalid or missing APIKey.").ExecuteAsync(c);
                return;
            }
            var auth = c.Request.Headers.Authorization.ToString();
            var token = auth.StartsWith("Bearer ") ? auth[7..].Trim() : null;
            lock (store.Gate)
            {
                if (token != null && store.AccessTokens.TryGetValue(token, out var t) && t.Expires > DateTimeOffset.UtcNow)
                    c.Items["user"] = store.User(t.User);
            }
            if (!open && c.Items["user"] == null)
            {
                await Error(401, "Access token missing, unknown or expired.").ExecuteAsync(c);
                return;
            }
        }
        await next();
    }

    static JsonObject Vehicle(JsonObject p, JsonNode v, int i) => new()
    {
        ["policySummaryId"] = (long)p["policySummaryId"], ["categoryId"] = 2, ["nextLevelMappingId"] = Store.IdOf($"{p["policyNumber"]}/vehicle/{i}").ToString(),
        ["make"] = (string)v["make"], ["model"] = (string)v["model"], ["state"] = (string)v["state"], ["vin"] = (string)v["vin"],
        ["vinIdCard"] = ((string)v["vin"])[^6..], ["year"] = (long)v["year"], ["ownerShipType"] = (string)v["ownerShipType"],
        ["titleOwnerName"] = (string)v["titleOwnerName"], ["additionalInterest"] = (string)v["additionalInterest"], ["financeCompany"] = (string)v["financeCompany"],
        ["Coverages"] = v["coverages"]?.AsArray().FirstOrDefault()?.DeepClone()
    };

    static JsonArray Vehicles(JsonObject p) => new(p["vehicles"]!.AsArray().Select((v, i) => (JsonNode)Vehicle(p, v, i)).ToArray());

    static JsonObject Summary(JsonObject p, JsonObject active, int index) => new()
    {
        ["policySummaryId"] = (long)p["policySummaryId"], ["startDate"] = Store.Date(Store.Start(p)), ["expireDate"] = Store.Date(Store.Expire(p)),
        ["policyNumber"] = (string)p["policyNumber"], ["policyType"] = (string)p["policyType"], ["policyStatus"] = (string)p["policyStatus"],
        ["policyOwner"] = (string)p["policyOwner"], ["isPrimary"] = index == 0, ["isActive"] = (string)p["policyStatus"] == "Active", ["vehicles"] = Vehicles(p),
        ["policySourceSystem"] = (string)p["policySourceSystem"]
    };

    static JsonObject Address(JsonObject p, string key, int category) => new()
    {
        ["policySummaryId"] = (long)p["policySummaryId"], ["categoryId"] = category, ["nextLevelMappingId"] = Store.IdOf($"{p["policyNumber"]}/{key}").ToString(),
        ["addressLine1"] = (string)p[key]!["addressLine1"], ["addressLine2"] = (string)p[key]!["addressLine2"], ["city"] = (string)p[key]!["city"],
        ["postalCode"] = (string)p[key]!["postalCode"], ["state"] = (string)p[key]!["state"]
    };

    static JsonObject Details(JsonObject p) => new()
    {
        ["policySummaryId"] = (long)p["policySummaryId"],
        ["driverDetails"] = new JsonArray(p["drivers"]!.AsArray().Select((d, i) =>
        {
            var o = d!.DeepClone().AsObject();
            o["policySummaryId"] = (long)p["policySummaryId"]; o["categoryId"] = 3; o["nextLevelMappingId"] = Store.IdOf($"{p["policyNumber"]}/driver/{i}").ToString();
            o["socialSecurityNumber"] = "***-**-" + (1000 + i * 1111).ToString()[..4];
            return (JsonNode)o;
        }).ToArray()),
        ["vehicles"] = Vehicles(p), ["effectiveDate"] = Store.Date(Store.Start(p)), ["expirationDate"] = Store.Date(Store.Expire(p)),
        ["policyNumber"] = (string)p["policyNumber"], ["status"] = (string)p["policyStatus"], ["policySourceSystem"] = (string)p["policySourceSystem"],
        ["contactDetail"] = new JsonObject
        {
            ["mailingAddress"] = Address(p, "mailingAddress", 6), ["garagingAddress"] = Address(p, "garagingAddress", 7),
            ["primaryPhone"] = (string)p["owner"]!["phoneNumber"], ["emailAddress"] = (string)p["owner"]!["email"],
            ["policySummaryId"] = (long)p["policySummaryId"], ["categoryId"] = 1, ["nextLevelMappingId"] = Store.IdOf($"{p["policyNumber"]}/contact").ToString()
        }
    };

    static JsonObject Coverages(JsonObject p)
    {
        // The app files coverages by cov_type_cd "P" (policy) / "V" (vehicle, vin_no = the vehicle's vinIdCard).
        var list = new JsonArray(p["coverages"]!.AsArray().Select(c => { var o = c!.DeepClone().AsObject(); o["cov_type_cd"] = "P"; return (JsonNode)o; }).ToArray());
        foreach (var v in p["vehicles"]!.AsArray())
            foreach (var c in v!["coverages"]!.AsArray())
            {
                var o = c!.DeepClone().AsObject();
                o["cov_type_cd"] = "V"; o["vin_no"] = ((string)v["vin"])[^6..];
                list.Add(o);
            }
        return new JsonObject { ["coverages"] = list };
    }

    static IEnumerable<JsonNode> IdCards(JsonObject p) => p["vehicles"]!.AsArray().Select(v => (JsonNode)new JsonObject
    {
        ["cardId"] = $"{p["policyNumber"]}-{((string)v!["vin"])[^6..]}", ["title"] = "Automobile Insurance Identification Card", ["naic"] = (string)p["naic"],
        ["policyNumber"] = (string)p["policyNumber"], ["policyType"] = (string)p["policyType"],
        ["policyEffectiveDateTime"] = Store.Date(Store.Start(p).AddMinutes(1)), ["policyExpirationDateTime"] = Store.Date(Store.Expire(p).AddMinutes(1)),
        ["nameInsured"] = System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase((string)p["policyOwner"]),
        ["yearMakeModel"] = $"{v["year"]} {v["make"]} {v["model"]}", ["vin"] = (string)v["vin"],
        ["additionalInsured"] = p["additionalInsured"]?.DeepClone() ?? new JsonArray(),
        ["excludedDrivers"] = new JsonArray(p["drivers"]!.AsArray().Where(d => (string)d!["type"] == "ExcludedDriver")
            .Select(d => (JsonNode)System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase((string)d!["name"])).ToArray())
    });

    static JsonObject Home(JsonObject user, JsonObject p)
    {
        var b = p["billing"]!.AsObject();
        var due = Store.Today.AddDays((int)b["dueInDays"]);
        var processing = b["processingAmount"] != null;
        return new JsonObject
        {
            ["email"] = (string)user["email"], ["policyOwnerName"] = (string)p["policyOwner"], ["isCAUser"] = (bool)user["isCAUser"],
            ["policySourceSystem"] = (string)p["policySourceSystem"], ["policyStatus"] = (string)p["policyStatus"], ["policySubStatus"] = (string)p["policySubStatus"],
            ["policySummaryId"] = (long)p["policySummaryId"], ["startDate"] = Store.Date(Store.Start(p)), ["expireDate"] = Store.Date(Store.Expire(p)),
            ["cancelledDate"] = Store.Date(due.AddDays((int)b["daysAfter"])), ["policyNumber"] = (string)p["policyNumber"], ["policyType"] = (string)p["policyType"],
            ["isCancelled"] = (string)p["policyStatus"] == "Cancelled", ["subscriptionKey"] = (string)user["id"], ["isAppSupported"] = !((bool)user["isCAUser"] && (string)p["policyStatus"] == "Cancelled"),
            ["billingDetail"] = new JsonObject
            {
                ["policySummaryId"] = (long)p["policySummaryId"], ["categoryId"] = 5, ["nextLevelMappingId"] = Store.IdOf($"{p["policyNumber"]}/billing").ToString(),
                ["dueAmount"] = Store.Money((double)b["dueAmount"]), ["dueDate"] = Store.Date(due),
                ["minimumAmountToPay"] = Store.Money(Math.Min((double)b["minimumAmountToPay"], (double)b["dueAmount"])),
                ["isAutoPayEnabled"] = (bool)b["isAutoPayEnabled"], ["autoPayDate"] = Store.Date(due.AddDays(-3)),
                ["cancelledDate"] = Store.Date(due.AddDays((int)b["daysAfter"])), ["isReinstated"] = false,
                ["daysBefore"] = (int)b["daysBefore"], ["daysAfter"] = Math.Min((int)b["daysAfter"], (int)b["daysAfter"] + (int)b["dueInDays"]), ["serverDate"] = Store.Date(DateTimeOffset.Now),
                ["isNoCC"] = (bool)b["isNoCC"], ["isNoCardAccount"] = (bool)b["isNoCardAccount"],
                ["paymentStatus"] = processing ? "2" : "1", ["paymentProcessingAmount"] = processing ? Store.Money((double)b["processingAmount"]) : "0.00",
                ["lastUpdatedAt"] = Store.Date(b["lastUpdatedAt"] != null ? DateTimeOffset.Parse((string)b["lastUpdatedAt"]) : Store.Today.AddHours(6))
            }
        };
    }

    static JsonObject Method(JsonObject p, JsonNode m) => new()
    {
        ["paymentMappingId"] = (string)m["paymentMappingId"], ["policySummaryId"] = (long)p["policySummaryId"], ["paymentType"] = (string)m["paymentType"],
        ["cardType"] = (string)m["cardType"], ["number"] = (string)m["number"], ["name"] = (string)m["name"]
    };

    static IResult Added(JsonObject p, JsonObject m) => Sar(new JsonObject
    {
        ["cardType"] = (string)m["cardType"], ["token"] = Guid.NewGuid().ToString(), ["isSuccess"] = true, ["paymentOption"] = Method(p, m)
    });

    static JsonObject Track(Store store, string trackId)
    {
        store.RefreshTracks[trackId] = 0;
        return new JsonObject { ["trackId"] = trackId, ["keepTrack"] = true };
    }

    public static void Map(WebApplication app, Store store)
    {
        var api = app.MapGroup("/api");
        object G = store.Gate;

        api.MapGet("/policy/getlink/{uniqueId}", (string uniqueId) =>
        {
            lock (G)
            {
                var user = store.User(uniqueId);
                var list = user == null ? new List<JsonObject>() : store.Linked(user);
                return Json(new JsonArray(list.Select((p, i) => (JsonNode)new JsonObject
                {
                    ["uuid"] = uniqueId, ["policySource"] = (string)p["policySourceSystem"], ["policyNumber"] = (string)p["policyNumber"],
                    ["policyKey"] = p["policySummaryId"]!.ToString(), ["vehicle"] = string.Join(", ", p["vehicles"]!.AsArray().Select(v => $"{v!["year"]} {v["make"]} {v["model"]}")),
                    ["policyStatus"] = (string)p["policyStatus"], ["policyHeader"] = (string)p["policyType"], ["sortOrder"] = i, ["effectiveDate"] = Store.Date(Store.Start(p))
                }).ToArray()));
            }
        });

        api.MapGet("/policy/home", (HttpContext c) =>
        {
            lock (G)
            {
                var user = User(c);
                var p = store.Active(user, c.Request.Headers["x-request-pn"]);
                return p == null ? Error(404, "No policy is linked to this account.") : Sar(Home(user, p));
            }
        });

        api.MapGet("/policy/summary", (HttpContext c) =>
        {
            lock (G)
            {
                var user = User(c);
                var linked = store.Linked(user);
                var active = store.Active(user, c.Request.Headers["x-request-pn"]);
                return Sar(new JsonArray(linked.Select((p, i) => (JsonNode)Summary(p, active, i)).ToArray()));
            }
        });

        api.MapGet("/policy/idcards", (HttpContext c) =>
        {
            lock (G) return Sar(new JsonArray(store.Linked(User(c)).SelectMany(IdCards).ToArray()));
        });

        api.MapGet("/policy/{key}/{what}", (HttpContext c, string key, string what) =>
        {
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), key);
                if (p == null) return Error(404, "Policy not found.");
                return what switch
                {
                    "details" => Sar(Details(p)),
                    "coverages" => Sar(Coverages(p)),
                    "idcards" => Sar(new JsonArray(IdCards(p).ToArray())),
                    _ => Error(404, "Not found.")
                };
            }
        });

        api.MapPost("/policy/link", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var user = User(c);
                string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());
                DateTime.TryParse(S(b, "dob")?.Trim('"'), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var dob);
                var number = S(b, "policyNumber")?.Trim();
                var phone = Digits(S(b, "phoneNumber"));
                var email = S(b, "email")?.Trim();
                var p = store.Policies.FirstOrDefault(x =>
                    (!string.IsNullOrEmpty(number) ? string.Equals((string)x["policyNumber"], number, StringComparison.OrdinalIgnoreCase)
                     : !string.IsNullOrEmpty(phone) ? Digits((string)x["owner"]!["phoneNumber"]) == phone
                     : !string.IsNullOrEmpty(email) && string.Equals((string)x["owner"]!["email"], email, StringComparison.OrdinalIgnoreCase))
                    && DateTime.Parse((string)x["owner"]!["dob"]).Date == dob.Date
                    && (string)x["owner"]!["zipCode"] == S(b, "zipCode")?.Trim());
                if (p == null) return Error(400, "We could not find a policy matching the details provided. Please check them and try again.");
                var linked = user["linkedPolicies"]!.AsArray();
                if (!linked.Any(n => (string)n == (string)p["policyNumber"])) linked.Add((string)p["policyNumber"]);
                return Sar(true);
            }
        });

        api.MapDelete("/policy/link", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var linked = User(c)["linkedPolicies"]!.AsArray();
                var n = linked.FirstOrDefault(x => string.Equals((string)x, S(b, "policyNumber"), StringComparison.OrdinalIgnoreCase));
                if (n == null) return Error(404, "This policy is not linked to your account.");
                linked.Remove(n);
                return Sar(true);
            }
        });

        api.MapGet("/payment/{sourceSystem}/conveniencefee", (string sourceSystem) =>
        {
            lock (G)
            {
                var fee = (string)store.Data["convenienceFees"]![sourceSystem];
                return fee == null ? Error(404, "Unknown source system.") : Sar(new JsonObject { ["convenienceFee"] = fee });
            }
        });

        api.MapGet("/payment/{policySummaryId}/paymentmethods", (HttpContext c, string policySummaryId) =>
        {
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), policySummaryId);
                if (p == null) return Error(404, "Policy not found.");
                return Sar(new JsonArray(p["paymentMethods"]!.AsArray().Where(m => m!["oneTime"] == null).Select(m => (JsonNode)Method(p, m)).ToArray()));
            }
        });

        api.MapPost("/payment/cardaccount", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), S(b, "policySummaryId"));
                if (p == null) return Error(404, "Policy not found.");
                var token = S(b, "token");
                if (token == null || !store.CardTokens.TryGetValue(token, out var session) || session != S(b, "sessionId"))
                    return Error(400, "The card could not be saved: unknown card token.");
                var m = new JsonObject
                {
                    ["paymentMappingId"] = Guid.NewGuid().ToString(), ["paymentType"] = "Cards", ["cardType"] = S(b, "paymentCardType"),
                    ["number"] = S(b, "cardNumber"), ["name"] = S(b, "cardHolderName"), ["zipCode"] = S(b, "zipCode"), ["token"] = token
                };
                if (S(b, "isSavedForFutureReference") != "true") m["oneTime"] = true;
                p["paymentMethods"]!.AsArray().Add(m);
                return Added(p, m);
            }
        });

        api.MapDelete("/payment/cardaccount", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), S(b, "policySummaryId"));
                var list = p?["paymentMethods"]!.AsArray();
                var m = list?.FirstOrDefault(x => string.Equals((string)x!["paymentMappingId"], S(b, "paymentMappingId"), StringComparison.OrdinalIgnoreCase));
                if (m == null) return Error(404, "Payment method not found.");
                list.Remove(m);
                return Sar(true);
            }
        });

        api.MapPost("/payment/checkingaccount", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), S(b, "policySummaryId"));
                if (p == null) return Error(404, "Policy not found.");
                var bank = (string)store.Data["routingNumbers"]![S(b, "routingNumber") ?? ""];
                if (bank == null) return Error(400, "Invalid routing number entered.");
                var account = S(b, "accountNumber") ?? "";
                if (account.Length < 4 || account.Length > 17 || !account.All(char.IsDigit)) return Error(400, "Invalid account number entered.");
                var m = new JsonObject
                {
                    ["paymentMappingId"] = Guid.NewGuid().ToString(), ["paymentType"] = "CheckingAccount", ["cardType"] = "Checking",
                    ["number"] = account[^4..], ["name"] = S(b, "name"), ["bank"] = bank
                };
                if (S(b, "isSavedForFutureReference") != "true") m["oneTime"] = true;
                p["paymentMethods"]!.AsArray().Add(m);
                return Added(p, m);
            }
        });

        api.MapPost("/v/1/checkach", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var bank = (string)store.Data["routingNumbers"]![S(b, "routingNumber") ?? ""];
                var account = S(b, "accountNumber") ?? "";
                var ok = bank != null && account.Length >= 4 && account.Length <= 17 && account.All(char.IsDigit);
                return Json(new JsonObject
                {
                    ["isValidAccount"] = ok,
                    ["agentMessage"] = ok ? $"Account verified at {bank}." : bank == null ? "Routing number not found." : "Account number format invalid.",
                    ["customerMessage"] = ok ? "Your account was verified." : "We could not verify this bank account. Please check the routing and account numbers."
                });
            }
        });

        api.MapPost("/payment/pay", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), S(b, "policySummaryId"));
                if (p == null) return Error(404, "Policy not found.");
                var m = p["paymentMethods"]!.AsArray().FirstOrDefault(x => string.Equals((string)x!["paymentMappingId"], S(b, "paymentMappingId"), StringComparison.OrdinalIgnoreCase));
                if (m == null) return Error(400, "The selected payment method was not found.");
                if (!double.TryParse(S(b, "amount"), System.Globalization.CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                    return Error(400, "The payment amount is not valid.");
                var trackId = Guid.NewGuid().ToString();
                store.Payments[trackId] = new JsonObject
                {
                    ["policyNumber"] = (string)p["policyNumber"], ["paymentMappingId"] = (string)m["paymentMappingId"], ["amount"] = amount, ["polls"] = 0,
                    ["decline"] = m["decline"] != null
                };
                p["billing"]!["processingAmount"] = amount;
                return Sar(new JsonObject { ["trackId"] = trackId });
            }
        });

        api.MapGet("/payment/status/{trackId}", (string trackId) =>
        {
            lock (G)
            {
                if (!store.Payments.TryGetValue(trackId, out var pay)) return Error(404, "Unknown payment.");
                var polls = (int)pay["polls"] + 1;
                pay["polls"] = polls;
                if (polls == 2)
                {
                    var p = store.Policies.First(x => (string)x["policyNumber"] == (string)pay["policyNumber"]);
                    var b = p["billing"]!.AsObject();
                    b.Remove("processingAmount");
                    b["lastUpdatedAt"] = Store.Date(DateTimeOffset.Now);
                    if ((bool)pay["decline"])
                    {
                        pay["status"] = "PaymentGateWayError";
                        pay["message"] = "Your payment was declined by the card issuer. Please use another payment method.";
                    }
                    else
                    {
                        var amount = (double)pay["amount"];
                        b["dueAmount"] = Math.Round(Math.Max(0, (double)b["dueAmount"] - amount), 2);
                        pay["status"] = "Completed";
                        pay["confirmationNumber"] = "GB" + Random.Shared.Next(10000000, 99999999);
                        pay["message"] = "Your payment was processed.";
                        p["history"]!.AsArray().Insert(0, new JsonObject { ["totalAmountPaid"] = Store.Money(amount), ["paidAt"] = Store.Date(DateTimeOffset.Now) });
                    }
                }
                var status = polls < 2 ? "InProgress" : (string)pay["status"];
                return Sar(new JsonObject
                {
                    ["isSuccess"] = status == "Completed", ["paymentStatus"] = status, ["message"] = polls < 2 ? "Your payment is being processed." : (string)pay["message"],
                    ["confirmationNumber"] = (string)pay["confirmationNumber"]
                });
            }
        });

        api.MapGet("/payment/{policySummaryId}/history", (HttpContext c, string policySummaryId) =>
        {
            lock (G)
            {
                var p = store.LinkedPolicy(User(c), policySummaryId);
                if (p == null) return Error(404, "Policy not found.");
                return Sar(new JsonArray(p["history"]!.AsArray().Select(h => (JsonNode)new JsonObject
                {
                    ["policySummaryId"] = (long)p["policySummaryId"], ["totalAmountPaid"] = (string)h!["totalAmountPaid"],
                    ["paymentDue"] = h["paidAt"] != null ? (string)h["paidAt"] : Store.Date(Store.Today.AddDays(-(int)h["daysAgo"]))
                }).ToArray()));
            }
        });

        api.MapGet("/payment/{routing}/financialinstitution", (string routing) =>
        {
            lock (G)
            {
                var bank = (string)store.Data["routingNumbers"]![routing];
                return Sar(new JsonObject { ["name"] = bank, ["isValid"] = bank != null });
            }
        });

        api.MapGet("/payment/{id}/isvalidcard/{card}", (string id, string card) =>
            Sar(new JsonObject { ["isValid"] = Store.Luhn(card), ["validationMessage"] = Store.Luhn(card) ? null : "Invalid card number." }));

        api.MapPost("/payment/sessionkey/create", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var source = S(b, "sourceSystem");
            if (source != "PolicyCenter" && source != "AutoPilot" && source != "PolicyOne") return Error(400, "Unknown source system.");
            var key = Guid.NewGuid().ToString("N");
            lock (G) store.CardSessions[key] = source;
            return Sar(new JsonObject { ["sessionKey"] = key });
        });

        api.MapPut("/refresh/linkedpolicy", () => { lock (G) return Sar(Track(store, Guid.NewGuid().ToString())); });

        api.MapPut("/refresh/{policySummaryId}/{pollingRequest}", (HttpContext c, string policySummaryId, string pollingRequest) =>
        {
            lock (G) return store.LinkedPolicy(User(c), policySummaryId) == null ? Error(404, "Policy not found.") : Sar(Track(store, Guid.NewGuid().ToString()));
        });

        api.MapGet("/policy/refreshqueue/status/{trackId}", (HttpContext c, string trackId) =>
        {
            lock (G)
            {
                if (!store.RefreshTracks.TryGetValue(trackId, out var polls)) return Error(404, "Unknown track id.");
                store.RefreshTracks[trackId] = ++polls;
                return Sar(new JsonObject
                {
                    ["status"] = polls < 2 ? "InProgress" : "Success", ["trackId"] = trackId,
                    ["messageBody"] = polls < 2 ? "Refreshing linked policies." : "Linked policies refreshed.", ["uuid"] = (string)User(c)["id"]
                });
            }
        });

        api.MapGet("/user/{email}/migrationstatus", (string email) =>
        {
            lock (G) return Json(new JsonObject { ["meta"] = null, ["result"] = store.UserByEmail(email) != null, ["statusCode"] = true });
        });

        api.MapPost("/user/migration/passwordresetstatus", (string emailAddress) =>
        {
            lock (G)
            {
                if (store.UserByEmail(emailAddress) == null) return Error(404, "Unknown user.");
                store.Communications.Add(new JsonObject { ["kind"] = "passwordreset", ["email"] = emailAddress });
                return Sar(true);
            }
        });

        api.MapGet("/userinfo", (HttpContext c) =>
        {
            var u = User(c);
            return Json(new JsonObject
            {
                ["email"] = (string)u["email"], ["userName"] = (string)u["email"], ["firstName"] = (string)u["firstName"],
                ["lastName"] = (string)u["lastName"], ["isCAUser"] = (bool)u["isCAUser"]
            });
        });

        api.MapPost("/customercommunication/{kind}", async (HttpContext c, string kind) =>
        {
            if (kind != "publish" && kind != "payment" && kind != "chat") return Error(404, "Not found.");
            var b = await Body(c.Request);
            b["kind"] = kind;
            b["user"] = (string)User(c)["id"];
            lock (G) store.Communications.Add(b);
            return Sar(true);
        });
    }
}

// Stand-in for the SalesPoint REST server (the operator's channel-member, lookup, payout, notification and
// history API) that the ExternalIntegrations project calls. Own code, written from those callers: it serves only their calls,
// answers from the data file it holds (setting SalesPoint:DataFile) and keeps what is posted to it
// (payouts, notifications, sessions) in that same file. The history calls answer the records strictly after
// date_from (the data managers ask again from their last record's date) up to date_to; a payout to a member
// whose row carries "payout_refusal" is refused with that text as the reason.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SalesPoint.StandIn
{
    /// <summary>
    /// Serves, as a minimal API, the REST calls the integration code makes, answering from one JSON
    /// file of named arrays that DataStore loads once and rewrites whole, under a lock, on each
    /// Add. Every route needs the api-key header to match the configured key. The list and history
    /// routes also need the configured bearer token, the payout route accepts that token or a
    /// session cookie, and notifications accept only a session, which /login creates in the
    /// Sessions array. History bounds must be yyyy-MM-dd and are compared by day; a missing or
    /// unparsable bound is ignored, and a row whose date fits none of the accepted formats is
    /// dropped. A payout is checked in this order: member found, refusal text, positive
    /// invariant-culture value, unused ref_trx_id. Every outcome, refusals included, comes back as
    /// a JSON message rather than an error status.
    /// </summary>
    public static class SalesPointServer
    {
        const string PayoutPosted = "Commission Payout Posted Successfully.";
        static readonly string[] DateFormats = { "yyyy-MM-dd", "dd.MM.yyyy", "dd-MM-yyyy", "yyyy-MM-dd HH:mm:ss", "dd/MM/yyyy" };

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var store = new DataStore(Path.Combine(app.Environment.ContentRootPath, app.Configuration["SalesPoint:DataFile"] ?? "salespoint-data.json"));
            string apiKey = app.Configuration["SalesPoint:ApiKey"], bearer = app.Configuration["SalesPoint:BearerToken"];
            string user = app.Configuration["SalesPoint:User"], password = app.Configuration["SalesPoint:Password"];

            bool KeyOk(HttpRequest r) => r.Headers["api-key"] == apiKey;
            bool BearerOk(HttpRequest r) => KeyOk(r) && r.Headers.Authorization == "Bearer " + bearer;
            bool SessionOk(HttpRequest r)
            {
                var cookie = r.Headers.Cookie.ToString().Split(';').Select(c => c.Trim()).FirstOrDefault(c => c.StartsWith("session_id="));
                return KeyOk(r) && cookie != null && store.HasSession(cookie["session_id=".Length..]);
            }
            IResult List(HttpRequest r, string name, Func<JsonObject, bool> filter = null) =>
                BearerOk(r) ? Results.Content(new JsonArray(store.Rows(name).Where(x => filter == null || filter(x)).Select(x => x.DeepClone()).ToArray()).ToJsonString(), "application/json") : Results.Unauthorized();

            app.MapPost("/login", async (HttpRequest r, HttpResponse res) =>
            {
                var body = await JsonNode.ParseAsync(r.Body);
                if (!KeyOk(r) || (string)body?["login"] != user || (string)body?["password"] != password)
                    return Results.Unauthorized();
                res.Headers.Append("Set-Cookie", "session_id=" + store.NewSession() + "; Path=/; HttpOnly");
                return Results.Json(new { result = "ok" });
            });
            app.MapGet("/GetChannelMemberProfile", (HttpRequest r, bool? commission_eligible, string code) =>
                List(r, "ChannelMembers", m => (code == null || (string)m["channel_member_code"] == code)
                    && (commission_eligible != true || ((bool?)m["commission_eligible"] ?? true))));
            app.MapGet("/GetSystemAreas", (HttpRequest r) => List(r, "Areas"));
            app.MapGet("/GetSystemRegions", (HttpRequest r) => List(r, "Regions"));
            app.MapGet("/GetChannelMemberClass", (HttpRequest r) => List(r, "ChannelMemberClasses"));
            app.MapGet("/GetSystemChannelMemberCode", (HttpRequest r) => BearerOk(r)
                ? Results.Json(store.Rows("ChannelMembers").Select(m => new { id = (int?)m["id"] ?? 0, channel_member_code = (string)m["channel_member_code"] }))
                : Results.Unauthorized());
            app.MapGet("/GetAvailableHierarchyTypes", (HttpRequest r, string parent_type) =>
                List(r, "HierarchyTypes", h => parent_type == null || (string)h["parent_id"] == parent_type));
            app.MapGet("/GetOrderHistory", (HttpRequest r, string date_from, string date_to) => List(r, "OrderHistory", o => InRange(o["startDate"], date_from, date_to)));
            app.MapGet("/GetBillPaymentHistory", (HttpRequest r, string date_from, string date_to) => List(r, "BillPaymentHistory", o => InRange(o["date"], date_from, date_to)));
            app.MapGet("/GetUpgradeHistory", (HttpRequest r, string date_from, string date_to) => List(r, "UpgradeHistory", o => InRange(o["date"], date_from, date_to)));
            app.MapGet("/GetCommissionPayout", (HttpRequest r, string channel_member_code, string value, string process_type, string ref_trx_id) =>
            {
                if (!SessionOk(r) && !BearerOk(r)) return Results.Unauthorized();
                string message;
                var member = store.Rows("ChannelMembers").FirstOrDefault(m => (string)m["channel_member_code"] == channel_member_code);
                if (member == null)
                    message = "Channel member not found.";
                else if (member["payout_refusal"] != null)
                    message = (string)member["payout_refusal"];
                else if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var amount) || amount <= 0)
                    message = "Invalid payout value.";
                else if (ref_trx_id != null && store.Rows("Payouts").Any(p => (string)p["ref_trx_id"] == ref_trx_id))
                    message = "Duplicate payout reference.";
                else
                {
                    store.Add("Payouts", new JsonObject
                    {
                        ["channel_member_code"] = channel_member_code, ["value"] = amount, ["process_type"] = process_type,
                        ["ref_trx_id"] = ref_trx_id, ["posted_at"] = DateTime.UtcNow.ToString("o")
                    });
                    message = PayoutPosted;
                }
                return Results.Json(new { message });
            });
            app.MapPost("/SendNotification", async (HttpRequest r) =>
            {
                if (!SessionOk(r)) return Results.Unauthorized();
                var body = await JsonNode.ParseAsync(r.Body) as JsonObject;
                if (body == null || body["channel_members"] is not JsonArray) return Results.BadRequest(new { message = "channel_members is required." });
                body["received_at"] = DateTime.UtcNow.ToString("o");
                store.Add("Notifications", body);
                return Results.Json(new { message = "Notification sent." });
            });
            return app;
        }

        static bool InRange(JsonNode date, string from, string to)
        {
            if (!DateTime.TryParseExact((string)date, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)) return false;
            bool Bound(string s, out DateTime v) => DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out v);
            return (!Bound(from, out var f) || d.Date > f) && (!Bound(to, out var t) || d.Date <= t);
        }

        /// <summary>The data file: one JSON object of named arrays, rewritten whenever something is posted.</summary>
        sealed class DataStore
        {
            readonly string path;
            readonly JsonObject data;
            readonly object sync = new();

            public DataStore(string path)
            {
                this.path = path;
                data = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
            }

            public List<JsonObject> Rows(string name)
            {
                lock (sync) return (data[name] as JsonArray)?.OfType<JsonObject>().ToList() ?? new List<JsonObject>();
            }

            public void Add(string name, JsonObject row)
            {
                lock (sync)
                {
                    if (data[name] is not JsonArray list) data[name] = list = new JsonArray();
                    list.Add(row);
                    File.WriteAllText(path, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
                }
            }

            public string NewSession()
            {
                var id = Guid.NewGuid().ToString("N");
                Add("Sessions", new JsonObject { ["session_id"] = id, ["created_at"] = DateTime.UtcNow.ToString("o") });
                return id;
            }

            public bool HasSession(string id) => Rows("Sessions").Any(s => (string)s["session_id"] == id);
        }
    }
}

// The admin web's suspension save and cycle read, a schema saved back from its listed model, and a schema added to a cycle.
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EVBERO.ServiceHost.Tests
{
    /// <summary>
    /// Classes of the "host" collection share one HostFixture and run one after another, so the
    /// database rows written here, UserAuthorization included, are seen by the other classes.
    /// </summary>
    [Collection("host")]
    public class AdminSaveTests
    {
        private readonly HostFixture _host;
        public AdminSaveTests(HostFixture host) => _host = host;

        /// <summary>
        /// Posts to /api/v1/{action} through the fixture's request builder, with no body when json
        /// is null. It fails with the action name and reply text unless the status is a success.
        /// </summary>
        private async Task<string> Api(string action, string json = null)
        {
            var request = _host.Request(HttpMethod.Post, "/api/v1/" + action);
            if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = await _host.Client.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, action + ": " + text);
            return text;
        }

        /// <summary>A cycle added through the admin API; answers its id.</summary>
        private async Task<long> AddCycle(string name)
        {
            // The JSON is built by concatenation, so name must not contain a double quote. The
            // cycle gets exactly one schema, and the id comes from the reply's resultData.
            var saved = JObject.Parse(await Api("AddCycle", "{\"cycleModel\": {\"Name\": \"" + name + "\", \"ForeignName\": \"" + name + "\", \"FrequencyID\": 3, \"CycleTypeID\": 1, \"ChannelMemberSalesType\": \"Indirect\", \"ChannelMemberType\": \"Dealer\"}, " +
                "\"schemaModels\": [{\"Name\": \"" + name + "\", \"ForeignName\": \"" + name + "\", \"CalculationSpecificationID\": 1, \"CommissionMerited\": \"Dealer\", \"NotificationId\": \"drms.lp_notification_order_history\", " +
                "\"CommissionElements\": [{\"Name\": \"E\", \"ForeignName\": \"E\", \"RulesQueries\": \"[]\"}]}]}"));
            return (long)saved["resultData"];
        }

        private async Task<HttpClient> SignedInClient()
        {
            // Replaces every UserAuthorization row with one allowed row for SignInUser. The GET
            // below then leaves the sign-in cookie in this client's own container.
            await _host.Scalar($"delete from \"UserAuthorization\"; insert into \"UserAuthorization\"(\"Email\", \"IsAllow\", \"CreatedAt\") values ('{HostFixture.SignInUser}', true, now())");
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(_host.BaseUrl) };
            await client.GetAsync("/Account/SignIn");
            return client;
        }

        [Fact]
        public async Task Schema_saved_from_its_listed_model_keeps_its_merited_class_and_notification()
        {
            long cycleId = await AddCycle("Listed save");
            // AddCycle made one schema, so each scalar query with this clause reads that single
            // row.
            string where = $"from \"Schema\" where \"CycleID\" = {cycleId}";
            Assert.Equal("drms.lp_notification_order_history", await _host.Scalar("select \"NotificationID\" " + where));

            // The schema is read in the form the API lists it, given an updateReason and sent back
            // otherwise unchanged. CommissionMerited and NotificationID must then be the same as
            // before.
            var listed = (JObject)JArray.Parse(await Api($"GetCycleSchemas?cycleId={cycleId}")).Single();
            listed["updateReason"] = "renamed";
            var answer = JObject.Parse(await Api("UpdateSchema", listed.ToString()));
            Assert.True((bool)answer["isSuccess"], answer.ToString());
            Assert.Equal("Dealer", await _host.Scalar("select \"CommissionMerited\" " + where));
            Assert.Equal("drms.lp_notification_order_history", await _host.Scalar("select \"NotificationID\" " + where));
        }

        [Fact]
        public async Task Schema_added_to_a_cycle_keeps_its_notification()
        {
            long cycleId = await AddCycle("Schema added");
            var answer = JObject.Parse(await Api("AddSchema", "{\"CommissionCycleID\": " + cycleId + ", \"Name\": \"Added\", \"ForeignName\": \"Added\", \"CalculationSpecificationID\": 1, " +
                "\"NotificationId\": \"drms.lp_notification_payment_history\", \"CommissionElements\": [{\"Name\": \"E\", \"ForeignName\": \"E\", \"RulesQueries\": \"[]\"}]}"));
            Assert.True((bool)answer["isSuccess"], answer.ToString());
            Assert.Equal("drms.lp_notification_payment_history", await _host.Scalar($"select \"NotificationID\" from \"Schema\" where \"CycleID\" = {cycleId} and \"Name\" = 'Added'"));
        }

        [Fact]
        public async Task Admin_web_stores_a_suspension_list_and_reads_one_cycle()
        {
            long cycleId = await AddCycle("Suspended dealers");
            // The cycle's only schema supplies the id the suspension is stored under.
            long schemaId = (long)await _host.Scalar($"select \"ID\" from \"Schema\" where \"CycleID\" = {cycleId}");
            var client = await SignedInClient();

            // The indexed "suspensionList[0].Field" keys follow MVC's form binding for lists, so
            // this posts a list of one suspension.
            var saved = await client.PostAsync("/Home/AddSuspensionList", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["suspensionList[0].SchemaId"] = schemaId.ToString(), ["suspensionList[0].DealerCode"] = "R7000", ["suspensionList[0].IsActive"] = "true",
                ["suspensionList[0].StartDate"] = "2024-01-01", ["suspensionList[0].Reason"] = "audit",
            }));
            Assert.Contains("\"isSuccess\":true", await saved.Content.ReadAsStringAsync());
            Assert.Equal("R7000", await _host.Scalar($"select \"DealerCode\" from \"DealerSuspension\" where \"SchemaId\" = {schemaId}"));

            // The cycle id goes in the query string, with no body, and the reply uses camelCase
            // names.
            var cycle = JObject.Parse(await (await client.PostAsync($"/Home/GetCycleByID?cycleId={cycleId}", null)).Content.ReadAsStringAsync());
            Assert.Equal(("Suspended dealers", cycleId), ((string)cycle["name"], (long)cycle["commissionCycleId"]));
        }
    }
}

// The admin web in the host: sign-in, the page, cycles saved from it, suspensions, cross-selling.
using System.Net;
using System.Text;
using Xunit;

namespace EVBERO.ServiceHost.Tests
{
    [Collection("host")]
    public class AdministrationTests
    {
        private readonly HostFixture _host;
        public AdministrationTests(HostFixture host) => _host = host;

        /// <summary>
        /// allowed is interpolated as C#'s "True" or "False", which SQL reads as boolean keywords
        /// because they ignore case. Redirects are followed, so a denied user's request ends at the
        /// page it is sent to.
        /// </summary>
        private async Task<HttpClient> SignedInClient(bool allowed)
        {
            await _host.Scalar($"delete from \"UserAuthorization\"; insert into \"UserAuthorization\"(\"Email\", \"IsAllow\", \"CreatedAt\") values ('{HostFixture.SignInUser}', {allowed}, now())");
            var client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(_host.BaseUrl) };
            await client.GetAsync("/Account/SignIn"); // the sign-in stand-in signs the SignInUser in (cookie)
            return client;
        }

        /// <summary>
        /// Takes tuples instead of a dictionary so a key can repeat, as soldTo does in the
        /// cross-selling test.
        /// </summary>
        private static FormUrlEncodedContent Form(params (string, string)[] fields) => new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)));

        [Fact]
        public async Task Admin_page_renders_with_its_script_and_a_denied_user_gets_access_denied()
        {
            var client = await SignedInClient(true);
            var page = await client.GetAsync("/");
            string html = await page.Content.ReadAsStringAsync();
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            Assert.Contains("app.controller(\"MainCtrl\"", html);
            // The page embeds the host's own base URL in the API address its script calls.
            Assert.Contains(_host.BaseUrl + "/api/v1/GetAllCycles", html);
            Assert.Contains("id=\"modalRuleBuilder\"", html);
            // every script and style the layout loads (the libraries are copied from npm at build)
            var assets = System.Text.RegularExpressions.Regex.Matches(html, "(?:src|href)=\"(/(?:lib|js)/[^\"]+)\"").Select(m => m.Groups[1].Value).ToList();
            // Exactly 11 layout assets are expected, so adding or removing a script or style in
            // the layout changes this count.
            Assert.Equal(11, assets.Count);
            foreach (string asset in assets) Assert.Equal(HttpStatusCode.OK, (await client.GetAsync(asset)).StatusCode);

            // The same user is now stored with IsAllow false.
            client = await SignedInClient(false);
            var denied = await client.GetAsync("/Home/Index");
            // RequestUri here is the last one requested after redirects, so the denied request
            // must have been sent on to AccessDenied.
            Assert.EndsWith("/Account/AccessDenied", denied.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Access denied", await denied.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Cycle_saved_from_the_admin_web_is_stored_and_listed()
        {
            var client = await SignedInClient(true);
            // The oCycle. prefix and the indexed cycleSchemas[0] and CommissionElements[0] keys
            // bind one cycle with one schema and one element. RulesQueries is a JSON array held in
            // a string.
            var saved = await client.PostAsync("/Home/AddCycle", Form(
                ("oCycle.Name", "Monthly dealers"), ("oCycle.ForeignName", "Monthly dealers"), ("oCycle.FrequencyID", "3"), ("oCycle.CycleTypeID", "1"),
                ("oCycle.ChannelMemberSalesType", "Indirect"), ("oCycle.ChannelMemberType", "Dealer"),
                ("cycleSchemas[0].Name", "Activations"), ("cycleSchemas[0].ForeignName", "Activations"), ("cycleSchemas[0].CalculationSpecificationID", "1"), ("cycleSchemas[0].Active", "true"),
                ("cycleSchemas[0].CommissionElements[0].Name", "Per activation"), ("cycleSchemas[0].CommissionElements[0].ForeignName", "Per activation"),
                ("cycleSchemas[0].CommissionElements[0].Rules", "this.Amount > 5"), ("cycleSchemas[0].CommissionElements[0].RulesQueries", "[\"select 1\"]"), ("cycleSchemas[0].CommissionElements[0].Weight", "2")));
            // Spaces are stripped and case is ignored, so "isSuccess": true and "IsSuccess":true
            // both match.
            Assert.Contains("\"isSuccess\":true", (await saved.Content.ReadAsStringAsync()).Replace(" ", ""), StringComparison.OrdinalIgnoreCase);
            // Exactly one element named Per activation must be stored under the cycle, joined
            // through its schema by the cycle name.
            Assert.Equal(1L, await _host.Scalar("select count(*) from \"Element\" e join \"Schema\" s on s.\"ID\" = e.\"SchemaId\" join \"Cycle\" c on c.\"ID\" = s.\"CycleID\" where c.\"Name\" = 'Monthly dealers' and e.\"Name\" = 'Per activation'"));
            var cycles = await (await client.PostAsync("/Home/GetAllCycles", null)).Content.ReadAsStringAsync();
            Assert.Contains("Monthly dealers", cycles);
        }

        [Fact]
        public async Task Rule_builder_turns_rule_text_into_a_rule_set_stored_with_the_element()
        {
            // The schema uses CalculationSpecificationID 4, the same value the rule builder posts
            // below as schema.CalculationSpecificationID.
            var cycle = _host.Request(HttpMethod.Post, "/api/v1/AddCycle");
            cycle.Content = new StringContent("{\"cycleModel\": {\"Name\": \"Rules\", \"ForeignName\": \"Rules\", \"FrequencyID\": 3, \"CycleTypeID\": 1, \"ChannelMemberSalesType\": \"Indirect\", \"ChannelMemberType\": \"Dealer\"}, " +
                "\"schemaModels\": [{\"Name\": \"Rules schema\", \"ForeignName\": \"Rules schema\", \"CalculationSpecificationID\": 4, \"CommissionElements\": [{\"Name\": \"First\", \"ForeignName\": \"First\", \"RulesQueries\": \"[]\"}]}]}", Encoding.UTF8, "application/json");
            Assert.True((await _host.Client.SendAsync(cycle)).IsSuccessStatusCode);
            long schemaId = (long)await _host.Scalar("select s.\"ID\" from \"Schema\" s where s.\"Name\" = 'Rules schema'");

            var client = await SignedInClient(true);
            var generated = await client.PostAsync("/RuleBuilder/GenerateResult", Form(("Rules[0].Name", "Big orders"), ("Rules[0].IsActive", "true"),
                ("Rules[0].Conditions[0].FirstOperandProperty", "PlanPrice"), ("Rules[0].Conditions[0].Operation", "1"), ("Rules[0].Conditions[0].ExplicitValue", "5"),
                ("Rules[0].ThenActions[0].AssignedProperty", "IsEligible"), ("Rules[0].ThenActions[0].ExplicitValue", "true"), ("schema.CalculationSpecificationID", "4")));
            var result = Newtonsoft.Json.Linq.JObject.Parse(await generated.Content.ReadAsStringAsync());
            Assert.True((bool)result["isSuccess"], result.ToString());
            string ruleSet = (string)result["resultData"]["ruleSetXml"];
            // The comparison is written inside XML, so ">" appears escaped as "&gt;".
            Assert.Contains("this.PlanPrice &gt; 5", ruleSet);
            // a recharge date condition reads the first recharge ("1RC") within the given days
            var recharge = await client.PostAsync("/RuleBuilder/GenerateResult", Form(("Rules[0].Name", "Recent recharge"), ("Rules[0].IsActive", "true"),
                ("Rules[0].Conditions[0].FirstOperandProperty", "1st Date"), ("Rules[0].Conditions[0].Operation", "67"), ("Rules[0].Conditions[0].ExplicitValue", "30"),
                ("Rules[0].ThenActions[0].AssignedProperty", "IsEligible"), ("Rules[0].ThenActions[0].ExplicitValue", "true"), ("schema.CalculationSpecificationID", "4")));
            string rechargeRules = await recharge.Content.ReadAsStringAsync();
            Assert.Contains("1RC", rechargeRules);
            // The 30 posted as the value appears as the day count in AddDays(30).
            Assert.Contains("AddDays(30)", rechargeRules);

            // Compared with the first rule, this one has a non-numeric value, no IsActive and no
            // action, and the answer must report it as invalid.
            var invalid = await client.PostAsync("/RuleBuilder/GenerateResult", Form(("Rules[0].Name", "Bad"), ("Rules[0].Conditions[0].FirstOperandProperty", "PlanPrice"),
                ("Rules[0].Conditions[0].Operation", "1"), ("Rules[0].Conditions[0].ExplicitValue", "abc"), ("schema.CalculationSpecificationID", "4")));
            Assert.Contains("Rule is invalid", await invalid.Content.ReadAsStringAsync());

            // The generated XML is posted as the element's Rules. The check below requires it to
            // be stored exactly as generated.
            var saved = await client.PostAsync("/Home/AddElement", Form(("SchemaID", schemaId.ToString()), ("Name", "Big orders"), ("ForeignName", "Big orders"), ("Rules", ruleSet), ("RulesQueries", "[]")));
            Assert.Contains("\"isSuccess\":true", await saved.Content.ReadAsStringAsync());
            Assert.Equal(ruleSet, await _host.Scalar($"select \"Rules\" from \"Element\" where \"SchemaId\" = {schemaId} and \"Name\" = 'Big orders'"));
        }

        [Fact]
        public async Task Suspension_list_round_trips_through_the_admin_api()
        {
            var cycle = _host.Request(HttpMethod.Post, "/api/v1/AddCycle");
            cycle.Content = new StringContent("{\"cycleModel\": {\"Name\": \"Suspensions\", \"ForeignName\": \"Suspensions\", \"FrequencyID\": 3, \"CycleTypeID\": 1, \"ChannelMemberSalesType\": \"Indirect\", \"ChannelMemberType\": \"Dealer\"}, " +
                "\"schemaModels\": [{\"Name\": \"Suspended\", \"ForeignName\": \"Suspended\", \"CalculationSpecificationID\": 1, \"CommissionElements\": [{\"Name\": \"E\", \"ForeignName\": \"E\", \"Rules\": \"this.Amount > 1\", \"RulesQueries\": \"[]\"}]}]}", Encoding.UTF8, "application/json");
            Assert.True((await _host.Client.SendAsync(cycle)).IsSuccessStatusCode);
            long schemaId = (long)await _host.Scalar("select s.\"ID\" from \"Schema\" s where s.\"Name\" = 'Suspended'");

            var add = _host.Request(HttpMethod.Post, "/api/v1/AddSuspensionList");
            // The list is sent as a JSON array of one suspension for the new schema.
            add.Content = new StringContent($"[{{\"SchemaId\": {schemaId}, \"DealerCode\": \"D-100\", \"IsActive\": true, \"Reason\": \"audit\"}}]", Encoding.UTF8, "application/json");
            Assert.True((await _host.Client.SendAsync(add)).IsSuccessStatusCode);
            string list = await (await _host.Client.SendAsync(_host.Request(HttpMethod.Post, $"/api/v1/GetDealerSuspensionList?schemaId={schemaId}"))).Content.ReadAsStringAsync();
            Assert.Contains("D-100", list);

            var delete = _host.Request(HttpMethod.Post, $"/api/v1/DeleteSuspendedDealers?schemaId={schemaId}");
            // Suspended dealers are removed by code, sent as a JSON array, and none may remain for
            // the schema.
            delete.Content = new StringContent("[\"D-100\"]", Encoding.UTF8, "application/json");
            Assert.True((await _host.Client.SendAsync(delete)).IsSuccessStatusCode);
            Assert.Equal(0L, await _host.Scalar($"select count(*) from \"DealerSuspension\" where \"SchemaId\" = {schemaId}"));
        }

        [Fact]
        public async Task Cross_selling_mapping_is_saved_and_removed()
        {
            var client = await SignedInClient(true);
            // Repeating soldTo posts two classes for activator 11, which must be stored as two
            // mapping rows.
            await client.PostAsync("/CrossSellingMappingConfiguration/SaveMapping", Form(("activatorId", "11"), ("soldTo", "21"), ("soldTo", "22")));
            Assert.Equal(2L, await _host.Scalar("select count(*) from \"CrossSellingMapping\" where \"ActivatorClassId\" = 11"));
            string list = await (await client.PostAsync("/CrossSellingMappingConfiguration/GetMappingList", null)).Content.ReadAsStringAsync();
            // The list comes back as JSON holding a JSON string, so its inner quotes are escaped
            // and the text contains RetailerToClassId\":22.
            Assert.Contains("RetailerToClassId\\\":22", list);

            // The two ids go in fields named activatorName and retailerName. Removing class 21
            // leaves only the row for 22.
            await client.PostAsync("/CrossSellingMappingConfiguration/RemoveRetailerClassFromSoldTo", Form(("activatorName", "11"), ("retailerName", "21")));
            Assert.Equal(1L, await _host.Scalar("select count(*) from \"CrossSellingMapping\" where \"ActivatorClassId\" = 11"));
            // Removing the activator's mapping deletes the rows that remain.
            await client.PostAsync("/CrossSellingMappingConfiguration/RemoveCrossSellingMapping", Form(("activator", "11")));
            Assert.Equal(0L, await _host.Scalar("select count(*) from \"CrossSellingMapping\" where \"ActivatorClassId\" = 11"));
        }
    }
}

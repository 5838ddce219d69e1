// The admin page's "Define Rules" picks the schema's rule-builder fields from GetCommissionRuleBuilders (seeded rows).
using Newtonsoft.Json.Linq;
using Xunit;

namespace EVBERO.ServiceHost.Tests
{
    /// <summary>
    /// Runs against the shared host, whose database was seeded when the host created it.
    /// </summary>
    [Collection("host")]
    public class RuleBuilderFieldsTests
    {
        private readonly HostFixture _host;
        public RuleBuilderFieldsTests(HostFixture host) => _host = host;

        [Fact]
        public async Task Rule_builders_list_the_seeded_condition_fields_and_the_amount_action()
        {
            var answer = await _host.Client.SendAsync(_host.Request(HttpMethod.Post, "/api/v1/GetCommissionRuleBuilders"));
            var builders = JArray.Parse(await answer.Content.ReadAsStringAsync());
            // Single throws unless exactly one builder has id 4, and the cast fails if it has no
            // commissionRulesDtos array.
            var fields = (JArray)builders.Single(b => (int)b["id"] == 4)["commissionRulesDtos"];
            Assert.Contains(fields, f => (int)f["isCondition"] == 1 && (string)f["filedName"] == "\"CIC\".\"PlanCode\"");
            // Exactly one entry may be a non-condition, and its filedName is the literal "0.0"
            // rather than a column.
            Assert.Equal("0.0", (string)fields.Single(f => (int)f["isCondition"] != 1)["filedName"]);
        }
    }
}

// The admin page's cycle and schema selects read their lookups as value.id / value.name (frequency, cycle type)
// and value.id / value.description (calculation specification).
using Newtonsoft.Json.Linq;
using Xunit;

namespace EVBERO.ServiceHost.Tests
{
    [Collection("host")]
    public class CyclePanelLookupsTests
    {
        private readonly HostFixture _host;
        public CyclePanelLookupsTests(HostFixture host) => _host = host;

        private async Task<JArray> Post(string action) => JArray.Parse(await (await _host.Client.SendAsync(_host.Request(HttpMethod.Post, "/api/v1/" + action))).Content.ReadAsStringAsync());

        [Fact]
        public async Task Cycle_panel_lookups_carry_the_names_its_selects_read()
        {
            Assert.Equal("Monthly", (string)(await Post("GetFrequencyEnum")).Single(f => (int?)f["id"] == 3)["name"]);
            Assert.Equal("OnDemand", (string)(await Post("GetCycleTypeEnum")).Single(t => (int?)t["id"] == 2)["name"]);
            Assert.Equal("Order History", (string)(await Post("GetCalculationSpecifications")).Single(s => (int?)s["id"] == 4)["description"]);
        }
    }
}

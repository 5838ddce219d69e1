// Issue 16: the data managers over the SalesPoint stand-in's history rows.
using Xunit;

namespace EVBERO.Services.Tests
{
    [Collection("services")]
    public class StandInJobsTests
    {
        readonly ServicesFixture fx;

        public StandInJobsTests(ServicesFixture fixture) { fx = fixture; }

        [Fact]
        public async Task Data_managers_run_twice_store_each_record_once()
        {
            foreach (var action in new[] { "OrderDataManager", "PaymentDataManager", "UpgradeDataManger" })
                for (int run = 0; run < 2; run++)
                {
                    var response = await fx.Client.PostAsync("/api/v1/CommissionDataManager/" + action, null);
                    Assert.True(response.IsSuccessStatusCode, action + ": " + await response.Content.ReadAsStringAsync());
                }
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"OrderHistories\" where \"OrderId\" = 'DM-O-1'"));
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"PaymentHistories\" where \"PaymentId\" = 'DM-P-1'"));
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"UpgradeHistories\" where \"UpgradeId\" = 'DM-U-1'"));
        }
    }
}

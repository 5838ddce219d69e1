// Issue 16: the data managers over the SalesPoint stand-in's history, and a payout the stand-in refuses for a known member.
using System.Text.Json.Nodes;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EVBERO.Services.Tests
{
    [Collection("services")]
    public class StandInJobsTests
    {
        const string Api = "/api/v1/CommissionBackEnd/";
        readonly ServicesFixture fx;

        public StandInJobsTests(ServicesFixture fixture) { fx = fixture; }

        async Task<string> Ok(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
            var response = await fx.Client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, url + ": " + text);
            return text;
        }

        [Fact]
        public async Task Data_managers_run_twice_store_each_record_once()
        {
            foreach (var action in new[] { "OrderDataManager", "PaymentDataManager", "UpgradeDataManger" })
                for (int run = 0; run < 2; run++) await Ok(HttpMethod.Post, "/api/v1/CommissionDataManager/" + action);
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"OrderHistories\" where \"OrderId\" = 'DM-O-1'"));
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"PaymentHistories\" where \"PaymentId\" = 'DM-P-1'"));
            Assert.Equal(1L, await fx.Scalar("select count(*) from \"UpgradeHistories\" where \"UpgradeId\" = 'DM-U-1'"));
        }

        /// <summary>Marks R3000 in the stand-in's data file (read again when changed) as refused with <paramref name="reason"/>, or unmarks it.</summary>
        void MarkRefused(string reason)
        {
            var data = JsonNode.Parse(File.ReadAllText(fx.SalesPointData));
            data["ChannelMembers"].AsArray().Single(m => (string)m["channel_member_code"] == "R3000")["payout_refusal"] = reason;
            File.WriteAllText(fx.SalesPointData, data.ToJsonString());
        }

        [Fact]
        public async Task Refused_payout_of_a_known_member_is_found_with_the_pages_all_area_and_resubmitted()
        {
            const string reason = "Payout refused: the dealer's wallet is blocked.";
            await Ok(HttpMethod.Post, Api + "AddUpgradeHistoryData", new[] { new { TransactionId = "RF-1", MSISDN = "96890000031", AccountId = "A31", NewPlanPrice = "40", DateTime = DateTime.Today.ToString("yyyy-MM-dd"), UserId = "R3000" } });
            var cycle = await fx.SeedOnDemandCycle((long)ActivityTypeEnums.Upgrade, "refused payout");
            MarkRefused(reason);
            try
            {
                await Ok(HttpMethod.Post, Api + "ProcessOndemand", new[] { "RF-1" });
                var payoutId = Convert.ToInt64(await fx.Scalar("select \"PayoutTransactionID\" from \"EvaluationResult\" where \"TransactionId\" = 'RF-1'"));
                // the payout pages' filter with "All" areas, regions, segments and channels
                const string filter = "dealer=R3000&distributor=&area=0&regionID=0&segmentId=0&requesterId=0";
                var row = JArray.Parse(await Ok(HttpMethod.Get, Api + "GetFailedPayoutCommissions?" + filter)).Single(f => (long)f["payoutTransactionID"] == payoutId);
                Assert.Equal(reason, (string)row["message"]);

                await Ok(HttpMethod.Get, Api + $"ResubmitPayoutCommission?payoutTransactionID={payoutId}");
                Assert.Equal((int)PaymentStatusEnum.Payment_In_progress, await fx.Scalar($"select \"PaymentStatusId\" from \"PayoutTransaction\" where \"ID\" = {payoutId}"));
            }
            finally
            {
                MarkRefused(null);
                await fx.Scalar($"update \"Cycle\" set \"IsEnabled\" = false where \"ID\" = {cycle.ID}");
            }
        }
    }
}

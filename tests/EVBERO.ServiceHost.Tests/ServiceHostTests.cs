// The API host's start, its api-key filter, Swagger, the recurring job and the notice mail.
using Xunit;

namespace EVBERO.ServiceHost.Tests
{
    /// <summary>
    /// Every test uses the one host started by HostFixture, so state left by one test, such as
    /// mail, is seen by the others.
    /// </summary>
    [Collection("host")]
    public class ServiceHostTests
    {
        private readonly HostFixture _host;
        public ServiceHostTests(HostFixture host) => _host = host;

        [Fact]
        public async Task Request_without_api_key_is_401_and_with_it_200()
        {
            // The same endpoint is called three times: with no key, with a wrong key (both expect
            // 401), and with the configured key (expects 200).
            var without = await _host.Client.SendAsync(_host.Request(HttpMethod.Get, "/api/v1/CommissionBackEnd/GetAllSchemas", withKey: false));
            Assert.Equal(401, (int)without.StatusCode);
            var wrong = _host.Request(HttpMethod.Get, "/api/v1/CommissionBackEnd/GetAllSchemas", withKey: false);
            wrong.Headers.Add("api-key", "wrong");
            Assert.Equal(401, (int)(await _host.Client.SendAsync(wrong)).StatusCode);
            var with = await _host.Client.SendAsync(_host.Request(HttpMethod.Get, "/api/v1/CommissionBackEnd/GetAllSchemas"));
            Assert.Equal(200, (int)with.StatusCode);
        }

        [Fact]
        public async Task Swagger_document_lists_the_three_controllers()
        {
            string json = await _host.Client.GetStringAsync("/swagger/v1/swagger.json");
            Assert.Contains("/api/v1/CommissionBackEnd/", json);
            Assert.Contains("/api/v1/Commission/", json);
            Assert.Contains("/api/v1/CommissionDataManager/", json);
        }

        [Fact]
        public async Task Recurring_job_is_stored_in_postgresql()
        {
            // Hangfire keeps its jobs in the "hangfire" schema of the test database; count(*)
            // returns bigint, so the assertion compares with 1L.
            var count = await _host.Scalar("select count(*) from hangfire.set where key = 'recurring-jobs' and value = 'DailyCommissionPrepare'");
            Assert.Equal(1L, count);
            var cron = await _host.Scalar("select value from hangfire.hash where key = 'recurring-job:DailyCommissionPrepare' and field = 'Cron'");
            // Standard cron fields: minute 45, hour 09, every day.
            Assert.Equal("45 09 * * *", cron);
        }

        [Fact]
        public void Notice_mail_reaches_the_smtp_stand_in()
        {
            // Assert.Single needs exactly one .eml file for the whole run, so another test that
            // makes the host send mail would break this one.
            var mails = Directory.GetFiles(_host.MailDir, "*.eml").Select(File.ReadAllText).ToList();
            var mail = Assert.Single(mails);
            Assert.Contains("X-Envelope-To: " + HostFixture.MailTo, mail);
            Assert.Contains("DailyCommissionPrepare", mail);
        }

        [Fact]
        public async Task PayoutManger_runs_the_payout_process_on_the_plugin_host()
        {
            var answer = await _host.Client.SendAsync(_host.Request(HttpMethod.Post, "/api/v1/CommissionDataManager/PayoutManger"));
            string body = await answer.Content.ReadAsStringAsync();
            string output;
            // The process handlers may still be appending, so the snapshot is taken under the same
            // lock they use.
            lock (_host.Output) output = _host.Output.ToString();
            // On failure the message shows the response body together with both processes' output.
            Assert.True(answer.IsSuccessStatusCode, body + "\n" + output);
            Assert.Contains("PayoutDataFetch", body);
        }
    }
}

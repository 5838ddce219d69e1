using EVBERO.Utilities;
using Hangfire;

namespace EVBERO.CommissionEngine.DataManager.HangFire
{
    public class HangfireTestJobService : IHangfireTestJobService
    {
        private readonly IBackgroundJobClient _backgroundJobClient;

        public HangfireTestJobService(IBackgroundJobClient backgroundJobClient)
        {
            _backgroundJobClient = backgroundJobClient;
        }

        public void AddFireAndForgetJob(string url, List<string> dataIds)
        {
            _backgroundJobClient.Enqueue<HangfireTestJobService>(x => x.PostDataIds(url, dataIds));
        }

        // The job body: POST the ids as a JSON list, with the api-key the host's controllers require.
        // A failed answer throws, so Hangfire retries the job.
        public async Task PostDataIds(string url, List<string> dataIds)
        {
            var headers = new Dictionary<string, string> { { "api-key", Environment.GetEnvironmentVariable("ApiKey") } };
            HttpResponseMessage response = await RESTAPIWrapper.Call(url, "", "", "", dataIds, RESTAPIWrapper.RESTType.POST, headers);
            response.EnsureSuccessStatusCode();
        }
    }
}

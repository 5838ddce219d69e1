// Queues the on-demand payout of newly captured records: the backend controller's ProcessHistoryData
// hands the new record ids and the ProcessOndemand URL of this host; a Hangfire job posts them there.
namespace EVBERO.CommissionEngine.DataManager.HangFire
{
    public interface IHangfireTestJobService
    {
        void AddFireAndForgetJob(string url, List<string> dataIds);
    }
}

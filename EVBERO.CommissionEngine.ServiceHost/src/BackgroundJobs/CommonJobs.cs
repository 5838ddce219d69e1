// The host's recurring Hangfire jobs. Program registers DailyCommissionPrepare (cron "45 09 * * *");
// Hangfire builds this class in a service scope of the host on each run.
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;

namespace CommissionPortal.Services.BackgroundJobs
{
    public class CommonJobs
    {
        private readonly IServiceProvider _serviceProvider;

        public CommonJobs(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        // Runs the scheduled commission cycles that are due (the calculator decides which are).
        public async Task DailyCommissionPrepare()
        {
            await CommissionBusinessLogic.RunDueScheduledCycles(_serviceProvider);
        }
    }
}

/*
 * Runs commission cycles whose data window is measured in calendar months behind a cutoff, and
 * otherwise follows the same steps as the other scheduled handlers. Eligibility is checked against
 * the recorded cycle transactions, and the calculation is delegated to the injected commission
 * handler. Process falls back to a window from thirty days ago until tomorrow when either bound is
 * DateTime.MinValue.
 */
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.BusinessLogic.FrequencyHandler
{
    public class MonthlyCycleHandler : ICommissionCycleHandler
    {
        private readonly IUnitOfWork unitOfWork;
        private ICommissionHandler _commissionHandler { get; set; }
        public MonthlyCycleHandler(ICommissionHandler commissionHandler, IUnitOfWork unitOfWork)
        {
            _commissionHandler = commissionHandler;
            this.unitOfWork = unitOfWork;
        }

        public async System.Threading.Tasks.Task Process(long commissionCycleID, long commCycleTransactionID,DateTime commissionDataCycleStartDate, DateTime commissionDataCycleEndDate, List<RequesterDto> validChannels)
        {
            if (commissionDataCycleStartDate == DateTime.MinValue) commissionDataCycleStartDate = DateTime.Now.AddDays(-30); //both are valid till date
            if (commissionDataCycleEndDate == DateTime.MinValue) commissionDataCycleEndDate = DateTime.Now.AddDays(1);

            await _commissionHandler.ProcessCommission(commissionCycleID, commCycleTransactionID,commissionDataCycleStartDate, commissionDataCycleEndDate,validChannels);
        }

        public bool IsEligibleForRun(DateTime executionDateTime, EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView cycle, bool processExecutedCycle, out bool isCycleExecuted)
        {
            // This is the only use of the unit of work. The out value is set before the decision
            // is made, so callers see it whether or not the run is eligible.
            isCycleExecuted = unitOfWork.CycleTransactions.IsCycleExecuted(executionDateTime, cycle.ID);

            // To be eligible, the execution time must lie in the past, and either
            // processExecutedCycle must be true or no prior execution may be recorded.
            if (executionDateTime < DateTime.Now && (processExecutedCycle || !isCycleExecuted))
            {
                return true;
            }
            return false;
        }

        public DateTime GetCommissionDataCycleStartDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cuttOffDateTime)
        {
            // Goes back Lateness plus one months. AddMonths clamps to the last valid day, so a
            // cutoff on the 31st with Lateness 0 lands on the 28th, 29th or 30th of the previous
            // month.
            return cuttOffDateTime.AddMonths(-1 * commissionCycle.Lateness - 1);
        }

        public DateTime GetCommissionDataCycleEndDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cuttOffDateTime, DateTime commissionDataCycleStartDate)
        {
            // The end keeps the start's day of month, so a start on the 28th ends on the 28th of
            // the following month.
            return commissionDataCycleStartDate.AddMonths(1);
        }

        public DateTime GetCommissionNextRunDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime lastRunDate)
        {
            // The next run is one month after the last run, or now if that moment has already
            // passed.
            return (DateTime.Now > lastRunDate.AddMonths(1)) ? DateTime.Now : lastRunDate.AddMonths(1);
        }
    }
}

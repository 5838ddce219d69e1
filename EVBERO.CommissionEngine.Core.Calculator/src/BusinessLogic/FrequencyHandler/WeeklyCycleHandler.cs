/*
 * Runs weekly commission cycles. The data window is seven days wide and ends Lateness days before
 * the cutoff. The eligibility rule and the delegation to the injected commission handler match the
 * daily and monthly handlers. When either date is DateTime.MinValue, Process uses the last seven
 * days up to tomorrow.
 */
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Timers;

namespace EVBERO.CommissionEngine.BusinessLogic.FrequencyHandler
{
    public class WeeklyCycleHandler : ICommissionCycleHandler
    {
        private readonly IUnitOfWork unitOfWork;
        private ICommissionHandler _commissionHandler{ get; set; }
        public WeeklyCycleHandler(ICommissionHandler commissionHandler, IUnitOfWork unitOfWork)
        {
            _commissionHandler = commissionHandler;
            this.unitOfWork = unitOfWork;
        }

        public async System.Threading.Tasks.Task Process(long commissionCycleID, long commCycleTransactionID, DateTime commissionDataCycleStartDate, DateTime commissionDataCycleEndDate, List<RequesterDto> validChannels)
        {
            // Each bound that equals DateTime.MinValue is replaced on its own; a real date passed
            // for the other bound is kept.
            if (commissionDataCycleStartDate == DateTime.MinValue) commissionDataCycleStartDate = DateTime.Now.AddDays(-7); //both are valid till date
            if (commissionDataCycleEndDate == DateTime.MinValue) commissionDataCycleEndDate = DateTime.Now.AddDays(1);
            await _commissionHandler.ProcessCommission(commissionCycleID, commCycleTransactionID,commissionDataCycleStartDate,commissionDataCycleEndDate,validChannels);
        }

        public bool IsEligibleForRun(DateTime executionDateTime, EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView cycle,bool processExecutedCycle, out bool isCycleExecuted)
        {
            // The executed flag goes back to the caller through the out parameter on every path.
            isCycleExecuted = unitOfWork.CycleTransactions.IsCycleExecuted(executionDateTime, cycle.ID);
            // Requires an execution time already in the past, plus either reprocessing enabled or
            // no recorded execution.
            if (executionDateTime < DateTime.Now && (processExecutedCycle || !isCycleExecuted))
            {
                return true;
            }
            return false;
        }

        public DateTime GetCommissionDataCycleStartDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cuttOffDateTime)
        {
            // Goes back Lateness plus seven days. For example, Lateness 1 with a cutoff on the
            // 20th gives a start on the 12th.
            return cuttOffDateTime.AddDays(-1 * commissionCycle.Lateness - 7);
        }

        public DateTime GetCommissionDataCycleEndDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cuttOffDateTime, DateTime commissionDataCycleStartDate)
        {
            // The end is seven days after the start, so the example window runs from the 12th to
            // the 19th, one day before the cutoff.
            return commissionDataCycleStartDate.AddDays(7);
        }

        public DateTime GetCommissionNextRunDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime lastRunDate)
        {
            // The next run is a week after the last run, unless that moment has already passed, in
            // which case the run is due now.
            return (DateTime.Now > lastRunDate.AddDays(7)) ? DateTime.Now:lastRunDate.AddDays(7);
        }
    }
}

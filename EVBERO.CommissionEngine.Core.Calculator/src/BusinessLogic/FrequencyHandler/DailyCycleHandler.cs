/*
 * Schedules and runs one-day commission cycles. A caller asks IsEligibleForRun whether an
 * execution time may run, gets the data window from GetCommissionDataCycleStartDate and then
 * GetCommissionDataCycleEndDate (which needs that start), passes it to Process, and plans the next
 * run with GetCommissionNextRunDate. The commission calculation itself is done by the injected
 * commission handler. The unit of work is read only for the executed-cycle check.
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
    public class DailyCycleHandler : ICommissionCycleHandler
    {
        private readonly IUnitOfWork unitOfWork;
        private ICommissionHandler _commissionHandler { get; set; }
        public DailyCycleHandler(ICommissionHandler commissionHandler, IUnitOfWork UnitOfWork)
        {
            _commissionHandler = commissionHandler;
            unitOfWork = UnitOfWork;
        }

        public  async System.Threading.Tasks.Task Process(long commissionCycleID, long commCycleTransactionID, DateTime commissionDataCycleStartDate, DateTime commissionDataCycleEndDate, List<RequesterDto> validChannels)
        {
            // DateTime.MinValue means "not supplied". Each bound is replaced on its own, so a
            // caller may pass just one of them and keep it.
            if (commissionDataCycleStartDate == DateTime.MinValue) commissionDataCycleStartDate = DateTime.Now.AddDays(-1); //both are valid till date
            if (commissionDataCycleEndDate == DateTime.MinValue) commissionDataCycleEndDate = DateTime.Now.AddDays(1);

            await _commissionHandler.ProcessCommission(commissionCycleID, commCycleTransactionID, commissionDataCycleStartDate, commissionDataCycleEndDate, validChannels);
        }

        public bool IsEligibleForRun(DateTime executionDateTime, EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView cycle,bool processExecutedCycle, out bool isCycleExecuted)
        {
            // The out flag is always filled from the cycle transactions, even when the method then
            // returns false.
            isCycleExecuted = unitOfWork.CycleTransactions.IsCycleExecuted(executionDateTime, cycle.ID);
            // A run is eligible only when the execution time is already in the past and either
            // reprocessing is requested or no execution is recorded for that time and cycle.
            if (executionDateTime < DateTime.Now && (processExecutedCycle || !isCycleExecuted))
            {
                return true;
            }
            return false;
        }

        public DateTime GetCommissionDataCycleStartDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cuttOffDateTime)
        {
            // Goes back Lateness plus one days and keeps the cutoff's time of day. For example,
            // Lateness 2 with a cutoff on the 10th gives a start on the 7th.
            return cuttOffDateTime.AddDays(-1*commissionCycle.Lateness - 1);//adding -1 for selecting the previous day of current day, since we want todays business for cycle run
        }

        public DateTime GetCommissionDataCycleEndDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cuttOffDateTime, DateTime commissionDataCycleStartDate)
        {
            // The end is built from the start, not the cutoff. In the example above the window
            // runs from the 7th to the 8th.
            return commissionDataCycleStartDate.AddDays(1);//adding 1 since we are calculating only for one day
        }

        public DateTime GetCommissionNextRunDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime lastRunDate)
        {
            // The result is never earlier than now: if the day after the last run has already
            // passed, the next run is due at once.
            return (DateTime.Now > lastRunDate.AddDays(1)) ? DateTime.Now : lastRunDate.AddDays(1);
        }
    }
}

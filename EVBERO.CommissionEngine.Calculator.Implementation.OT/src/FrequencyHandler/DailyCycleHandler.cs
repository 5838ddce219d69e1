/*
 * Handles a commission cycle that runs every day. The window methods give a data window one day
 * long that sits Lateness days back from the cutoff. IsEligibleForRun decides from the
 * cycle-transaction store whether a run may go ahead. Process hands a window and the matching
 * channel members to ICommissionHandler.ProcessCommission, and GetCommissionNextRunDate moves the
 * schedule on by one day.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Calculator.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.CommissionEngine.DummyData;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.FrequencyHandler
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

        public async Task Process(long commissionCycleID, long commCycleTransactionID,
            DateTime commissionDataCycleStartDate, DateTime commissionDataCycleEndDate, List<RequesterDto> validChannels)
        {
            // DateTime.MinValue marks a date that was not supplied. The fallback window runs from
            // one day before now to one day after now, and both ends keep the current time of day.
            if (commissionDataCycleStartDate == DateTime.MinValue) commissionDataCycleStartDate = DateTime.Now.AddDays(-1);
            if (commissionDataCycleEndDate == DateTime.MinValue) commissionDataCycleEndDate = DateTime.Now.AddDays(1);

            await _commissionHandler.ProcessCommission(commissionCycleID, commCycleTransactionID, commissionDataCycleStartDate,
                commissionDataCycleEndDate, validChannels);
        }

        public bool IsEligibleForRun(DateTime executionDateTime, CommissionCycleView cycle, bool processExecutedCycle, out bool isCycleExecuted)
        {
            // The executed flag is looked up before the time check and is always written to the
            // out parameter, so the caller gets it even when the run is refused. A run is allowed
            // only for a past execution time. A time that has already been executed is allowed
            // only when processExecutedCycle is set.
            isCycleExecuted = unitOfWork.CycleTransactions.IsCycleExecuted(executionDateTime, cycle.ID);
            if (executionDateTime < DateTime.Now && (processExecutedCycle || !isCycleExecuted))
            {
                return true;
            }
            else
                return false;
        }

        public DateTime GetCommissionDataCycleStartDate(CommissionCycleView commissionCycle, DateTime cuttOffDateTime)
        {
            // Goes back Lateness days plus one from the cutoff and keeps the time of day. A cutoff
            // on the 10th with Lateness 2 gives a start on the 7th and, through
            // GetCommissionDataCycleEndDate, an end on the 8th.
            return cuttOffDateTime.AddDays(-1 * commissionCycle.Lateness - 1);
        }

        public DateTime GetCommissionDataCycleEndDate(CommissionCycleView commissionCycle, DateTime cuttOffDateTime, DateTime commissionDataCycleStartDate)
        {
            return commissionDataCycleStartDate.AddDays(1);
        }

        public DateTime GetCommissionNextRunDate(CommissionCycleView commissionCycle, DateTime lastRunDate)
        {
            return lastRunDate.AddDays(1);
        }

    }
}

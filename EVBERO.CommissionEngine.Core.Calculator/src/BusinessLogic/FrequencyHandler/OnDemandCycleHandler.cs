/*
 * Runs commission on request rather than on a schedule, through the injected commission handler.
 * There are two forms of Process: one for a single instant commission described by dealer and
 * subscriber details, and one for a range of achieved event types. ProcessInstant runs a trial and
 * returns its evaluation results to the caller. The three date helpers have async signatures and
 * choose between a day-based window and a month-based window by the cycle's FrequencyID. Unlike
 * the scheduled handlers, this class has no eligibility check and no unit of work.
 */
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.BusinessLogic.FrequencyHandler
{
    public class OnDemandCycleHandler : ICommissionInstantHandler
    {
        /// <summary>
        /// All commission work is forwarded to this handler; the class keeps no other state.
        /// </summary>
        private ICommissionHandler _commissionHandler { get; set; }
        public OnDemandCycleHandler(ICommissionHandler commissionHandler)
        {
            _commissionHandler = commissionHandler;
        }

        public async System.Threading.Tasks.Task Process(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, 
            EVBERO.CommissionEngine.Common.DataContract.InstantCommissionTypeEnum instantCommissionType,
            string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission
            , long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType)
        {           
            // Every argument is passed through unchanged, including the parent-dealer share and
            // hierarchy type. No default dates are filled in here.
            await _commissionHandler.ProcessInstantCommission(commissionCycleID, commCycleTransactionID, startDate, endDate,instantCommissionType
                , IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, isMonthlyCommission
                , instantCommissionRequestID, activationCommissionID
                ,dealerParentCode,dealerParentPercentage,dealerHierarchyType);
        }

        public async System.Threading.Tasks.Task<List<EvaluationResult>> ProcessInstant(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate,
            EVBERO.CommissionEngine.Common.DataContract.InstantCommissionTypeEnum instantCommissionType,
            string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission
            , long instantCommissionRequestID,  string data)
        {         
            // The trial call takes the opaque data string in place of the activation and
            // parent-dealer arguments. Its result list is returned as received.
            List<EvaluationResult> lstEvaluationResult =  await _commissionHandler.ProcessInstantCommissionTrial(commissionCycleID, commCycleTransactionID, startDate, 
                                                endDate, instantCommissionType
                                                , IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, isMonthlyCommission
                                                , instantCommissionRequestID, data);
            return lstEvaluationResult;
        }

   

        public async System.Threading.Tasks.Task Process(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID)
        {
            // Forwards the range of achieved event type IDs as given; nothing here checks that the
            // "from" ID is not above the "to" ID.
            await _commissionHandler.ProcessInstantCommission(commissionCycleID, commCycleTransactionID, startDate, endDate, from_AchievedEventTypeID, to_AchievedEventTypeID);
        }
        /// <summary>
        /// Awaiting a one-millisecond delay gives each date helper a real await, so they can keep
        /// Task-returning signatures while doing only synchronous arithmetic.
        /// </summary>
        private async System.Threading.Tasks.Task LongRunningOperationAsync()
        {
            // Simulate asynchronous work
            await System.Threading.Tasks.Task.Delay(1);
        }
        public async System.Threading.Tasks.Task<DateTime> GetCommissionDataCycleStartDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime cycleRunDate)
        {
            // Since all are same - this is added to facilitate async signatures 
            await LongRunningOperationAsync();
            // Only FrequencyID 3 takes the month-based branch. Case 1 and any other value,
            // including unknown ones, fall through to the day-based result.
            switch (commissionCycle.FrequencyID)
            {                
                case 1:
                    // Building a new DateTime drops the time of day, so a run at 14:30 on the 5th
                    // starts the window at midnight on the 5th.
                    return new DateTime(cycleRunDate.Year, cycleRunDate.Month, cycleRunDate.Day);
                case 3:
                    // Snaps to midnight on the first of the run's month, whatever day the run
                    // happens on.
                    return new DateTime(cycleRunDate.Year, cycleRunDate.Month, 1);
                default:
                    return new DateTime(cycleRunDate.Year, cycleRunDate.Month, cycleRunDate.Day);
            }
        }

        public async System.Threading.Tasks.Task<DateTime> GetCommissionDataCycleEndDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime commissionDataCycleStartDate)
        {
            // Since all are same - this is added to facilitate async signatures
            await LongRunningOperationAsync();
            switch (commissionCycle.FrequencyID)
            {                
                case 1:
                    // The end is inclusive and lands on the last millisecond of the day: a start
                    // at midnight on the 5th ends at 23:59:59.999 on the 5th.
                    return commissionDataCycleStartDate.AddDays(1).AddMilliseconds(-1);
                case 3:
                    // Ends one millisecond before the next month begins, so a start on the 1st
                    // covers the whole calendar month.
                    return commissionDataCycleStartDate.AddMonths(1).AddMilliseconds(-1);
                default:
                    return commissionDataCycleStartDate.AddDays(1).AddMilliseconds(-1);
            }
        }

        public async System.Threading.Tasks.Task<DateTime> GetCommissionNextRunDate(EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView commissionCycle, DateTime lastRunDate)
        {
            // Since all are same - this is added to facilitate async signatures
            await LongRunningOperationAsync();
            // Adds one day or one month to the last run without comparing to the current time, so
            // a long-past last run can give a next run date that is also in the past.
            switch (commissionCycle.FrequencyID)
            {                
                case 1:
                    return lastRunDate.AddDays(1);
                case 3:
                    return lastRunDate.AddMonths(1);
                default:
                    return lastRunDate.AddDays(1);
            }
        }
    }
}

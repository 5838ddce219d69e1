/*
 * Serves on-demand (instant) commission requests. The three processing methods pass their
 * arguments unchanged to the matching instant methods of the injected ICommissionHandler. The
 * window and next-run methods pick their arithmetic from the cycle's FrequencyID. Each window or
 * next-run method first awaits a one-millisecond delay, so callers always await a real
 * asynchronous step.
 */
using EVBERO.CommissionEngine.Calculator.Interfaces.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.DummyData;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.FrequencyHandler
{
    public class OnDemandCycleHandler : ICommissionInstantHandler
    {
        private ICommissionHandler _commissionHandler { get; set; }

        public OnDemandCycleHandler(ICommissionHandler commissionHandler)
        {
            _commissionHandler = commissionHandler;
        }
        /// <summary>
        /// Sends the full request, including the eligible dealer list, to ProcessInstantCommission
        /// and returns no result.
        /// </summary>
        public async Task Process(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID,
            bool? isMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, List<RequesterDto> elegibleDealers)
        {
            await _commissionHandler.ProcessInstantCommission(commissionCycleID, commCycleTransactionID, startDate, endDate, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, isMonthlyCommission, instantCommissionRequestID, activationCommissionID, elegibleDealers);
        }

        /// <summary>
        /// Trial variant: it returns the evaluation results from ProcessInstantCommissionTrial to
        /// the caller. It takes a raw data string in place of the dealer list and activation ID.
        /// </summary>
        public async Task<List<Domain.OT.EvaluationResult>> ProcessInstant(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID,
            bool? isMonthlyCommission, long instantCommissionRequestID, string data)
        {
            var lstEvaluationResult = await _commissionHandler.ProcessInstantCommissionTrial(commissionCycleID, commCycleTransactionID, startDate, endDate, instantCommissionType, IMSI, dealerCode, dealerPrepaidTarget, dealerSegmentID, isMonthlyCommission, instantCommissionRequestID, data);

            return lstEvaluationResult;
        }

        /// <summary>
        /// Overload that selects the work by a range of achieved event type IDs rather than by
        /// dealer or IMSI details.
        /// </summary>
        public async Task Process(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID)
        {
            await _commissionHandler.ProcessInstantCommission(commissionCycleID, commCycleTransactionID, startDate, endDate, from_AchievedEventTypeID, to_AchievedEventTypeID);
        }


        /// <summary>
        /// Only awaits Task.Delay(1); the date methods below call it before computing, so they
        /// complete asynchronously.
        /// </summary>
        private async Task LongRunningOperationAsync()
        {
            await Task.Delay(1);
        }

        public async Task<DateTime> GetCommissionDataCycleStartDate(CommissionCycleView commissionCycle, DateTime cycleRunDate)
        {
            await LongRunningOperationAsync();
            // Weekly shares Daily's branch, so a weekly cycle here gets a one-day window and a
            // one-day step. Any frequency not listed falls to the one-day default.
            switch (commissionCycle.FrequencyID)
            {
                case (long)FrequencyEnum.Daily:
                case (long)FrequencyEnum.Weekly:
                    {
                        // Truncates to midnight of the run day; a run at 14:30 on the 17th starts
                        // the window at 00:00 on the 17th.
                        return new DateTime(cycleRunDate.Year,cycleRunDate.Month,cycleRunDate.Day);
                    }
                case (long)FrequencyEnum.Monthly:
                    {
                        // A monthly window always starts at midnight on the first of the run's
                        // month, whatever day the run falls on.
                        return new DateTime(cycleRunDate.Year, cycleRunDate.Month, 1);
                    }
                default:
                    {
                        return new DateTime(cycleRunDate.Year, cycleRunDate.Month, cycleRunDate.Day);
                    }
            }
        }

        public async Task<DateTime> GetCommissionDataCycleEndDate(CommissionCycleView commissionCycle, DateTime commissionDataCycleStartDate)
        {
            await LongRunningOperationAsync();
            switch (commissionCycle.FrequencyID)
            {
                case (long)FrequencyEnum.Daily:
                case (long)FrequencyEnum.Weekly:
                    {
                        // Ends one millisecond before the next midnight. A start at 00:00 on the
                        // 17th gives 23:59:59.999 on the 17th, so the window never reaches into
                        // the next day's window.
                        return commissionDataCycleStartDate.AddDays(1).AddMilliseconds(-1);
                    }
                case (long)FrequencyEnum.Monthly:
                    {
                        // A start on the 1st gives the last millisecond of that month's final day.
                        // AddMonths takes care of month lengths, so February ends on the 28th or
                        // 29th.
                        return commissionDataCycleStartDate.AddMonths(1).AddMilliseconds(-1);
                    }
                default:
                    {
                        return commissionDataCycleStartDate.AddDays(1).AddMilliseconds(-1);
                    }
            }
        }

        /// <summary>
        /// Steps by one day for Daily, Weekly and any unlisted frequency, and by one calendar month
        /// for Monthly.
        /// </summary>
        public async Task<DateTime> GetCommissionNextRunDate(CommissionCycleView commissionCycle, DateTime lastRunDate)
        {
            await LongRunningOperationAsync();
            switch (commissionCycle.FrequencyID)
            {
                case (long)FrequencyEnum.Daily:
                case (long)FrequencyEnum.Weekly:
                    {
                        return lastRunDate.AddDays(1);
                    }
                case (long)FrequencyEnum.Monthly:
                    {
                        return lastRunDate.AddMonths(1);
                    }
                default:
                    {
                        return lastRunDate.AddDays(1);
                    }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// contains the information needed for the commission report
    /// </summary>
    public class CommissionReport
    {
        /// <summary>
        /// Counts are declared as double, so they can hold fractional values.
        /// </summary>
        public string ChannelMemberCode { get; set; }
        public double TotalCommission { get; set; }
        public double PayOutAmount { get; set; }
        public double DueAmount { get; set; }
        public double NumberConnected { get; set; }
        public double NumberPending { get; set; }
        public double NumberReject { get; set; }
        public List<PayOutListReport> PayOutList { get; set; }
        public List<TargetAchievementReport> TargetAchievement { get; set; }
        public List<ListCommissionReport> Commissions { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// holds the data required for the paylist report
    /// </summary>
    public class PayOutListReport
    {
        public double Amount { get; set; }
        /// <summary>
        /// Dates in these report rows are strings, so sorting them compares text, not dates.
        /// </summary>
        public string Date { get; set; }
    }

    /// <summary>
    /// holds the data required for the target achievement report
    /// </summary>
    public class TargetAchievementReport
    {
        public int Target { get; set; }
        public int Achievement { get; set; }
        public string Date { get; set; }
    }

    /// <summary>
    /// holds the details of the data required for the commission listing report
    /// </summary>
    public class ListCommissionReport
    {
        public ListCommissionReport() { }

        /// <summary>Fills the plan and activity columns from the captured record of the commission.</summary>
        public ListCommissionReport(EVBERO.CommissionEngine.Core.Domain.Data.CommissionInfoCapture info)
        {
            PlanName = info?.PlanName;
            PlanPrice = info?.Amount ?? 0;
            DataId = info?.RecordId;
            Activity = ((ActivityTypeEnums)(info?.CommissionInfoTypesRef ?? 0)).ToString();
        }

        public string ChannelMemberCode { get; set; }
        /// <summary>
        /// Unlike the other report rows, this Date is a real DateTime.
        /// </summary>
        public DateTime Date { get; set; }
        public string Activity { get; set; }
        public int NumberActivity { get; set; }
        public string PlanName { get; set; }
        public double PlanPrice { get; set; }
        public double BillAmount { get; set; }
        public double EarnedCommission { get; set; }
        public long CycleId { get; set; }
        public long Id { get; set; }
        public long CycleTransactionId { get; set; }
        /// <summary>
        /// DataId is a string, while the other Ids are longs.
        /// </summary>
        public string DataId { get; set; }
        public long StatusCode { get; set; }
    }
}

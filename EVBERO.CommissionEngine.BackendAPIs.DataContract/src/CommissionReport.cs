/*
 * Shapes a channel member's commission report. CommissionReport holds headline totals and the
 * connected, pending and rejected counts, plus three nested lists: payouts,
 * target-versus-achievement points and individual commission lines. The other three classes are
 * the plain row types for those lists.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CommissionReport
    {
        public string ChannelMemberCode { get; set; }
        public double TotalCommission { get; set; }
        public double PayOutAmount { get; set; }
        public double DueAmount { get; set; }
        /// <summary>
        /// These three counts are typed as double rather than int.
        /// </summary>
        public double NumberConnected { get; set; }
        public double NumberPending { get; set; }
        public double NumberReject { get; set; }

        /// <summary>
        /// The lists start out null; nothing in this class creates them.
        /// </summary>
        public List<PayOutListReport> PayOutList { get; set; }
        public List<TargetAchievementReport> TargetAchievement { get; set; }
        public List<ListCommissionReport> Commissions { get; set; }
        public string Message { get; set; }
    }
    public class PayOutListReport
    {
        public double Amount { get; set; }
        /// <summary>
        /// Date is text here, so sorting or filtering by date needs parsing; ListCommissionReport
        /// uses a DateTime instead.
        /// </summary>
        public string Date { get; set; }
    }
    public class TargetAchievementReport
    {
        public int Target { get; set; }
        public int Achievement { get; set; }
        public string Date { get; set; }
    }
    public class ListCommissionReport
    {
        public string ChannelMemberCode { get; set; }
        public System.DateTime Date { get; set; }
        public string Activity { get; set; }
        public int NumberActivity { get; set; }
        public string PlanName { get; set; }
        public double PlanPrice { get; set; }
        public double BillAmount { get; set; }
        public double EarnedCommission { get; set; }
        public long CycleId { get; set; }
        /// <summary>
        /// Id, CycleId and CycleTransactionId are separate long keys, while DataId is held as text.
        /// </summary>
        public long Id { get; set; }
        public long CycleTransactionId { get; set; }
        public string DataId { get; set; }
        public long StatusCode { get; set; }
    }
}

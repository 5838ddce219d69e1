// Request rows of the backend controller's Add*HistoryData actions (online sync feeds); each is
// mapped there to a CommissionInfoCapture. Dates and prices arrive as text and are parsed there.
namespace EVBERO.CommissionEngine.BackendAPIs.ServiceHost.APIs.Models
{
    /// <summary>
    /// Every member is a string with no default, so a field the sender leaves out binds as null.
    /// The HBB row identifies the line by FDN, where the postpaid and prepaid rows use MSISDN.
    /// </summary>
    public class HbbOrderHistoryDto
    {
        public string OrderId { get; set; }
        public string FDN { get; set; }
        public string AccountId { get; set; }
        public string UserId { get; set; }
        public string PlanName { get; set; }
        public string PlanCode { get; set; }
        /// <summary>
        /// The price stays the text it was sent as, so "99.00" and "99" arrive as different
        /// strings.
        /// </summary>
        public string PlanPrice { get; set; }
        public string DateTime { get; set; }
        public string BillAccountNo { get; set; }
    }

    public class PostpaidHistoryDto
    {
        public string OrderId { get; set; }
        public string MSISDN { get; set; }
        public string AccountId { get; set; }
        public string UserId { get; set; }
        public string PlanName { get; set; }
        public string PlanCode { get; set; }
        public string PlanPrice { get; set; }
        public string DateTime { get; set; }
        public string BillAccountNo { get; set; }
    }

    /// <summary>
    /// Differs from PostpaidHistoryDto only in carrying SubscrNo in place of BillAccountNo.
    /// </summary>
    public class PrepaidHistoryDto
    {
        public string OrderId { get; set; }
        public string MSISDN { get; set; }
        public string AccountId { get; set; }
        public string UserId { get; set; }
        public string PlanName { get; set; }
        public string PlanCode { get; set; }
        public string PlanPrice { get; set; }
        public string DateTime { get; set; }
        public string SubscrNo { get; set; }
    }

    /// <summary>
    /// A termination row names no line number, plan or price. It carries only the transaction, the
    /// account, the subscription type as text and the time the subscription ended.
    /// </summary>
    public class TerminationHistoryDto
    {
        public string TransactionId { get; set; }
        public string AccountId { get; set; }
        public string SubscriptionType { get; set; }
        public string TerminationDateTime { get; set; }
    }

    /// <summary>
    /// An upgrade row carries two name, code and price triples, old before new, plus the line's
    /// MSISDN and the user. It is keyed by TransactionId rather than an order id.
    /// </summary>
    public class UpgradeHistoryDto
    {
        public string TransactionId { get; set; }
        public string MSISDN { get; set; }
        public string AccountId { get; set; }
        public string OldPlanName { get; set; }
        public string OldPlanCode { get; set; }
        public string OldPlanPrice { get; set; }
        public string NewPlanName { get; set; }
        public string NewPlanCode { get; set; }
        public string NewPlanPrice { get; set; }
        public string DateTime { get; set; }
        public string UserId { get; set; }
    }
}

// Request/response contracts of the backend services (CommissionServiesBackEndAPI) and of the
// SalesPoint/fake-server integrations (ExternalIntegrations), written from their call sites.
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// Carries one redemption: which dealer, which product and how many, plus the decision fields
    /// IsApproved and Reason.
    /// </summary>
    public class RedeemRequest
    {
        public int ID { get; set; }
        public string ReferenceID { get; set; }
        public string Product { get; set; }
        public string DealerCode { get; set; }
        /// <summary>
        /// Nullable, so a request can carry no decision at all, which is distinct from an explicit
        /// false.
        /// </summary>
        public bool? IsApproved { get; set; }
        public string Reason { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>
    /// Generic id-and-name pair for lookup lists; Id is a long, so it holds both int and long keys
    /// without loss.
    /// </summary>
    public class LookupView
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Flat dealer row: the numeric keys point at its distributor, region and segment, while Area,
    /// Code and Name are plain text.
    /// </summary>
    public class DealerView
    {
        public int ID { get; set; }
        public int DistributorID { get; set; }
        public int RegionID { get; set; }
        public int SegmentID { get; set; }
        public string Area { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Schema entry for lists; the two channel-member fields are free text, not enum values.
    /// </summary>
    public class SchemaView
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string ChannelMemberSalesType { get; set; }
        public string ChannelMemberType { get; set; }
    }

    public class ElementView
    {
        /// <summary>
        /// An array, so one view carries several element names; it stays null unless set.
        /// </summary>
        public string[] Name { get; set; }
    }

    /// <summary>
    /// Point balances of one point account; the counts are separate fields, and this type does not
    /// compute TotalPoint from the others.
    /// </summary>
    public class PointsInfo
    {
        public long PointID { get; set; }
        public string Name { get; set; }
        public int AvailablePoints { get; set; }
        public int RedeemedPoints { get; set; }
        public int ReservedPoints { get; set; }
        public int TotalPoint { get; set; }
        public int TierId { get; set; }
        /// <summary>
        /// Typed as object, so any extra payload passes through unchanged and must be cast before
        /// use.
        /// </summary>
        public object ExtensionData { get; set; }
    }

    /// <summary>
    /// One failed payout row together with its commission, dealer, cycle and schema context.
    /// </summary>
    public class FailedPayoutCommissionReport
    {
        /// <summary>
        /// CommssionID and PayoutTransactionID tie the row back to the commission and to the payout
        /// attempt.
        /// </summary>
        public long CommssionID { get; set; }
        public long PayoutTransactionID { get; set; }
        public string DealerCode { get; set; }
        public string Dealer { get; set; }
        public string Distributor { get; set; }
        public string TransactionType { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
        public string Planner { get; set; }
        /// <summary>
        /// The property shares its name with the System.DateTime type; C# resolves which one is
        /// meant from context, so the type stays usable in this class.
        /// </summary>
        public DateTime? DateTime { get; set; }
        public double NetSales { get; set; }
        public double Commission { get; set; }
        public double? Taxes { get; set; }
        /// <summary>
        /// Amount and GrossAmount are text, unlike the numeric NetSales and Commission, so
        /// arithmetic on them needs parsing first.
        /// </summary>
        public string Amount { get; set; }
        public string GrossAmount { get; set; }
        public string Cycle { get; set; }
        public DateTime? CycleDate { get; set; }
        public string Schema { get; set; }
        public string Reason { get; set; }
        public string ReasonDetails { get; set; }
        public string DistributionChannel { get; set; }
        public string PaidAs { get; set; }
        public DateTime? PaymentDate { get; set; }
    }

    /// <summary>
    /// Payout report row mixing dealer figures with cycle, schema and payment context; most numeric
    /// fields are nullable, so a missing figure stays null rather than reading as zero.
    /// </summary>
    public class PayoutCommissionReport
    {
        public long? TransactionID { get; set; }
        /// <summary>
        /// CycleDate is text here, whereas the report function row carries RunDateTime as a
        /// DateTime?, so copying one into the other needs formatting.
        /// </summary>
        public string CycleDate { get; set; }
        public string CycleFrequencyName { get; set; }
        public long? CycleFrequencyID { get; set; }
        public long? ChannelMemberID { get; set; }
        public string DealerCode { get; set; }
        public string DealerName { get; set; }
        public string SegmentName { get; set; }
        public string ParentName { get; set; }
        public string RegionName { get; set; }
        public string AreaName { get; set; }
        public int? PrepaidCustomerBase { get; set; }
        public int? PostpaidCustomerBase { get; set; }
        public int? TotalCustomerBase { get; set; }
        public int? PrepaidTarget { get; set; }
        public int? PostpaidTarget { get; set; }
        public double? CalculatedAmount { get; set; }
        public double? PayoutAmount { get; set; }
        public string PayoutPayoutStatus { get; set; }
        public string Amount { get; set; }
        public string GrossAmount { get; set; }
        public string Cycle { get; set; }
        public string CycleTransaction { get; set; }
        public string CycleTransactionSchema { get; set; }
        public string Schema { get; set; }
        public string Dealer { get; set; }
        public string Status { get; set; }
        public string DistributionChannel { get; set; }
        public string PaidAs { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string ref_trx_id { get; set; }
        public string MSISDN { get; set; }
        public string AccountId { get; set; }
        /// <summary>
        /// Vat and ChildVat are plain doubles, so an unset value reads as 0, unlike the nullable
        /// amounts above.
        /// </summary>
        public double Vat { get; set; }
        public double ChildVat { get; set; }
        /// <summary>
        /// Per-element summaries for the row; the list is null until assigned.
        /// </summary>
        public List<CommissionSumary> CommissionSummary { get; set; }
    }

    /// <summary>
    /// Payout totals per status; TotalDealerCount is a long? while the matching function row has an
    /// int? TotalDealersCurrentCycle, so copying across widens the value.
    /// </summary>
    public class TotalPayoutCommissions
    {
        public long? PaymentStatusID { get; set; }
        public string PaymentStatus { get; set; }
        public double? CalculatedAmount { get; set; }
        public double? PayoutAmount { get; set; }
        public long? TotalDealerCount { get; set; }
        public string Status { get; set; }
        public long StatusId { get; set; }
        public double Total { get; set; }
    }

    /// <summary>
    /// Same members and types as GetInstantCommissionPivotReportResult, so a row copies across
    /// field by field.
    /// </summary>
    public class InstantCommissionDetails
    {
        public DateTime? CycleDate { get; set; }
        public string Dealer { get; set; }
        public DateTime? ActivationDate { get; set; }
        public string IMSI { get; set; }
        public string PaymentStatus { get; set; }
        public string Payload { get; set; }
        /// <summary>
        /// Guaranteed and TargetExceeded are non-nullable, so a missing figure shows as 0.
        /// </summary>
        public double Guaranteed { get; set; }
        public double TargetExceeded { get; set; }
    }

    /// <summary>One captured record behind an evaluation (commission data of a dealer in a cycle schema).</summary>
    public class EvaluationDataDetails
    {
        public string Code { get; set; }
        public string DetailedId { get; set; }
        public string MSISDN { get; set; }
        public string OrderId { get; set; }
        public string Plan { get; set; }
        public string PlanPrice { get; set; }
        public string ActivityType { get; set; }
        public DateTime? TransactionDate { get; set; }
        /// <summary>
        /// CommissionAmount and AdjustmentAmount are text while Vat, ChildVat and
        /// ChildEarnedCommission are doubles, so totals over the amounts need parsing first.
        /// </summary>
        public string CommissionAmount { get; set; }
        public string AdjustmentAmount { get; set; }
        public double Vat { get; set; }
        public double ChildVat { get; set; }
        public double ChildEarnedCommission { get; set; }
    }

    /// <summary>One evaluated record of an element summary (GetCommissionSummary with non-achieved details).</summary>
    public class CommissionDetails
    {
        public long ID { get; set; }
        public long RowNumber { get; set; }
        public string ChannelMemberCode { get; set; }
        public string ChannelMemberTitle { get; set; }
        public long EventOrRecordOid { get; set; }
        public string EventOrRecordIdentifier { get; set; }
        public long Event_RecordOidRef { get; set; }
        public string EventType { get; set; }
        public long EvaluationOidRef { get; set; }
        /// <summary>
        /// ElementOidRef is the only nullable reference here, so a record can exist without an
        /// element while the other Oid references always hold a number.
        /// </summary>
        public long? ElementOidRef { get; set; }
        /// <summary>
        /// Data_In, Data_Out, Error_Out and Plugin_Trace_Out are free text kept as strings; this
        /// type does not parse their content.
        /// </summary>
        public string Data_In { get; set; }
        public string Data_Out { get; set; }
        public string Error_Out { get; set; }
        public string Plugin_Trace_Out { get; set; }
        public string BillingId { get; set; }
        public string ContractualActionId { get; set; }
        public long StatusOidRef { get; set; }
        public long StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public double Amount { get; set; }
        public double EarnedCommission { get; set; }
        /// <summary>
        /// Six generic text slots; this type gives them no fixed meaning.
        /// </summary>
        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        public string Attribute4 { get; set; }
        public string Attribute5 { get; set; }
        public string Attribute6 { get; set; }
        public DateTime CreationDate { get; set; }
        public string CycleTransactionName { get; set; }
    }

    // Rows of the PostgreSQL report functions (column names as the functions return them).
    public class GetInstantCommissionPivotReportResult
    {
        public DateTime? CycleDate { get; set; }
        public string Dealer { get; set; }
        public DateTime? ActivationDate { get; set; }
        public string IMSI { get; set; }
        public string PaymentStatus { get; set; }
        public string Payload { get; set; }
        public double Guaranteed { get; set; }
        public double TargetExceeded { get; set; }
    }

    /// <summary>
    /// Dealer-level figures of one run; every numeric column is nullable, so a null column arrives
    /// as null rather than as zero.
    /// </summary>
    public class GetDealerCommissionDataResult
    {
        public string DealerCode { get; set; }
        public DateTime? RunDateTime { get; set; }
        public int? PrepaidCustomerBase { get; set; }
        public int? PostpaidCustomerBase { get; set; }
        public int? TotalCustomerBase { get; set; }
        public int? PrepaidTarget { get; set; }
        public int? PostpaidTarget { get; set; }
        public double? CalculatedAmount { get; set; }
        public double? PayoutAmount { get; set; }
    }

    /// <summary>
    /// Function row with the same figures as PayoutCommissionReport, but with RunDateTime and
    /// PrarentID where the report type has a text CycleDate and ParentName.
    /// </summary>
    public class GetPayoutCommissionBySegmentAndRegionResult
    {
        public long? TransactionID { get; set; }
        public DateTime? RunDateTime { get; set; }
        public string CycleFrequencyName { get; set; }
        public long? CycleFrequencyID { get; set; }
        public long? DealerID { get; set; }
        public string DealerCode { get; set; }
        public string DealerName { get; set; }
        public string SegmentName { get; set; }
        public long? PrarentID { get; set; }
        public string RegionName { get; set; }
        public string AreaName { get; set; }
        public int? PrepaidCustomerBase { get; set; }
        public int? PostpaidCustomerBase { get; set; }
        public int? TotalCustomerBase { get; set; }
        public int? PrepaidTarget { get; set; }
        public int? PostpaidTarget { get; set; }
        public double? CalculatedAmount { get; set; }
        public double? PayoutAmount { get; set; }
        public string PayoutStatus { get; set; }
    }

    public class GetTotalPayoutCommissionsByStatusResult
    {
        public long? PaymentStatusID { get; set; }
        public string PaymentStatus { get; set; }
        public double? CalculatedAmount { get; set; }
        public double? PayoutAmount { get; set; }
        public int? TotalDealersCurrentCycle { get; set; }
    }

    /// <summary>A bill collection of the fake JSON server, with its date as text.</summary>
    public class GetBillCollectionsDto
    {
        public double Vat { get; set; }
        public double Total { get; set; }
        public string BillCollectionId { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Date arrives as text; BillCollectionsDto has the same shape with Date as a DateTime, so
        /// moving a row across needs a parse that can fail on malformed text.
        /// </summary>
        public string Date { get; set; }
    }

    public class BillCollectionsDto
    {
        public double Vat { get; set; }
        public double Total { get; set; }
        public string BillCollectionId { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime Date { get; set; }
    }

    /// <summary>How the instant-commission and commission-summary reports group their rows.</summary>
    public enum ReportGroupTypeEnum
    {
        /// <summary>
        /// NONE is 0, so an unset ReportGroupTypeEnum value means no grouping.
        /// </summary>
        NONE = 0,
        BY_DEALER = 1,
        ALL_DEALERS_BY_CYCLE_DATE = 2
    }

    /// <summary>Activity filter of the commission report; 0 takes every activity.</summary>
    public enum ActivityTypeEnums
    {
        All = 0,
        HBBOrder = 1,
        Postpaid = 2,
        Prepaid = 3,
        Upgrade = 4,
        HBBAssignation = 5,
        Migration = 6,
        ClawBack = 7
    }

    public class SubscriptionPlan
    {
        public long ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>Status of an evaluation result written by the rule queries and not yet paid (a Status row id).</summary>
    public enum EvaluationResultStatus
    {
        /// <summary>
        /// Stored is 1, the same number StatusEnum gives CalculatorApplied, so a cast between the
        /// two enums maps one onto the other.
        /// </summary>
        Stored = 1
    }

    /// <summary>Element type: a calculator element (ElementTypeID) is always achieved.</summary>
    public enum ElementTypeEnum
    {
        /// <summary>
        /// Rule is 0, so an unset ElementTypeEnum value reads as Rule.
        /// </summary>
        Rule = 0,
        Calculator = 1
    }

    /// <summary>Statistics shown per element in the commission summary.</summary>
    public enum StatisticsEnum
    {
        /// <summary>
        /// No explicit values: TotalCount is 0, Sum 1, Count 2 and Average 3, so inserting or
        /// reordering members changes the stored numbers.
        /// </summary>
        TotalCount,
        Sum,
        Count,
        Average
    }

    /// <summary>How a schema pays its commission (Schema.PaymentMethod).</summary>
    public enum PaymentMethod
    {
        /// <summary>
        /// Numbering starts at 1, so default(PaymentMethod), which is 0, names none of the three
        /// methods.
        /// </summary>
        ERP = 1,
        Direct = 2,
        CashBag = 3
    }
}

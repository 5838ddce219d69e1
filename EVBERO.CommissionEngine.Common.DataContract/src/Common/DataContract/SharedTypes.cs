/*
 * Shared enums and small types of the common contracts that the rest of the code uses from this
 * namespace. Members are the ones the callers use; numeric values follow the seeds and the ids
 * the code compares with (see each enum).
 */
using System;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>Marker of a commission schema contract (Schema).</summary>
    public interface ISchema
    {
    }

    /// <summary>Marker of a commission element contract (CommissionElement).</summary>
    public interface ICommissionElement
    {
    }

    /// <summary>Result codes of BusinessResponse.</summary>
    public enum ResponseCode
    {
        Success,
        Failed,
        Fail,
        Invalid,
        InvalidInputParameters,
        ValidationError,
        Error,
        ExceptionError,
        GeneralError,
        SchemaElementsAreMandatory
    }

    /// <summary>
    /// Log entry types. Callers use several spellings of the same kind; each spelling is its own member.
    /// </summary>
    public enum LogType
    {
        Info,
        INFO,
        Information,
        INFORMATION,
        information,
        Informational,
        Debug,
        DEBUG,
        Warning,
        Error,
        error,
        Exception,
        Starting_Job,
        CommissionCycleManager
    }

    /// <summary>
    /// Kinds of instant commission data. The calculator matches the name with
    /// SchemaCalculationSpecification.SchemaHandlerType (OrderHistory, PaymentHistory, UpgradeHistory, ...).
    /// </summary>
    public enum InstantCommissionTypeEnum
    {
        Activation = 1,
        Order,
        Payment,
        Upgrade,
        Dealer_Prepaid_Target,
        DealerTarget,
        OrderHistory,
        PaymentHistory,
        UpgradeHistory,
        InstantSchema,
        TransferToDealer,
        NormalActivation,
        SIMActivationData,
        OpenPaymentFieldSalesInfo,
        SIMUpgradeData
    }

    /// <summary>Cycle frequencies: the ids of the Frequency rows (same as Core.Domain.CommissionFrequency).</summary>
    public enum FrequencyEnum
    {
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Quarterly = 4
    }

    /// <summary>Cycle types: the ids of the CycleType rows (same as Core.Domain.TypeOfCycle).</summary>
    public enum CycleTypeEnum
    {
        Scheduled = 1,
        OnDemand = 2
    }

    /// <summary>
    /// Evaluation result statuses: the ids of the Status rows. The calculator writes UNAPPROVED or
    /// SUSPENDED; an instant result in UNAPPROVED (2) becomes APPROVED (4); the payout plug-in pays
    /// results in APPROVED (4) or Approved (7); a paid result becomes Finalized (8). Pay is the portal's
    /// pay action; More, Multi, Multiple and Partial name a group of results with several statuses.
    /// </summary>
    public enum StatusEnum
    {
        CalculatorApplied = 1,
        UNAPPROVED = 2,
        SUSPENDED = 3,
        APPROVED = 4,
        Rejected = 5,
        Pay = 6,
        Approved = 7,
        Finalized = 8,
        More = 9,
        Multi = 10,
        Multiple = 11,
        Partial = 12
    }

    /// <summary>The approval workflow's names of the Status rows (values as in StatusEnum).</summary>
    public enum EncentivizeStatus
    {
        SUSPENDED = StatusEnum.SUSPENDED,
        APPROVED = StatusEnum.APPROVED,
        REJECTED = StatusEnum.Rejected
    }

    /// <summary>Status rows that the payout path reads and writes on evaluation results (values as in StatusEnum).</summary>
    public enum PaymentStatusIDEnum
    {
        Approved = StatusEnum.Approved,
        Finalized = StatusEnum.Finalized
    }

    /// <summary>Payout transaction statuses: the ids of the PaymentStatus rows.</summary>
    public enum PaymentStatusEnum
    {
        Payment_In_progress = 1,
        Payment_Transfered_Successfully = 2,
        Payment_Failed = 3,
        Transferred = 4,
        Split = 5,
        Paid = 6
    }

    /// <summary>The CreatedBy stamp of rows the system writes.</summary>
    public enum CreatedByEnum
    {
        System
    }

    /// <summary>Schema handler types of the seeded calculation specifications.</summary>
    public enum SchemaHandlerEnum
    {
        PaymentHistory,
        OrderHistory,
        UpgradeHistory
    }

    /// <summary>Keys of the SystemConfiguration rows.</summary>
    public enum SystemConfigurationEnums
    {
        StopCommissionCalculatorAmount,
        UpdatedAmountFactor,
        PartnerName,
        OutputFormatFile,
        CSVCommissionPayoutFilePath,
        CPSMSFilePath,
        CPRemovePointsFilePath,
        CPAddPointsFilePath,
        CPAdjustAccountBalanceFilePath
    }

    /// <summary>Kinds of data dump: the ids of the DumpTypes rows (the data manager's activation, upgrade and payment dumps).</summary>
    public enum DumpType
    {
        SIMActivationData = 1,
        SIMUpgradeData = 2,
        OpenPaymentFieldSalesInfo = 3
    }

    /// <summary>Requester (channel member) classes; the class id is the value.</summary>
    public enum Requester
    {
        None = 0
    }

    /// <summary>A dealer suspended from a schema for a period.</summary>
    public class SuspensionList
    {
        public long ID { get; set; }
        public long SchemaId { get; set; }
        public string DealerCode { get; set; }
        public bool IsActive { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>Outcome of an approval, rejection or payout action.</summary>
    public class ResponseResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
    }

    /// <summary>Raw upgrade row (sibling of OrderHistoryDto); UpgradeDate stays a string until parsed.</summary>
    public class UpgradeHistoryDto
    {
        public string UpgradeId { get; set; }
        public string NewPrice { get; set; }
        public string NewPlan { get; set; }
        public string OldPlan { get; set; }
        public string UpgradeBy { get; set; }
        public string UpgradeDate { get; set; }
        public string SoldToParty { get; set; }
    }
}

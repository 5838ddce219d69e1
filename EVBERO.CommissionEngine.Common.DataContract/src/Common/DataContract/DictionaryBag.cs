/*
 * String keys for dictionaries of commission input fields, gathered in one class so that code
 * writing and reading those dictionaries uses the same spelling. Most constants hold their own
 * name as the key text, but a few hold a different value. Keys are plain strings, so lookups
 * depend on the dictionary's comparer. With the default ordinal comparer, pairs such as OrderId
 * and OrderID, or MSISDN and Msisdn, are different keys.
 */
using System;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class DictionaryBag
    {
        public const string ProductID = "ProductID";
        public const string ReferenceID = "ReferenceID";
        public const string ID = "ID";
        public const string TransactionId = "TransactionId";
        public const string AccountNumber = "AccountNumber";
        public const string ActivationDate = "ActivationDate";
        public const string OMSApprovalDate = "OMSApprovalDate";
        public const string CreatedOn = "CreatedOn";
        public const string MSISDN = "MSISDN";
        public const string IMSI = "IMSI";
        public const string BrandId = "BrandId";
        public const string ActivatedByClassId = "ActivatedByClassId";
        public const string DistributorClassId = "DistributorClassId";
        public const string ActivatedByDealerCode = "ActivatedByDealerCode";
        public const string SalesPersonCode = "SalesPersonCode";
        public const string DistributorCode = "DistributorCode";
        public const string Product = "Product";
        public const string QualityOfActivation = "QualityOfActivation";
        public const string ActivationProcessName = "ActivationProcessName";
        public const string IsMonthlyCommission = "IsMonthlyCommission";
        public const string DealerSegmentID = "DealerSegmentID";
        public const string DealerPrepaidTarget = "DealerPrepaidTarget";
        public const string DealerPospaidTarget = "DealerPospaidTarget";
        public const string OrderId = "OrderId";
        public const string ContractId = "ContractId";
        public const string ServiceType = "ServiceType";
        public const string ServicePrice = "ServicePrice";
        public const string CreatedBy = "CreatedBy";
        public const string StartDate = "StartDate";
        public const string SoldToParty = "SoldToParty";
        public const string UpgradeId = "UpgradeId";
        /// <summary>
        /// The value is "OldPlan", not "OldServiceType". This key and the next two match the
        /// CommissionUpgradeHistoryData property names OldPlan, NewPlan and NewPrice.
        /// </summary>
        public const string OldServiceType = "OldPlan";
        public const string NewServiceType = "NewPlan";
        public const string NewServicePrice = "NewPrice";
        public const string UpgradeDate = "UpgradeDate";
        public const string UpgradeBy = "UpgradeBy";
        public const string PaymentId = "PaymentId";
        public const string Total = "Total";
        public const string Date = "Date";
        public const string Vat = "Vat";
        public const string ActivationId = "ActivationId";
        public const string UserId = "UserId";
        /// <summary>
        /// Inside this class the name DateTime refers to this constant, so code added here must
        /// write System.DateTime to use the type.
        /// </summary>
        public const string DateTime = "DateTime";

        public const string OrderID = "OrderID";
        public const string AccountID = "AccountID";
        public const string UserID = "UserID";
        public const string PlanName = "PlanName";
        public const string PlanCode = "PlanCode";
        public const string PlanPrice = "PlanPrice";
        public const string FDN = "FDN";
        public const string Msisdn = "Msisdn";

        public const string TransactionID = "TransactionID";

        /// <summary>
        /// These six are static readonly rather than const. They cannot appear in case labels or
        /// attribute arguments, and callers read the value at run time instead of having it
        /// compiled in.
        /// </summary>
        public static readonly string OldPlanName = "OldPlanName";
        public static readonly string OldPlanCode = "OldPlanCode";
        public static readonly string OldPlanPrice = "OldPlanPrice";
        public static readonly string NewPlanName = "NewPlanName";
        public static readonly string NewPlanCode = "NewPlanCode";
        public static readonly string NewPlanPrice = "NewPlanPrice";

        public const string SysCreationDate = "SysCreationDate";
        public const string TransactionBillingId = "TransactionBillingId";
        public const string BillAccountNo = "BillAccountNo";
        public const string TransactionAmount = "TransactionAmount";
        public const string SysCreationTime = "SysCreationTime";
        public const string SubscrNo = "SubscrNo";
        public const string Amount = "Amount";
        public const string EventHour = "EventHour";
        public const string EventDate = "EventDate";
      
        /// <summary>
        /// Same text as the placeholder that the BuilderRuleCondition and BuilderAction setters
        /// ignore. Those setters use their own literal rather than this constant, so changing one
        /// does not change the other.
        /// </summary>
        public const string NoSelectionText = "--Please Select--";

    }
}

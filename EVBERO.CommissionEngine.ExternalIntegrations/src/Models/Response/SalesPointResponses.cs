// Response shapes of the SalesPoint API calls made by the integrations of this folder.
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.ExternalIntegrations.Models.Response
{
    /// <summary>
    /// One channel member as returned by the remote API, with its optional parent and the
    /// commission criteria attached to it.
    /// </summary>
    public class ChannelMembersReponse
    {
        public int id { get; set; }
        public string name { get; set; }
        public string channel_member_code { get; set; }
        public string address { get; set; }
        public string preferred_lang_iso_code { get; set; }
        public string lp_hierarchy_type { get; set; }
        public string lp_hierarchy_type_id { get; set; }
        public bool is_direct { get; set; }
        /// <summary>
        /// The parent object itself may be null for a member that has none; its id is int? so a
        /// missing id deserializes as null rather than zero.
        /// </summary>
        public ChannelMemberParentReponse parent { get; set; }
        /// <summary>
        /// Criteria array; with Newtonsoft, a payload that omits the key leaves it null rather than
        /// empty.
        /// </summary>
        public ChannelMemberCriteriaReponse[] Commission_Criteria { get; set; }
    }

    public class ChannelMemberParentReponse
    {
        /// <summary>
        /// Nullable, so an absent parent id is told apart from a real id of zero.
        /// </summary>
        public int? id { get; set; }
        public string lp_hierarchy_type { get; set; }
        public string channel_member_code { get; set; }
        public string name { get; set; }
    }

    public class ChannelMemberCriteriaReponse
    {
        public int id { get; set; }
        /// <summary>
        /// Start and end dates stay strings here; any parsing is up to whoever reads these objects.
        /// </summary>
        public string commission_start_date { get; set; }
        public string commission_end_date { get; set; }
        public string commission_schema_name { get; set; }
        public string commission_schema_code { get; set; }
        /// <summary>
        /// The nullable numbers and flags let an absent value (null) be told apart from an explicit
        /// zero or false.
        /// </summary>
        public double? commission_parent_percentage { get; set; }
        public double? commission_cap_limit { get; set; }
        public int? commission_target { get; set; }
        public bool? commission_apply_vat { get; set; }
        public bool? commission_include_childs_vat { get; set; }
    }

    /// <summary>
    /// Areas, regions and member classes share the same shape: a long id and a name.
    /// </summary>
    public class SystemAreasResponse
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class SystemRegionsResponse
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    public class ChannelMemberClassResponse
    {
        public long id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Dealer-code lookup row; its id is an int, unlike the long ids of the lookups above.
    /// </summary>
    public class SystemDealerCodesResponse
    {
        public int id { get; set; }
        public string channel_member_code { get; set; }
    }

    public class HierarchyTypeResponse
    {
        /// <summary>
        /// Every field, ids included, is a string; parent_id holds the id of another hierarchy
        /// type.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
        public string display_name { get; set; }
        public string parent_id { get; set; }
    }

    /// <summary>A hierarchy type with the parent type it reports to (SyncHierarchyTypes stores it).</summary>
    public class HierarchyTypeWithParent : HierarchyType
    {
        /// <summary>
        /// Parent type id kept as a string, like parent_id in HierarchyTypeResponse.
        /// </summary>
        public string ParentId { get; set; }
    }

    public class CommissionPayoutReponse
    {
        /// <summary>
        /// Only the message text of the payout response body is read.
        /// </summary>
        public string message { get; set; }
    }

    public class OrderHistoryReponse
    {
        public string orderId { get; set; }
        public string contractId { get; set; }
        public string DealerCode { get; set; }
        public string serviceType { get; set; }
        public string startDate { get; set; }
        /// <summary>
        /// Price is a nullable double while the dates stay strings; null means the payload gave no
        /// price.
        /// </summary>
        public double? price { get; set; }
        public string soldToParty { get; set; }
    }

    public class PaymentHistoryReponse
    {
        public string activationId { get; set; }
        public string date { get; set; }
        public string paymentId { get; set; }
        public string DealerCode { get; set; }
        /// <summary>
        /// total is a string here, unlike the numeric prices of the order and upgrade records.
        /// </summary>
        public string total { get; set; }
    }

    public class UpgradeHistoryReponse
    {
        /// <summary>
        /// UpgradeHistoryIntegration copies transactionId, accountId, DealerCode, date, both plan
        /// codes and newPlanPrice into UpgradeHistoryDto, and expects date as dd.MM.yyyy; msisdn,
        /// the plan names and oldPlanPrice are not carried over.
        /// </summary>
        public string transactionId { get; set; }
        public string msisdn { get; set; }
        public string accountId { get; set; }
        public string oldPlanName { get; set; }
        public string oldPlanCode { get; set; }
        public double? oldPlanPrice { get; set; }
        public string newPlanName { get; set; }
        public string newPlanCode { get; set; }
        public double? newPlanPrice { get; set; }
        public string date { get; set; }
        public string DealerCode { get; set; }
    }
}

/*
 * Commission data for bill collection, adding a dealer code and a channel member type marked as a
 * condition field.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionBillCollectionData : BaseCommissionData
    {
        [ConditionField]
        public string ChannelMemberType { get; set; }
        public string DealerCode { get; set; }

    }
}

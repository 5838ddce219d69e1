// Enums of the dealer portal's filters (the portal controllers list them as lookups), written from their callers.
namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>Cycle-transaction statuses offered by the commission list filter (ids of the Status rows).</summary>
    public enum StatusEnumUI
    {
        UNAPPROVED = 2,
        SUSPENDED = 3,
        APPROVED = 4,
        Rejected = 5
    }

    /// <summary>Dealer segments offered by the report filters (ChannelMember.SegmentId).</summary>
    public enum DealerSegment
    {
        A = 1,
        B = 2,
        C = 3
    }

    /// <summary>Payout statuses offered by the payout report; names are GeneralResources keys, ids those of PaymentStatusEnum.</summary>
    public enum PaymentStatusUI
    {
        Pending = 1,
        Paid = 2,
        Failed = 3
    }
}

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract.OT
{
    /// <summary>What a schema's evaluation is based on (type of the portal's CommissionSchema.EvaluationBasedOn).</summary>
    public enum EvaluationBase
    {
    }

    /// <summary>What a schema's payment is based on (type of the portal's CommissionSchema.PaymentBasedOn).</summary>
    public enum PaymentBase
    {
    }
}

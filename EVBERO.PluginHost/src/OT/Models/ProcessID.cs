namespace EVBERO.PluginHost.Core.Domain.Models
{
    /// <summary>
    /// Ids of the seeded processes; the engine posts ALBEVEXPayOut (2006) as its payout task.
    /// </summary>
    public enum ProcessID
    {
        ActivationKuwait = 1001,
        SpecialNumberKuwait = 1002,
        SubscriptionPlanKuwait = 1003,
        VASKuwait = 1004,
        DealerCommissionKuwait = 1005,
        OrderFetchData = 2001,
        PaymentFetchData = 2002,
        UpgradeFetchData = 2003,
        ALBEVEXPayOut = 2006
    }
}

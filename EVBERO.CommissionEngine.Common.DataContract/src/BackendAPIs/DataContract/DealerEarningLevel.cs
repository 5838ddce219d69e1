/*
 * Dealer earning levels: the keys of TotalEarningsConfigurations.LevelRanges, ordered so that the next
 * level is the current one plus one. No level names are configured in this code base.
 */
namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public enum DealerEarningLevel
    {
    }
}

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Cycle type ids (rows of CycleType).
    /// </summary>
    public enum TypeOfCycle
    {
        Scheduled = 1,
        OnDemand = 2
    }

    /// <summary>
    /// Cycle frequency ids (rows of Frequency).
    /// </summary>
    public enum CommissionFrequency
    {
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Quarterly = 4
    }
}

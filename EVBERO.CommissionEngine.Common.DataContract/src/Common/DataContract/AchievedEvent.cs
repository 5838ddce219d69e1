using System;
using System.Diagnostics.CodeAnalysis;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// Hold the details of the commissionable event that are used to compute the commission
    /// </summary>
    public class AchievedEvent
    {
        /// <summary>
        /// One commissionable event with its code and localized names, used to compute commission.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public DateTime DateTime { get; set; }
    }
}

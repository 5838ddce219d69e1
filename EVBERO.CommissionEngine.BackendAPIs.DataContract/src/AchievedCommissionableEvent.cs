/*
 * Holds one achieved commissionable event: a code, a name, a foreign name and the moment it
 * happened.
 */
using System;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class AchievedCommissionableEvent
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ForeignName { get; set; }
        public DateTime DateTime { get; set; }
    }
}

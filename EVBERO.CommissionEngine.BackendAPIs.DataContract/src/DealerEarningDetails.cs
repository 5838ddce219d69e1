/*
 * Holds one dealer's earnings for a cycle and schema pair. Each of the two is carried both as a
 * numeric id and as a name, and monthly earnings and the commission amount are kept as separate
 * doubles.
 */
using System;
using System.ComponentModel;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerEarningDetails
    {
        [DisplayName("Code")]
        public string DealerCode { get; set; }
        [DisplayName("CycleID")]
        public long CycleID { get; set; }
        [DisplayName("SchemaID")]
        public long SchemaID { get; set; }
        [DisplayName("Cycle")]
        public string Cycle { get; set; }
        [DisplayName("Schema")]
        public string Schema { get; set; }
        [DisplayName("Monthly Earnings")]
        public Double MonthlyEarnings { get; set; }
        [DisplayName("Commission Amount")]
        public Double CommissionAmount { get; set; }
    }        
}

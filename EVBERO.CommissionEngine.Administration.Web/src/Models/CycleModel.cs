/*
 * Extends the CommissionCycleView data with ExecutionTimeString, marked [DataMember] so data
 * contract serialization includes it.
 */
using System.Runtime.Serialization;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Administration.Web.Models
{
    [DataContract]
    public class CycleModel : CommissionCycleView
    {
        string executionTimeString;
        [DataMember]
        public string ExecutionTimeString { get; set; }
    }
}

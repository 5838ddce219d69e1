using Newtonsoft.Json;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// Commission summary for one dealer record, with per-element amounts.
    /// </summary>
    public class CommissionSumary
    {
        public string? CommissionDataID { get; set; }
        public string? Code { get; set; }
        public string? Distributor { get; set; }

        public string? Target { get; set; }
        public string? Achievements { get; set; }

        public List<SumaryElementDetails> SumaryElements { get; set; }
        public string? Status { get; set; }
        /// <summary>
        /// Serialized by Newtonsoft under this exact key, spelling included; changing it changes
        /// the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "Total Commisssion Amount")]
        public string TotalCommissionAmount { get; set; }
        public double Vat { get; set; }

        public double ChildVat { get; set; }
    }

    /// <summary>
    /// One element line of a summary; Amount is a string.
    /// </summary>
    public class SumaryElementDetails
    {
        public string? Id { get; set; }

        public string? Name { get; set; }

        public string? Amount { get; set; }

        public double Vat { get; set; }

        public double ChildVat { get; set; }
    }
}

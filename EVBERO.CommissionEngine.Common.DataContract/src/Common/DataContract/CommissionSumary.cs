/*
 * Result rows for commission summaries. CommissionSumary describes one dealer's or element's
 * totals, status, VAT and calculation details. SumaryElementDetails lists per-element amounts,
 * including parent and child splits. Amounts are held as strings while VAT values are doubles. The
 * row also carries domain records, such as evaluation results and calculator configuration, next
 * to the display fields.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionSumary
    {
        /// <summary>
        /// Leaves ColumnValues and every list null; callers must assign them before use.
        /// </summary>
        public CommissionSumary()
        {
        }

        /// <summary>
        /// A summary row of an element with room for the given number of column values.
        /// </summary>
        public CommissionSumary(int columnCount)
        {
            ColumnValues = new object[columnCount];
        }

        public string? CommissionDataID { get; set; }
        public string? Code { get; set; }
        public string? Distributor { get; set; }

        public string? Target { get; set; }
        public string? Achievements { get; set; }

        public List<SumaryElementDetails> SumaryElements { get; set; }
        public string? Status { get; set; }
        /// <summary>
        /// With Newtonsoft.Json this property is written and read under the spaced name shown, not
        /// under TotalCommissionAmount; the other properties keep their own names.
        /// </summary>
        [JsonProperty(PropertyName = "Total Commisssion Amount")]
        public string TotalCommissionAmount { get; set; }
        public double Vat { get; set; }

        public double ChildVat { get; set; }

        public string Trx_Type { get; set; }
        public string IsPaymentTransfered { get; set; }
        public string SchemaType { get; set; }
        public object Activities { get; set; }

        public long ElementId { get; set; }
        public string Name { get; set; }
        public bool IsAchived { get; set; }
        public long ConfigId { get; set; }
        public string Calculator { get; set; }
        /// <summary>
        /// Sized by the columnCount constructor. The values are untyped objects, so readers must
        /// cast them.
        /// </summary>
        public object[] ColumnValues { get; set; }
        public CommissionDetails[] Details { get; set; }
        public EVBERO.CommissionEngine.Core.Domain.Data.CommissionInfoCapture[] CommissionInfoCapture { get; set; }
        public EVBERO.CommissionEngine.Core.Domain.Data.Events_Records[] Events_Records { get; set; }
        public EVBERO.CommissionEngine.Core.Domain.EvaluationResult[] EvaluationResults { get; set; }
        public EVBERO.CommissionEngine.Core.Domain.Data.Calculator_Configuration Calculator_Configuration { get; set; }
    }

    public class SumaryElementDetails
    {
        public string? Id { get; set; }

        public string? Name { get; set; }

        public string? Amount { get; set; }

        public double Vat { get; set; }

        public double ChildVat { get; set; }

        public string ChildAmount { get; set; }
        public string ParentAmount { get; set; }
        public string ParentCode { get; set; }
    }
}

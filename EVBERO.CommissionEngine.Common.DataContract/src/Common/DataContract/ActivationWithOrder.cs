/*
 * Holds one activation with its identifiers, activation date, special-number cost, the seller and
 * activator with their class ids, an ordering number and the total commission for that activation.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// Represents the activation details with the commissionable values
    /// </summary>
    public class ActivationWithOrder
    {
        public long MasterDatumID { get; set; }
        public string AccountNo { get; set; }

        public string IMSI { get; set; }

        public string MSISDN { get; set; }

        public DateTime ActivationDate { get; set; }

        public decimal SpecialNumberCost { get; set; }

        public string SoldTo { get; set; }
        public int SoldToClassID { get; set; }

        public string ActivatedBy { get; set; }
        public int ActivatedByClassID { get; set; }
        public string UIdentifier { get; set; }
        public long ActivationOrder { get; set; }
        /// <summary>
        /// A decimal, like SpecialNumberCost, so these money values avoid binary floating-point
        /// rounding.
        /// </summary>
        public decimal TotalCommission { get; set; }
    }
}

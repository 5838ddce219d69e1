/*
 * Record of one trial evaluation: the commission data, element and schema it concerns, the amount
 * and dealer, and optional instant-request and reference IDs.
 */
using System;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class EvaluationTrialResult
    {
        public long ID { get; set; }

        public long CommissionDataID { get; set; }

        public long? ElementID { get; set; }

        public long? SchemaID { get; set; }

        public double Amount { get; set; }

        public DateTime CreationDate { get; set; }

        public string Dealer { get; set; }

        public int CommissionCycleTransactionID { get; set; }

        public long? InstantCommissionRequestID { get; set; }

        public Guid? ReferenceID { get; set; }
    }
}

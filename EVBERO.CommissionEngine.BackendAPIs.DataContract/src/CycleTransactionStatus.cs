/*
 * Holds status records for a cycle transaction and for each schema run inside it.
 * CycleTransactionSchemaStatus points back through CycleTransactionID, and both types carry a
 * numeric StatusID.
 */
using System;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class CycleTransactionStatus
    {
        public long ID { get; set; }
        public long MasterDatumID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// IsCompleted and StatusID are separate values; nothing here keeps them consistent.
        /// </summary>
        public bool IsCompleted { get; set; }
        public long StatusID { get; set; }

    }
    public class CycleTransactionSchemaStatus
    {
        public long ID { get; set; }
        public long SchemaID { get; set; }
        public int NumberOfElements { get; set; }
        public double Total { get; set; }
        public long CycleTransactionID { get; set; }   
        public long StatusID { get; set; }

    }
}

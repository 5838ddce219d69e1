namespace EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.OT.Dtos
{
   public  class DitinctCycleTrasactionsDto
    {
        /// <summary>
        /// Filled from the evaluation result's CycleTransactionID, or its CycleTransactionsId (rule-query results).
        /// </summary>
        public long? CycleRunId { get; set; }
        /// <summary>
        /// Nullable, so one cycle with and without a schema gives two separate pairs.
        /// </summary>
        public long? SchemaId  { get; set; }
    }
}

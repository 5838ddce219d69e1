/*
 * Data holder for a cycle transaction id, a schema id and a list of dealer codes.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class StatusEvaluationResults
    {
        public long cycleTransactionID { get; set; }
        public int schemaID { get; set; }
        public List<string> dealerCodes { get; set; }
    }
}

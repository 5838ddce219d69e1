/*
 * Holds one bill's amount and its issue and closure dates. Either date may be null.
 */
using System;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class Bills
    {
        public double BillAmount { get; set; }
        public DateTime? BillIssueDate { get; set; }
        public DateTime? BillClosureDate { get; set; }
    }
}

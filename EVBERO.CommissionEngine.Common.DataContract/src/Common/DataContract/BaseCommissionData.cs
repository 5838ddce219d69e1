/*
 * Holds the fields shared by commission data records: an ID, the merited party with its class ID
 * and suspension flag, and two properties marked as action fields.
 */
using System.ComponentModel;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class BaseCommissionData
    {
        public long ID { get; set; }

        public string ComissionMerited { get; set; }

        public int ComissionMeritedClassId { get; set; }

        public bool IsComissionMeritedSuspended { get; set; }

        // generic fields
        [ActionField]
        [DisplayName("CustomAmount")]
        public double CustomWeight { get; set; }

        [ActionField]
        public bool IsEligible { get; set; }

    }
}

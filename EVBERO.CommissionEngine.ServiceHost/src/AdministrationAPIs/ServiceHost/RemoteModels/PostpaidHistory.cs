/*
 * Holds one postpaid history record that MappingProfile maps into CommissionInfoCapture.
 * CommissionInfoTypesRef defaults to the numeric value of CommissionType.Postpaid, and CreatedAt
 * defaults to the local time at construction.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost.RemoteModels
{
    public class PostpaidHistory
    {
        public long ID { get; set; }
        public long CommissionInfoTypesRef { get; set; } = Convert.ToInt32(CommissionType.Postpaid);
        public string RecordId { get; set; }
        public string FDN_MSISDN { get; set; }
        public string DealerCode { get; set; }
        public string UserId { get; set; }
        public string PlanName { get; set; }
        public string PlanCode { get; set; }
        public double Amount { get; set; }
        public DateTime RecordDate { get; set; }
        public string BillNo { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}

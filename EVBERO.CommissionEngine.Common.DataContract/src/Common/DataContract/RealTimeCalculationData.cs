/*
 * Groups order, payment and upgrade history records for a real-time calculation; the lists start
 * null.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class RealTimeCalculationData
    {
        public List<OrderHistoryDto> OrderHistory { get; set; }
        public List<PaymentHistoryDto> PaymentHistory { get; set; }
        public List<UpgradeHistoryDto> UpgradeHistory { get; set; }
    }
}

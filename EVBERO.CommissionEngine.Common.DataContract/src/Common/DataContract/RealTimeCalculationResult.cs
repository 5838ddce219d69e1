/*
 * Real-time calculation outcome whose full commission is the sum of the order, payment and upgrade
 * values.
 */
using System.Text.Json.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class RealTimeCalculationResult
    {
        public bool IsSuccess { get; set; } = true;
        public string ErrorMessage { get; set; }
        public double OrderAchievedCommission { get; set; } = 2;
        public double PaymentAchievedCommission { get; set; } = 1;
        public double UpgradeAchievedCommission { get; set; } = 1;
        public double FullAchievedCommission
        {
            get
            {
                // Computed on each read; with the default values 2, 1 and 1 it returns 4.
                return OrderAchievedCommission + PaymentAchievedCommission + UpgradeAchievedCommission;
            }
        }
    }
}

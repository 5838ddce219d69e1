/*
 * Payout outcome flags and error text; both flags start false and the message starts empty.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class PayoutMangerResult
    {
        public string ErrorMessage { get; set; } = string.Empty;
        public bool IsSuccess { get; set; } = false;
        public bool IsPayoutManagerCompleted { get; set; } = false;

    }
}

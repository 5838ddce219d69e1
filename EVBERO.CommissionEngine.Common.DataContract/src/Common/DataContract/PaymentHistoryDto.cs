/*
 * Raw payment-history record with PaymentDate as a string; the property names match DictionaryBag
 * keys such as PaymentId and Total.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class PaymentHistoryDto
    {
        public string PaymentId { get; set; }
        public double  Total { get; set; }
        public string PaymentDate { get; set; }
        public double Vat { get; set; }
        public string ActivationId { get; set; }
        public string UserId { get; set; }
    }
}

/*
 * Raw order-history record. StartDate arrives as a string, and the property names match
 * DictionaryBag keys such as OrderId and ServicePrice.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class OrderHistoryDto
    {
        public string OrderId { get; set; }
        public string ContractId { get; set; }
        public string ServiceType { get; set; }
        public string CreatedBy { get; set; }
        public string StartDate { get; set; }
        public string SoldToParty { get; set; }
        public double ServicePrice { get; set; }
    }

}

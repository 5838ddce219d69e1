/*
 * Data holder pairing a cycle transaction id with a status id.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CheckCycleEligiblility
    {
        public int cycleTransactionId { get; set; }
        public int statusId { get; set; }
    }
}

/*
 * Format strings for the UI, in which hh is a 12-hour clock with tt adding AM/PM.
 */
namespace EVBERO.CommissionEngine.Administration.Web.Models
{
    public class Constants
    {
        public const string UIDateFormat = "dd/MM/yyyy";
        public const string UITimeFormat = "hh:mm tt";
    }
}

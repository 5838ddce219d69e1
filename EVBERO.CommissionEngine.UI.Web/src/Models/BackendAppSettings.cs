/*
 * Settings holder with a single BaseURL string.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class BackendAppSettings
    {
        public string BaseURL { get; set; }
    }
}

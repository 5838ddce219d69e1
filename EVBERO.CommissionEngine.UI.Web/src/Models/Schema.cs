/*
 * Simple id and name pair for a schema entry.
 */
namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class Schema
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}

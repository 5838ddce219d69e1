/*
 * Names one hierarchy type with a display name and a string ID.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class HierarchyType
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string ID { get; set; }
    }
}

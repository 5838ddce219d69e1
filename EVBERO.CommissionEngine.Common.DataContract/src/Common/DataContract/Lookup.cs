/*
 * Non-generic lookup pair of a long ID and a name.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class Lookup
    {
        public long Id { get; set; }
        public string Name { get; set; }

    }
}

/*
 * Reference record for a commissionable event: numeric ID, code, name and a foreign name.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionableEvent
    {
       
        public long ID { get; set; }
        
        public string Code { get; set; }
        
        public string Name { get; set; }
        
        public string ForginName { get; set; }

        
    }

}

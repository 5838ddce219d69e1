/*
 * Data contract pairing one activator id with a list of retailer ids, all carried as strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Administration.Web.Models
{
[DataContract]
 public class groupob
    {
        [DataMember]
        public string activatorId { get; set; }
        [DataMember]
        public List<string> RetialerId { get; set; }

    }
}

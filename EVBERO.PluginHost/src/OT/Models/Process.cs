/*
 * Entity for a process, with an Active flag and its tasks. The constructor sets Tasks to an empty
 * set so that it is never null on new objects.
 */
using System.Collections.Generic;

namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class Process
    {
        public Process()
        {
            Tasks = new HashSet<Task>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }

        public virtual ICollection<Task> Tasks { get; set; }
    }
}

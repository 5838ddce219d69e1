/*
 * Lookup entity for task states. Tasks starts empty so the collection is usable on new instances.
 */
using System.Collections.Generic;

namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class TaskStatus
    {
        public TaskStatus()
        {
            Tasks = new HashSet<Task>();
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Task> Tasks { get; set; }
    }
}

/*
 * Entity for one scheduled task. It ties a process to run parameters, a status, a run time and an
 * optional last run date, and belongs to a group through GroupId. LastRunDate is nullable.
 */
using System;

namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class Task
    {
        public int Id { get; set; }
        public Guid GroupId { get; set; }
        public int ProcessId { get; set; }
        public DateTime RunDateTime { get; set; }
        public DateTime CreationDate { get; set; }
        public string Param { get; set; }
        public int StatusId { get; set; }
        public bool Active { get; set; }
        public DateTime? LastRunDate { get; set; }

        public virtual Process Process { get; set; }
        public virtual TaskStatus Status { get; set; }
    }
}

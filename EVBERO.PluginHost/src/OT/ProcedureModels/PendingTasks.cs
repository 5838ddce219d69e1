/*
 * Flat record with the same scalar fields as the Task entity except CreationDate, and with no
 * navigation properties.
 */
using System;

namespace EVBERO.PluginHost.Logic.OT.ProcedureModels
{
    public class PendingTasks
    {
        public int ID { get; set; }
        public Guid GroupID { get; set; }
        public int ProcessID { get; set; }
        public DateTime RunDateTime { get; set; }
        public string Param { get; set; }
        public int StatusID { get; set; }
        public bool Active { get; set; }
        public DateTime? LastRunDate { get; set; }
    }
}

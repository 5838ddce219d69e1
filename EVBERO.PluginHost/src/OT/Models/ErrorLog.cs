/*
 * Entity for one logged error. Its column types, lengths and required fields are set in
 * PluginHostContext.OnModelCreating.
 */
using System;

namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class ErrorLog
    {
        public int Id { get; set; }
        public string ErrorType { get; set; }
        public string ErrorDescription { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// Mapped to the SQL Server datetime type, so it keeps less sub-second precision than
        /// DateTime.
        /// </summary>
        public DateTime DateTime { get; set; }
        public string ExtraDetails { get; set; }
        public string Channel { get; set; }
        public string Server { get; set; }
        public string TracerReferenceCode { get; set; }
    }
}

/*
 * Keyless link row joining a process to a plugin. ProcessAdapterManager orders its cached adapters
 * by Ordinary.
 */
namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class ProcessAdapter
    {
        public int Id { get; set; }
        public int ProcessId { get; set; }
        public int PluginId { get; set; }
        public int Ordinary { get; set; }
        public virtual Plugin Plugin { get; set; }
        public virtual Process Process { get; set; }
    }
}

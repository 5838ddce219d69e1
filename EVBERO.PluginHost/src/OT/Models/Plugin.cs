/*
 * Domain record for a plug-in with a name, base path, path, class name, active flag, and a type id
 * backed by a navigable PluginType.
 */
using System;

namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class Plugin
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string BasePath { get; set; }
        public string Path { get; set; }
        public string ClassName { get; set; }
        public int TypeId { get; set; }
        public bool Active { get; set; }

        public virtual PluginType Type { get; set; }
    }
}

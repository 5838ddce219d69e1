/*
 * Lookup entity grouping plugins. Its constructor starts Plugins as an empty set, so new instances
 * never have a null collection.
 */
using System.Collections.Generic;

namespace EVBERO.PluginHost.Core.Domain.Models
{
    public class PluginType
    {
        public PluginType()
        {
            Plugins = new HashSet<Plugin>();
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Plugin> Plugins { get; set; }
    }
}

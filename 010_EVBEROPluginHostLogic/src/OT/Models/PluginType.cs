using System.Collections.Generic;

namespace EVBERO.PluginHost.Logic.OT.Models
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

/*
 * Reads plugin records from the context, returning only those flagged active as a materialized
 * list.
 */
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.PluginHost.Core.Persistence.Repositories
{
    public class PluginRepository : BasePluginRepository, IPluginRepository
    {
        private readonly PluginHostContext context;
        public PluginRepository(PluginHostContext Context, ILogger<PluginRepository> Logger) : base(Context, Logger)
        {
            context = Context;
            logger = Logger;
        }
        public ILogger<PluginRepository> logger { get; }

        public List<Plugin> GetActivePlugins()
        {
            // ToList runs the query immediately, so callers get a snapshot and no deferred
            // database access.
            return context.Plugins.Where(plugin => plugin.Active == true).ToList();
        }
    }
}

/*
 * Repository contract with a single query that returns the active plug-in domain records.
 */
using EVBERO.PluginHost.Core.Domain.Models;
using System.Collections.Generic;

namespace EVBERO.PluginHost.Core.Persistence.Interfaces
{
    public interface IPluginRepository : IBasePluginRepository
    {
        List<Plugin> GetActivePlugins();
    }
}

/*
 * Repository contract that takes a process id and an already loaded plug-in list, and returns the
 * plug-ins for that process.
 */
using EVBERO.PluginHost.Common.DataContract.Plugin;
using System.Collections.Generic;

namespace EVBERO.PluginHost.Core.Persistence.Interfaces
{
    public interface IProcessAdapterRepository : IBasePluginRepository
    {
        List<IBasePluginAsync> GetPluginsByProcessID(int processID, List<IBasePluginAsync> allPlugins);
    }
}

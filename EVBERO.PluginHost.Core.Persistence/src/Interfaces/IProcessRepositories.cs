/*
 * Repository contract that looks up a process data contract by its string code.
 */
using EVBERO.PluginHost.Common.DataContract;

namespace EVBERO.PluginHost.Core.Persistence.Interfaces
{
    public interface IProcessRepositories : IBasePluginRepository
    {
        ProcessDataContract GetProcess(string code);
    }
}

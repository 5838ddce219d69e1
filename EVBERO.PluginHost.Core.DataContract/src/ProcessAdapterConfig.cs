/*
 * Configuration type that adds no members; its constructor only calls the base constructor.
 */
using EVBERO.PluginHost.Common.DataContract;

namespace EVBERO.PluginHost.Core.DataContract
{
    public class ProcessAdapterConfig : CommonProcessAdapterConfig
    {
        public ProcessAdapterConfig() : base()
        {
        }
    }
}

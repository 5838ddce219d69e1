/*
 * Abstract base for plugins. It keeps the PluginID that PluginManager assigns after creating an
 * instance, and leaves RunAsync, which takes a data bag and returns an AdapterResult, to each
 * subclass.
 */
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Common.DataContract.Adapter;
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.DataContract;
using System.Threading.Tasks;

namespace EVBERO.PluginHost.Logic.OT.Plugin
{
    public abstract class BasePlugin : IBasePluginAsync
    {
        private int _pluginID;
        public int PluginID
        {
            get { return _pluginID; }
            set { _pluginID = value; }
        }

        protected BasePlugin()
        {
        }

        public abstract global::System.Threading.Tasks.Task<AdapterResult> RunAsync(DataBag<object> AdapterDataBag);
    }
}

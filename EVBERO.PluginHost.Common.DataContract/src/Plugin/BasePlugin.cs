/*
 * Abstract base that keeps the plugin ID in a private field and leaves RunAsync, which turns an
 * input bag into a result, to each subclass.
 */
using EVBERO.PluginHost.Common.DataContract.Adapter;
using System.Threading.Tasks;

namespace EVBERO.PluginHost.Common.DataContract.Plugin
{
	public abstract class BasePlugin : IBasePluginAsync
	{
		private int _pluginID;

		public abstract Task<AdapterResult> RunAsync(DataBag<object> AdapterDataBag);

		public int PluginID
		{
			get
			{
				return _pluginID;
			}
			set
			{
				_pluginID = value;
			}
		}
	}
}

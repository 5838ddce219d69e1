/*
 * Every plugin implements this contract: a settable ID, and an asynchronous run over an input bag
 * that yields an AdapterResult.
 */
using EVBERO.PluginHost.Common.DataContract.Adapter;
using System.Threading.Tasks;

namespace EVBERO.PluginHost.Common.DataContract.Plugin
{
	public interface IBasePluginAsync
	{
		int PluginID { get; set; }

		Task<AdapterResult> RunAsync(DataBag<object> AdapterDataBag);
	}
}

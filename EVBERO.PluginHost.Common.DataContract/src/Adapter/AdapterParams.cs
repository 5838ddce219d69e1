/*
 * Collects the inputs handed to plugins in one string-keyed bag and their results in another; each
 * Append call adds the key or overwrites the value already stored under it.
 */
namespace EVBERO.PluginHost.Common.DataContract.Adapter
{
	public class AdapterParams
	{
		public DataBag<object> AdapterDataBag { get; }
		public DataBag<AdapterResult> AdapterResults { get; }
		public AdapterParams()
		{
			AdapterDataBag = new DataBag<object>();
			AdapterResults = new DataBag<AdapterResult>();
		}
		
		public void AppendData(string key, object data)
		{
			AdapterDataBag[key] = data;
		}

		public void AppendResult(string key, AdapterResult result)
		{
			AdapterResults[key] = result;
		}
	}
}

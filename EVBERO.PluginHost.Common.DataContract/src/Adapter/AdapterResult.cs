/*
 * Wraps a single string-keyed bag of arbitrary values as one plugin's output.
 */
namespace EVBERO.PluginHost.Common.DataContract.Adapter
{
	public class AdapterResult
	{
		public DataBag<object> ResultBag;
		public AdapterResult()
		{
			ResultBag = new DataBag<object>();
		}
	}
}

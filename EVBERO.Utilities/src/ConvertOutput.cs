/*
 * Pairs a converted value with whether the conversion succeeded.
 */
namespace EVBERO.Utilities
{
	public class ConvertOutput
	{
		public object Value { get; set; }
		public bool Valid { get; set; }
	}
}

/*
 * Collection extensions used by ProcessTracer: trace parameters are added to a step's
 * name/value dictionary (a later parameter of the same name replaces the earlier one).
 */
using System.Collections.Generic;

namespace EVBERO.Utilities.Extensions
{
    public static class DictionaryExtensions
    {
        public static void AddRange(this Dictionary<string, object> dictionary, IEnumerable<TraceParameter> prms)
        {
            foreach (var prm in prms)
                dictionary[prm.Name] = prm.Value;
        }
    }
}

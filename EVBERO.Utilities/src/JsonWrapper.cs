/*
 * Provides two Json.NET helpers: a contract resolver that stops serialization of properties whose
 * JSON names are in a given set, and a factory for serializer settings that write dates in the
 * Microsoft date format and convert them to local time.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.Utilities
{
    public class JsonIgnoreResolver : DefaultContractResolver
    {
        readonly HashSet<string> ignoreProps;

        public JsonIgnoreResolver(IEnumerable<string> propNamesToIgnore)
        {
            // The set's default string comparer is case-sensitive, and duplicate names collapse
            // into one entry.
            ignoreProps = new HashSet<string>(propNamesToIgnore);
        }

        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var prop = base.CreateProperty(member, memberSerialization);

            // The check uses the resolved JSON name, so a property renamed by an attribute must be
            // listed under its new name.
            if (ignoreProps.Contains(prop.PropertyName))
            {
                prop.ShouldSerialize = _ => false;
            }

            return prop;
        }
    }

    public class JsonWrapper
    {
        public static JsonSerializerSettings ConvertDateFormat()
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            jsonSerializerSettings.DateFormatHandling = DateFormatHandling.MicrosoftDateFormat;
            jsonSerializerSettings.DateTimeZoneHandling =
                DateTimeZoneHandling.Local;

            return jsonSerializerSettings;
        }
    }
}

/*
 * Nests a PluginType enum whose only member, Simple, has the value 1.
 */
using System;

namespace EVBERO.PluginHost.Logic.Plugin
{
    public class Enum
    {
        public enum PluginType
        {
            Simple = 1
        }
    }
}

namespace EVBERO.PluginHost.Core.Domain.Models
{
    /// <summary>
    /// Ids of the seeded plug-in types (PluginType rows "BuiltIn" and "Custom").
    /// </summary>
    public enum PluginTypeConst
    {
        BuiltIn = 1,
        Coustom = 1002
    }
}

namespace EVBERO.PluginHost.Core.Domain.Interfaces
{
    /// <summary>
    /// A plug-in host table whose new rows get CreatedBy set on save (PluginHostContext.ProcessCreation).
    /// </summary>
    public interface ITablePlugin
    {
        string CreatedBy { get; set; }
    }
}

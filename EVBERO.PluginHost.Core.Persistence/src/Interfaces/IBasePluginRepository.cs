/*
 * Empty marker interface that the repository contracts shown here extend.
 */
namespace EVBERO.PluginHost.Core.Persistence.Interfaces
{
    public interface IBasePluginRepository
    {
    }
}

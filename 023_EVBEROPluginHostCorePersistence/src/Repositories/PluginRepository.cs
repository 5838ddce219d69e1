using EVBERO.PluginHost.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;

namespace EVBERO.PluginHost.Core.Persistence.Repositories
{
    public class PluginRepository : BasePluginRepository, IPluginRepository
    {
        private readonly PluginHostContext context;
        public PluginRepository(PluginHostContext Context, ILogger<PluginRepository> Logger) : base(Context, Logger)
        {
            context = Context;
            logger = Logger;
        }
        public ILogger<PluginRepository> logger { get; }
    }
}

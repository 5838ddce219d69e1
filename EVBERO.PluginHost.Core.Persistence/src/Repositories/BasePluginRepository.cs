/*
 * Shared base for the repositories, holding the scoped context and logger passed in so derived
 * classes can reach them.
 */
using EVBERO.PluginHost.Core.Persistence.Extensions;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace EVBERO.PluginHost.Core.Persistence.Repositories
{
    public class BasePluginRepository : IBasePluginRepository
    {
        public readonly ILogger<BasePluginRepository> _log;
        /// <summary>
        /// Protected so derived repositories can query the same context instance they received.
        /// </summary>
        protected  PluginHostContext _db;
        public BasePluginRepository(PluginHostContext db, ILogger<BasePluginRepository> log)
        {
            _db = db;
            _log = log;
        }
    }
}

/*
 * Exposes the active processes as a DataBag of contracts, loaded once per repository instance and
 * keyed by process Id as a string. Lookups by code read from that cached bag instead of querying
 * the database again.
 */
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace EVBERO.PluginHost.Core.Persistence.Repositories
{
    public class ProcessRepositories : BasePluginRepository, IProcessRepositories
    {
        #region Properties
        private DataBag<ProcessDataContract> processes;
        private readonly PluginHostContext context;
        private object syncObject = new object();
        public ILogger Logger { get; }
        #endregion

        #region Constructor
        public ProcessRepositories(PluginHostContext Context, ILogger<ProcessRepositories> logger) : base(Context, logger)
        {
            context = Context;
            Logger = logger;
        }
        #endregion

        /// <summary>
        /// The null check, lock and second null check make sure only one thread runs the load.
        /// Inactive processes are skipped, and the cached bag is kept for the life of this
        /// instance.
        /// </summary>
        public DataBag<ProcessDataContract> Processes
        {
            get
            {
                if (processes == null)
                {
                    lock (syncObject)
                    {
                        if (processes == null)
                        {
                            processes = new DataBag<ProcessDataContract>();

                            var listProcessDB = context.Processes.Where(process => process.Active == true)
                                         .ToList();
                            listProcessDB.ForEach(item =>
                            {
                                processes.ContextData.Add(item.Id.ToString(),
                                   new ProcessDataContract
                                   {
                                       ProcessID = item.Id,
                                       ProcessName = item.Name
                                   });
                            });
                        }
                    }
                }

                return processes;
            }
        }

        public ProcessDataContract GetProcess(string code)
        {
            // The keys are Id.ToString(), so code must be the process Id as text, for example "5"
            // for the process with Id 5.
            return Processes[code];
        }
    }
}

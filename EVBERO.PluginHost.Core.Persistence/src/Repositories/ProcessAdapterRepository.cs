/*
 * Caches the active process-to-plugin adapter links in a lazily built DataBag keyed by adapter Id.
 * It uses that cache to map a process to the plugin instances it should run. The cache is loaded
 * once per repository instance and shares its scope's context, so later database changes are not
 * seen by that instance.
 */
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.PluginHost.Core.Persistence.Repositories
{
    public class ProcessAdapterRepository : BasePluginRepository, IProcessAdapterRepository
    {
        #region Properties
        private DataBag<ProcessAdapterDataContract> processes;
        private readonly PluginHostContext context;
        private object syncObject = new object();

        public ILogger<ProcessAdapterRepository> Logger { get; }
        #endregion

        #region Constructor
        public ProcessAdapterRepository(PluginHostContext context, ILogger<ProcessAdapterRepository> logger) : base(context, logger)
        {
            this.context = context;
            Logger = logger;
        }
        #endregion

        /// <summary>
        /// On first access this checks for null, takes the lock and checks again, so only one
        /// thread loads the bag. Only adapters whose plugin and process are both active are copied
        /// into contracts keyed by the adapter Id as a string.
        /// </summary>
        public DataBag<ProcessAdapterDataContract> ProcesseAdapters
        {
            get
            {
                if (processes == null)
                {
                    lock (syncObject)
                    {
                        if (processes == null)
                        {
                            processes = new DataBag<ProcessAdapterDataContract>();

                            var AdaptersDb = context.ProcessAdapters.Include(processAdapter => processAdapter.Process).Include(processAdapter => processAdapter.Plugin)
                                            .Where(processAdapter => processAdapter.Plugin.Active == true && processAdapter.Process.Active == true )
                                            .OrderBy(processAdapter => processAdapter.Ordinary)
                                         .ToList();
                            AdaptersDb.ForEach(item =>
                            {
                                processes.ContextData.Add(item.Id.ToString(),
                                    new ProcessAdapterDataContract
                                    {
                                        ProcessID = item.ProcessId,
                                        ProcessName = item.Process.Name,
                                        PluginID = item.PluginId,
                                        PluginName = item.Plugin.Name
                                    });
                            });
                        }
                    }
                }

                return processes;
            }
        }
        /// <summary>
        /// Each cached adapter for the process is matched to the first entry in allPlugins with the
        /// same PluginID. An adapter with no match adds null. For example, adapters for plugins 7
        /// and 9 with only plugin 7 supplied give [plugin7, null].
        /// </summary>
        public List<IBasePluginAsync> GetPluginsByProcessID(int processID, List<IBasePluginAsync> allPlugins)
        {
            var plugins = new List<IBasePluginAsync>();
            var adaptersInDataBag = ProcesseAdapters.ContextData.Values.Where(x => x.ProcessID == processID).OrderBy(x=>x.Ordinary).ToList();
            adaptersInDataBag.ForEach(item =>
            {
                var foundPlugin = allPlugins.FirstOrDefault(x => x.PluginID == item.PluginID);
                plugins.Add(foundPlugin);
            });
            return plugins;
        }

    }
}

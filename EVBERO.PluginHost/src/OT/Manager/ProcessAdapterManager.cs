/*
 * Gives access to which plugins belong to which process. Lookups by process are forwarded to the
 * repository, and the static ProcesseAdapters property keeps a process-wide cache of active
 * adapter rows. That cache is loaded from the database on first read under double-checked locking
 * and is then shared by every instance and thread.
 */
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using System.Collections.Generic;
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.Persistence;
using EVBERO.PluginHost.Common.DataContract;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public interface IProcessAdapterManager
    {
        List<IBasePluginAsync> GetPluginsByProcessID(int processID, List<IBasePluginAsync> allPlugins);

        public static DataBag<ProcessAdapterDataContract> ProcesseAdapters
        {
            get;
        }
    }

    public class ProcessAdapterManager : IProcessAdapterManager
    {
        /// <summary>
        /// Marked volatile so a thread reading it outside the lock sees either null or a fully
        /// built bag.
        /// </summary>
        static volatile DataBag<ProcessAdapterDataContract> processes;
        readonly IProcessAdapterRepository processAdapterRepository;

        public ProcessAdapterManager(IProcessAdapterRepository processAdapterRepository)
        {
            this.processAdapterRepository = processAdapterRepository;
        }

        /// <summary>
        /// The lock guards only the first load, so concurrent first reads run a single database
        /// query.
        /// </summary>
        private static object syncObject = new object();


        public static DataBag<ProcessAdapterDataContract> ProcesseAdapters
        {
            get
            {
                if (processes == null)
                {
                    lock (syncObject)
                    {
                        // Checked again inside the lock because another thread may have finished
                        // loading while this one waited.
                        if (processes == null)
                        {
                            using (PluginHostContext context = new PluginHostContext())
                            {
                                DataBag<ProcessAdapterDataContract> loaded = new DataBag<ProcessAdapterDataContract>();

                                // Only adapters whose plugin and process are both active are kept.
                                // They are added in Ordinary order and keyed by the adapter Id as
                                // a string.
                                context.ProcessAdapters.Include(processAdapter => processAdapter.Process).Include(processAdapter => processAdapter.Plugin).Where(processAdapter => processAdapter.Plugin.Active == true && processAdapter.Process.Active == true).OrderBy(processAdapter => processAdapter.Ordinary).ToList().ForEach(item =>
                                {
                                    loaded.ContextData.Add(item.Id.ToString(),
                                    new ProcessAdapterDataContract()
                                    {
                                        ProcessID = item.ProcessId,
                                        ProcessName = item.Process.Name,
                                        PluginID = item.PluginId,
                                        PluginName = item.Plugin.Name
                                    }
                                    );
                                });

                                // The bag is published only once it is filled, so no reader sees a
                                // partial cache. Nothing in this class clears the field, so it
                                // keeps the first load for the life of the process.
                                processes = loaded;
                            }
                        }
                    }
                }

                return processes;
            }
        }
        public List<IBasePluginAsync> GetPluginsByProcessID(int processID, List<IBasePluginAsync> allPlugins)
        {
            return processAdapterRepository.GetPluginsByProcessID(processID, allPlugins);
        }

    }
}

/*
 * Looks up processes by code through the injected repository. It also has a private static cache
 * of active processes, keyed by process Id as a string, which is loaded once from a fresh database
 * context under a lock.
 */
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using EVBERO.PluginHost.Core.Persistence;
using System.Linq;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public class ProcessManager
    {
        /// <summary>
        /// Shared by all instances; after the first load it is never reset in this class.
        /// </summary>
        static DataBag<ProcessDataContract> processes;
        private static object syncObject = new object();
        readonly IProcessRepositories processRepositories;

        public ProcessManager(IProcessRepositories processRepositories)
        {
            this.processRepositories = processRepositories;
        }

        static DataBag<ProcessDataContract> Processes
        {
            get
            {
                if (processes == null)
                {
                    lock (syncObject)
                    {
                        // The second check stops a thread that waited on the lock from loading the
                        // data again.
                        if (processes == null)
                        {
                            using (PluginHostContext context = new PluginHostContext())
                            {
                                // The new bag is assigned to the field first and filled
                                // afterwards, inside the same lock.
                                processes = new DataBag<ProcessDataContract>();
                                context.Processes.Where(process => process.Active == true).ToList().ForEach(item =>
                                {
                                    processes.ContextData.Add(item.Id.ToString(),
                                    new ProcessDataContract()
                                    {
                                        ProcessID = item.Id,
                                        ProcessName = item.Name
                                    }
                                    );
                                });
                            }
                        }
                    }
                }

                return processes;
            }
        }

        /// <summary>
        /// The code is passed straight to the repository, so its matching rules and its not-found
        /// result are the repository's.
        /// </summary>
        public ProcessDataContract GetProcess(string code)
        {
            return processRepositories.GetProcess(code);
        }
    }
}

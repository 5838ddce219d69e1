/*
 * Runs one processing pass: it fetches the pending tasks from the task manager, keeps them in the
 * public tasks property, then passes that same list to the task-process manager and awaits it.
 * Both collaborators come in through the constructor, and any exception is rethrown unchanged to
 * the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using LPTask = EVBERO.PluginHost.Core.Domain.Models.Task;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public class MainProcesser
    {
        readonly ITaskManger taskManger;
        readonly ITaskProcessManager taskProcessManager;

        #region Public Constructors

        public MainProcesser(ITaskManger task, ITaskProcessManager taskProcess)
        {
            taskManger = task;
            taskProcessManager = taskProcess;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Holds the list fetched by the latest Run; it is null until Run or outside code sets it,
        /// and each Run replaces it.
        /// </summary>
        public List<LPTask> tasks { get; set; }

        #endregion Public Properties

        #region Public Methods

        public async System.Threading.Tasks.Task Run()
        {
            try
            {
                tasks = this.taskManger.GetPendingTasks();
                await taskProcessManager.Run(tasks);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion Public Methods
    }
}

/*
 * Manager contracts for the task runner: one reads pending tasks and updates task status, one runs
 * a task list asynchronously, and two others each return loaded IBasePluginAsync plug-ins.
 */
using EVBERO.PluginHost.Common.DataContract.Plugin;
using EVBERO.PluginHost.Core.DataContract;
using System.Collections.Generic;

using LPTask = EVBERO.PluginHost.Core.Domain.Models.Task;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public interface ITaskManger
    {
        List<LPTask> GetPendingTasks();

        bool UpdateTaskStatus(int id, int taskStatus);
    }

    public interface ITaskProcessManager
    {
        System.Threading.Tasks.Task<TaskProcessResponse> Run(List<LPTask> tasks);
    }

    public interface IPluginManager
    {
        List<IBasePluginAsync> GetActivePlugins();
    }

    public interface IPluginLoaderManager
    {
        List<IBasePluginAsync> GetActivePlugins();
    }
}

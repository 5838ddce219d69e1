/*
 * Drives a batch of tasks through the plug-in chains of their processes and reports outcomes per
 * task and per plug-in. Active plug-ins are loaded once per batch, the process adapter manager
 * filters them for each task's process, and the task manager records each task's status before and
 * after its chain. Plug-in exceptions become failed result bags, so a failing plug-in ends only
 * its own task.
 */
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Common.DataContract.Adapter;
using EVBERO.PluginHost.Core.DataContract;
using System;
using System.Collections.Generic;

using LPTask = EVBERO.PluginHost.Core.Domain.Models.Task;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    /// <summary>
    /// Runs each task's process: the process's plug-ins in order, each handed the task's parameter and
    /// the previous plug-in's result bag; the first failed plug-in stops the task as failed.
    /// </summary>
    public class TaskProcessManager : ITaskProcessManager
    {
        readonly ITaskManger taskManger;
        readonly IPluginLoaderManager pluginLoaderManager;
        readonly IProcessAdapterManager processAdapterManager;

        public TaskProcessManager(ITaskManger taskManger, IPluginLoaderManager pluginLoaderManager, IProcessAdapterManager processAdapterManager)
        {
            this.taskManger = taskManger;
            this.pluginLoaderManager = pluginLoaderManager;
            this.processAdapterManager = processAdapterManager;
        }

        /// <summary>
        /// A null or empty list returns an empty response without loading plug-ins or changing any
        /// status.
        /// </summary>
        public async System.Threading.Tasks.Task<TaskProcessResponse> Run(List<LPTask> tasks)
        {
            TaskProcessResponse response = new TaskProcessResponse();
            if (tasks == null || tasks.Count == 0)
            {
                return response;
            }

            // Loaded once and shared by every task in the batch; each task's chain is filtered out
            // of this list.
            var allPlugins = pluginLoaderManager.GetActivePlugins();

            foreach (var task in tasks)
            {
                taskManger.UpdateTaskStatus(task.Id, Constant.Task_Process_Status_Processing);

                // The status starts as completed and is overwritten only on a plug-in failure, so
                // a process with no plug-ins, or a chain stopped by MarkAsComplete, ends
                // completed.
                TaskResponse taskResponse = new TaskResponse { TaskId = task.Id, ProcessId = task.ProcessId, StatusId = Constant.Task_Process_Status_Completed };
                response.Tasks.Add(taskResponse);

                DataBag<object> adapterDataBag = new DataBag<object>();
                adapterDataBag[Constant.Task_Parameter] = task.Param;

                foreach (var plugin in processAdapterManager.GetPluginsByProcessID(task.ProcessId, allPlugins))
                {
                    TaskPluginResponse pluginResponse = new TaskPluginResponse { IsRunPlugin = true, PluginId = plugin.PluginID };
                    taskResponse.TaskPlugins.Add(pluginResponse);

                    DataBag<object> resultBag;
                    try
                    {
                        resultBag = (await plugin.RunAsync(adapterDataBag)).ResultBag;
                    }
                    catch (Exception ex)
                    {
                        // The exception becomes an ordinary failed result carrying its message, so
                        // it goes through the same failure handling below.
                        resultBag = new AdapterResult().ResultBag;
                        resultBag[Constant.Plugin_Process_Status] = Constant.Plugin_Process_Status_Faild;
                        resultBag[Constant.Plugin_Process_Status_Faild_Reason] = ex.Message;
                    }

                    pluginResponse.ResultData = resultBag.ContextData;
                    pluginResponse.PluginStatus = resultBag[Constant.Plugin_Process_Status]?.ToString();
                    pluginResponse.IsDuplicate = resultBag[Constant.Plugin_Process_IsDuplicate] is true;
                    // This flag carries across the chain: a single plug-in that flags a duplicate
                    // marks the whole task as a duplicate.
                    taskResponse.IsDuplicate |= pluginResponse.IsDuplicate;

                    if (pluginResponse.PluginStatus != Constant.Plugin_Process_Status_Success)
                    {
                        // With plug-ins A, B, C where B reports anything but success, only A and B
                        // are listed, the task fails and C never runs; when no reason is given,
                        // the status text becomes the error.
                        pluginResponse.Error = resultBag[Constant.Plugin_Process_Status_Faild_Reason]?.ToString() ?? pluginResponse.PluginStatus;
                        taskResponse.StatusId = Constant.Task_Process_Status_Faild;
                        break;
                    }

                    if (resultBag[Constant.Plugin_Process_Status_MarkAsComplete] is true)
                    {
                        break;
                    }

                    // Only the latest result bag is passed on and it replaces the earlier one,
                    // while the task parameter stays in the bag for the whole chain.
                    adapterDataBag[Constant.Previous_Plugin_Input] = resultBag;
                }

                taskManger.UpdateTaskStatus(task.Id, taskResponse.StatusId);
            }

            return response;
        }
    }
}

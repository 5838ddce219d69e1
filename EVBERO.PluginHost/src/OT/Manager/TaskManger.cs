/*
 * Forwards each task operation to the injected task repository and returns its result unchanged:
 * reading pending tasks, adding one, suspending by reference Guid, and setting a task's status by
 * ids. MainProcesser reads the pending list through this class.
 */
using EVBERO.PluginHost.Common.DataContract;
using static EVBERO.PluginHost.Common.DataContract.Constant;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using System;
using System.Collections.Generic;

namespace EVBERO.PluginHost.Logic.OT.Manager
{
    public class TaskManger : ITaskManger
    {
        readonly ITaskRepository taskRepository;

        public TaskManger(ITaskRepository taskRepository)
        {
            this.taskRepository = taskRepository;
        }

        public List<EVBERO.PluginHost.Core.Domain.Models.Task> GetPendingTasks()
        {
            return taskRepository.GetPendingTasks();
        }

        public ResultCode AddTask(TaskDataContract task)
        {
            return taskRepository.AddTask(task);
        }

        public ResultCode SuspendTasks(Guid refID)
        {
            return taskRepository.SuspendTasks(refID);
        }

        public bool UpdateTaskStatus(int id, int taskStatus)
        {
            return taskRepository.UpdateTaskStatus(id, taskStatus);

        }
    }
}

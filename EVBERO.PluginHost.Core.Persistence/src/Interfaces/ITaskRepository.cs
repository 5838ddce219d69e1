/*
 * Task repository contract: pending tasks come back as domain models, adding a task and suspending
 * tasks by reference Guid report a ResultCode, and status updates by id report a bool.
 */
using EVBERO.PluginHost.Common.DataContract;
using System;
using System.Collections.Generic;
using static EVBERO.PluginHost.Common.DataContract.Constant;

namespace EVBERO.PluginHost.Core.Persistence.Interfaces
{
    public interface ITaskRepository : IBasePluginRepository
    {
        List<Domain.Models.Task> GetPendingTasks();

        ResultCode AddTask(TaskDataContract task);

        ResultCode SuspendTasks(Guid refID);

        bool UpdateTaskStatus(int id, int taskStatus);
    }
}

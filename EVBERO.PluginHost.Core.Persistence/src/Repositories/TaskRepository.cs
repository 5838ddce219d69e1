/*
 * Reads and changes task rows through the shared scoped context. Queued work is added, a group of
 * tasks can be deactivated, a task's status can be recorded after it runs, and due pending tasks
 * are listed. Save-based methods turn the count returned by SaveChanges into a result code or
 * bool.
 */
using EVBERO.PluginHost.Common.DataContract;
using static EVBERO.PluginHost.Common.DataContract.Constant;
using EVBERO.PluginHost.Core.Domain.Models;
using EVBERO.PluginHost.Core.Persistence.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Task = EVBERO.PluginHost.Core.Domain.Models.Task;

namespace EVBERO.PluginHost.Core.Persistence.Repositories
{
    public class TaskRepository : BasePluginRepository, ITaskRepository
    {
        private readonly PluginHostContext context;

        public ILogger<TaskRepository> Logger { get; }

        public TaskRepository(PluginHostContext Context, ILogger<TaskRepository> logger) : base(Context, logger)
        {
            context = Context;
            Logger = logger;
        }

        public List<Task> GetPendingTasks()
        {

            // The inner join drops tasks whose process row is missing. A task is returned only
            // when its status is the pending constant, the task and its process are both active,
            // and RunDateTime is before the local DateTime.Now.
            return context.Tasks
                                   .Join(context.Processes,
                                        task => task.ProcessId,
                                        process => process.Id,
                                        (task, process) => new { task, process })
                                   .Where(h => h.task.StatusId == Task_Process_Status_Pending
                                         && h.task.Active == true
                                         && h.task.RunDateTime < System.DateTime.Now // Tasks That have been programmed  buf time not is now
                                         && h.process.Active == true)
                                   .Select(s => s.task)
                                   .ToList();
        }

        public ResultCode AddTask(TaskDataContract task)
        {
            try
            {
                // New tasks start active with StatusId 1, and the caller's RefID becomes the
                // GroupId used later by SuspendTasks.
                context.Tasks.Add(new Task
                {
                    GroupId = task.RefID,
                    Param = task.Param,
                    StatusId = 1,
                    RunDateTime = task.RunDateTime,
                    Active = true,
                    ProcessId = task.ProcessID
                });

                // SaveChanges counts every tracked change in the shared context, so a positive
                // result here may include changes other than this insert.
                return context.SaveChanges() > 0 ? ResultCode.Success : ResultCode.ErrorCode_TaskNotAdded;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the save, is logged and reported as
                // ErrorCode_Unhandled rather than rethrown.
                Logger.LogError(null, ex);
                return ResultCode.ErrorCode_Unhandled;
            }
        }

        public ResultCode SuspendTasks(Guid refID)
        {
            try
            {
                // This deactivates only tasks that are still active and keeps their rows. If the
                // group has none, nothing changes, SaveChanges returns 0 and the result is
                // ErrorCode_NoTaskHasbeenSuspended.
                context.Tasks.Where(task => task.GroupId == refID && task.Active == true).ToList().ForEach(item =>
                {
                    item.Active = false;
                });
                return context.SaveChanges() > 0 ? ResultCode.Success : ResultCode.ErrorCode_NoTaskHasbeenSuspended;
            }
            catch (Exception ex)
            {
                Logger.LogError(null, ex);
                return ResultCode.ErrorCode_Unhandled;
            }
        }


        /// <summary>
        /// Without a try/catch, database exceptions reach the caller. An unknown id matches no row
        /// and returns false. LastRunDate is set to local time.
        /// </summary>
        public bool UpdateTaskStatus(int id, int taskStatus)
        {
            context.Tasks.Where(task => task.Id == id).ToList().ForEach(item =>
            {
                item.StatusId = taskStatus;
                item.LastRunDate = DateTime.Now;
            });
            return context.SaveChanges() > 0;
        }
    }
}

/*
 * Carries the result of processing tasks: an overall success flag and error, a list of per-task
 * results, and within each task a list of per-plugin results. Constructors start both lists empty,
 * so callers can add entries without creating the lists first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.PluginHost.Core.DataContract
{
    public class TaskProcessResponse
    {
        public TaskProcessResponse()
        {
            this.Tasks = new List<TaskResponse>();
        }

        /// <summary>
        /// Starts as true, so a response reports success unless something sets it to false.
        /// </summary>
        public bool IsSuccess { get; set; } = true;

        public string Error { get; set; }

        public List<TaskResponse> Tasks { get; set; }
    }

    public class TaskResponse
    {
        public TaskResponse()
        {
            this.TaskPlugins = new List<TaskPluginResponse>();
        }

        public int StatusId { get; set; }

        public int ProcessId { get; set; }

        public int TaskId { get; set; }

        public bool IsDuplicate { get; set; }

        /// <summary>
        /// Comma-joins every non-null plugin Error, so errors "a", null, "b" give "a,b". With no
        /// such errors, or no plugins, it returns null rather than an empty string.
        /// </summary>
        public string ErrorPlugins
        {
            get
            {
                var errorMsgs = this.TaskPlugins.Where(x => x.Error != null)?.Select(x => x.Error);
                if (errorMsgs == null || errorMsgs.Count() <= 0)
                {
                    return null;
                }

                return string.Join(",", errorMsgs);
            }
        }

        public List<TaskPluginResponse> TaskPlugins { get; set; }
    }

    public class TaskPluginResponse
    {
        public bool IsRunPlugin { get; set; }

        public string PluginStatus { get; set; }

        public string Error { get; set; }

        public object ResultData { get; set; }

        public int PluginId { get; set; }

        public bool IsDuplicate { get; set; }
    }

}

/*
 * Flat view of a commission cycle's schedule and run state. It holds execution and cut-off times
 * of day, day-of-month and day-of-week settings, an enable flag, execution dates and the last
 * achieved event ID.
 */
using System;
using System.Runtime.CompilerServices;


namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommissionCycleView
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public string ForeignName { get; set; }

        public long FrequencyID { get; set; }

        public long CycleTypeID { get; set; }

        public TimeSpan ExecutionTime { get; set; }

        public TimeSpan CuttOffTime { get; set; }

        public int DayOfMonth { get; set; }

        public bool LastDayOfMonth { get; set; }

        public int DayOfWeek { get; set; }

        public int Lateness { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue, unlike LastRunDate, which
        /// stays null.
        /// </summary>
        public DateTime LastExecutionDate { get; set; }

        public DateTime NextExecutionDate { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime UpdatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? LastRunDate { get; set; }

        public long LastAchievedCommissionableEventID { get; set; }


        /// <summary>
        /// Kept separately from ExecutionTime; neither property updates the other.
        /// </summary>
        public string ExecutionTimeString { get; set; }

        public string ChannelMemberSalesType { get; set; }

        public string ChannelMemberType { get; set; }

    }
}

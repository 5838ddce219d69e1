/*
 * Holds a channel member's performance figures: achieved percentage, achievement and target
 * counts, earned commission, and a message.
 */
using System;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class ChannelMemberPerformanc
    {
        /// <summary>
        /// AchievedPercentage and NumberAchievement are set independently, and nothing here derives
        /// one from the other.
        /// </summary>
        public Double AchievedPercentage { get; set; }
        public int NumberAchievement { get; set; }
        public int NumberTargets { get; set; }
        public Double EarnedCommission { get; set; }
        public string Message { get; set; }
    }
}

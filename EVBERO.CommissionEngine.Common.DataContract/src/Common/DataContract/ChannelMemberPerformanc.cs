using System.Diagnostics.CodeAnalysis;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    /// <summary>
    /// holds the details of the channel member performance
    /// </summary>
    public class ChannelMemberPerformanc
    {
        /// <summary>
        /// Channel member progress against target. Message carries text for display.
        /// </summary>
        public double AchievedPercentage { get; set; }
        public int NumberAchievement { get; set; }
        public int NumberTargets { get; set; }
        public double EarnedCommission { get; set; }
        public string Message { get; set; }
    }
}

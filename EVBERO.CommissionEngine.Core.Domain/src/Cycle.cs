using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Represents a commission time period that reigns over Commission Transactions for a certain period of time
    /// The period that is defined is <see cref="Cycle"/> specific and may be weekly, monthly, quarterly, semi-annual or annually
    /// It is expected that there will be multiple Cycles with varied cycle types ranges to be managed by this plugin
    /// Read From : Evaluation Engine, Mobile Service
    /// Write to:  Admin
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("Cycle")]
    public class Cycle : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; } = null;
        [ForeignKey("CycleTypeId")]
        public CycleType CycleType { get; set; } = null;
        public string ForeignName { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;

        public string Name { get; set; } = null;
        public long FrequencyId { get; set; }

        [ForeignKey("FrequencyId")]
        public virtual Frequency Frequency { get; set; } = null;

        public TimeSpan ExecutionTime { get; set; }

        public TimeSpan CuttOffTime { get; set; }
        public int DayOfMonth { get; set; }
        public bool LastDayOfMonth { get; set; }
        public int DayOfWeek { get; set; }
        public int Lateness { get; set; }
        public bool IsEnabled { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime UpdatedDate { get; set; }
        public DateTime? LastRunDate { get; set; }
        public long? LastAchievedCommissionableEventId { get; set; }
        public long CycleTypeId { get; set; }

        public Cycle()
        {
            this.CycleTransactions = new HashSet<CycleTransaction>();
            this.Schemas = new HashSet<Schema>();
        }

        public virtual ICollection<CycleTransaction> CycleTransactions { get; set; }
        public virtual ICollection<Schema> Schemas { get; set; }
        public string ChannelMemberSalesType { get; set; }
        public string ChannelMemberType { get; set; }
    }
}

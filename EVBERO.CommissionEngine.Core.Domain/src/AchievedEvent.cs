using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    /// <summary>
    /// Contains AchievedEvent records
    /// Read From : Evaluation Engine
    /// Write to:  Evaluation Engine
    /// Shared with: Evaluation Engine, Mobile Service
    /// </summary>
    [Table("AchievedEvent")]
    public class AchievedEvent : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Reference to the MasterDatum table where the Event object containing the achieved event is stored.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public MasterDatum MasterDatum { get; set; }

        [Required]
        public long EventTypeID { get; set; }
        [ForeignKey("EventTypeID")]
        public EventType EventType { get; set; }

        /// <summary>
        /// The date when the event occured.
        /// </summary>
        [Required]
        public DateTime EventDate { get; set; }
        public DateTime CreatedAt { get; set; }  = DateTime.Now;

        public Guid? ReferenceID { get; set; }
    }
}

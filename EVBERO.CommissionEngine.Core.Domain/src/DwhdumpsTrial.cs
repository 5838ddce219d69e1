/*
 * Maps to the DwhdumpsTrial table: a target date with optional sync start and end times, shaped
 * like DataDumpsTrial but without a dump type column.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain
{
    [Table("DwhdumpsTrial")]
    public class DwhdumpsTrial : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }



        /// <summary>
        /// Non-nullable, so when it is left unset it holds DateTime.MinValue.
        /// </summary>
        public DateTime TargetDate { get; set; }

        public DateTime? SyncStartDate { get; set; }

        public DateTime? SyncEndDate { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.Now;
    }
}

/*
 * Entity for one plan upgrade attached to a MasterDatum, recording old and new plan, new price,
 * who upgraded, when, and the sold-to party.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("UpgradeHistories")]
    public class UpgradeHistory : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Required key into MasterDatum, bound to the navigation below; MasterDatum holds a single
        /// UpgradeHistory back.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public virtual MasterDatum MasterDatum { get; set; }
        public string UpgradeId { get; set; }
        /// <summary>
        /// Price kept as a string, so calculations must parse it.
        /// </summary>
        public string NewPrice { get; set; }
        public string NewPlan { get; set; }
        public string OldPlan { get; set; }
        public string UpgradeBy { get; set; }
        public DateTime UpgradeDate { get; set; }
        public string SoldToParty { get; set; }
    }
}

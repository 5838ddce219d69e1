/*
 * Entity for one order record attached to a MasterDatum, holding order and contract ids, service
 * type and price, start date and sold-to party, mapped to the OrderHistories table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("OrderHistories")]
    public class OrderHistory : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Required long foreign key; the navigation below is bound to it through the ForeignKey
        /// attribute, and MasterDatum exposes a matching single OrderHistory.
        /// </summary>
        [Required]
        public long MasterDatumID { get; set; }
        [ForeignKey("MasterDatumID")]
        public virtual MasterDatum MasterDatum { get; set; }
        public string OrderId { get; set; }
        public string ContractId { get; set; }
        public string ServiceType { get; set; }
        /// <summary>
        /// Stored as text, so any arithmetic on it needs parsing first.
        /// </summary>
        public string ServicePrice { get; set; }
        public DateTime StartDate { get; set; }
        public string SoldToParty { get; set; }
    }
}

/*
 * Entity for one channel member row, keeping its own code, name and hierarchy type alongside a
 * copied description of its parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("ChannelMember")]
    public class ChannelMember : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        public string ChannelMemberCode { get; set; }
        public string Name { get; set; }
        public string LpHierarchyType { get; set; }
        /// <summary>
        /// Nullable int, while the HierarchyType key is a long; no foreign key attribute links this
        /// column to any table.
        /// </summary>
        public int? LpHierarchyTypeId { get; set; }
        public bool IsDirect { get; set; }
        public string ParentName { get; set; }
        public string ParentChannelMemberCode { get; set; }
        public string ParentLpHierarchyType { get; set; }
        /// <summary>
        /// Nullable, so a member may have no parent ID; the Parent* text columns are stored
        /// separately and nothing here keeps them consistent with it.
        /// </summary>
        public long? ParentId { get; set; }
        public string RegionCode { get; set; }
        public string ChannelSegmentCode { get; set; }
    }
}

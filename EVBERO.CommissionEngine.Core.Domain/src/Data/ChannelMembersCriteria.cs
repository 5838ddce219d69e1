/*
 * Entity holding one commission schema assignment for a channel member, with its validity dates,
 * target, parent percentage, cap and VAT flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("ChannelMembersCriteria")]
    public class ChannelMembersCriteria : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Non-nullable long with no navigation property or ForeignKey attribute, so the link to a
        /// member exists only by value.
        /// </summary>
        public long RefChannelMemberId { get; set; }
        public string CommissionSchemaCode { get; set; }
        public string CommissionSchemaName { get; set; }
        public DateTime? CommissionStartDate { get; set; }
        public DateTime? CommissionEndDate { get; set; }
        public int? CommissionTarget { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 when unset, whereas the cap limit below is nullable and can
        /// be absent.
        /// </summary>
        public double CommissionParentPercentage { get; set; }
        public double? CommissionCapLimit { get; set; }
        public bool CommissionApplyVat { get; set; }
        public bool CommissionIncludeChildsVat { get; set; }
    }
}

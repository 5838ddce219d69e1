/*
 * Entity for one captured commission input record: subscriber, dealer, account, contract, plan and
 * amount data, plus the previous plan's name, code and price, tied to an info type, an evaluation
 * and an event record by plain long references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EVBERO.CommissionEngine.Core.Domain.Interfaces;

namespace EVBERO.CommissionEngine.Core.Domain.Data
{
    [Table("CommissionInfoCapture")]
    public class CommissionInfoCapture : ITable
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long ID { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public string CreatedBy { get; set; }
        public DateTime? ModifiedAt { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Plain long reference with no ForeignKey attribute; nothing here enforces that a matching
        /// CommissionInfoTypes row exists.
        /// </summary>
        public long CommissionInfoTypesRef { get; set; }
        public string RecordId { get; set; }
        public string FDN_MSISDN { get; set; }
        public string DealerCode { get; set; }
        public string AccountId { get; set; }
        public string BillNo { get; set; }
        public string ContractId { get; set; }
        public string PlanName { get; set; }
        public string PlanCode { get; set; }
        /// <summary>
        /// Non-nullable double, so it defaults to 0, while OldPlanPrice below is nullable and stays
        /// null unless a previous price is set.
        /// </summary>
        public double Amount { get; set; }
        public string OldPlanName { get; set; }
        public string OldPlanCode { get; set; }
        public double? OldPlanPrice { get; set; }
        public DateTime RecordDate { get; set; }
        public string SoldToParty { get; set; }
        public string SubscriptionType { get; set; }
        public string UserId { get; set; }
        public string ActivationId { get; set; }
        public long EvaluationOidRef { get; set; }
        public long Event_RecordOidRef { get; set; }
    }
}

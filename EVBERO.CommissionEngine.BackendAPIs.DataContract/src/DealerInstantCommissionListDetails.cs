/*
 * Builds a dealer's instant commission total from nested histories.
 * DealerInstantCommissionDetails.Amount reads Orders.OrdersTotalAmount, which adds up the upgrade,
 * order and payment lists of CalculationDetails; each CalculationDetails in turn sums the Amount
 * of its evaluation results. Every level rounds to three decimals, and every total is computed on
 * read, so it follows whatever the lists hold at that moment. The constructors create empty
 * collections, so a fresh object reports 0.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace EVBERO.CommissionEngine.BackendAPIs.DataContract
{
    public class DealerInstantCommissionDetails
    {
        /// <summary>
        /// JsonPropertyName fixes the wire name for System.Text.Json; the explicit false makes the
        /// initial state a failure until the flag is set.
        /// </summary>
        [JsonPropertyName("IsSuccess")]
        public bool IsSuccess { get; set; } = false;

        public DealerInstantCommissionDetails()
        {
            // Orders is created here because Amount dereferences it; Amount requires Orders to be
            // non-null whenever it is read.
            Orders = new ChannelOrders();
        }

        [JsonPropertyName("GroupId")]

        public Guid GroupId { get; set; }
        public string ChannelCode { get; set; }

        // This is the sum of both upgrade, order and payment
        public double Amount
        {
            // OrdersTotalAmount is already rounded, so this second Math.Round does not change it.
            get { return Math.Round(Orders.OrdersTotalAmount, 3); }
        }
        public ChannelOrders Orders { get; set; }
    }

    public class CalculationDetails
    {
        public CalculationDetails()
        {
            orderData = new Dictionary<string, string>();
            // Each EvaluationResult contributes its Amount to totalCommissionAmount.
            evaluationResult = new List<Core.Domain.EvaluationResult>();
            Messages = new List<string>();
        }

        public List<String> Messages { get; set; }
        /// <summary>
        /// The lowercase property names are used as they are by System.Text.Json when no naming
        /// policy is set.
        /// </summary>
        public double totalCommissionAmount {
            get { return totalAmount(); }
        }
        
        public Dictionary<string, string> orderData { get; set; }
        public List<Core.Domain.EvaluationResult> evaluationResult { get; set; }

        /// <summary>
        /// Requires evaluationResult and each of its items to be non-null. Math.Round rounds half
        /// to even by default; for example, results 0.1234 and 0.0005 sum to 0.1239, which is
        /// returned as 0.124.
        /// </summary>
        private double totalAmount() { 
            double result = 0; 
            foreach (var evaluationResultObject in this.evaluationResult)
            {
                result += evaluationResultObject.Amount;
            }
            return Math.Round(result, 3);
        }
    }

    public class ChannelOrders
    {
        public double OrdersTotalAmount
        {
            get
            {
                return totalAmount();
            }
        }

        public ChannelOrders()
        {
            // The three lists are created up front because totalAmount iterates all of them
            // unconditionally.
            UpgradeHistories = new List<CalculationDetails>();
            OrderHistories = new List<CalculationDetails>();
            PaymentHistories = new List<CalculationDetails>();
        }

        public List<CalculationDetails> UpgradeHistories {  get; set; }
        public List<CalculationDetails> OrderHistories { get; set; }
        public List<CalculationDetails> PaymentHistories { get; set; }

        /// <summary>
        /// Each history item is already rounded, so this sums rounded values and rounds again. For
        /// example, upgrade items 0.124 and 0.5, order item 1.0 and no payments give 1.624.
        /// Rounding at each level can differ slightly from rounding the raw grand total once.
        /// </summary>
        private double totalAmount()
        {
            double upgradeAmount = 0;
            foreach (var orderData in this.UpgradeHistories)
            {
                upgradeAmount += orderData.totalCommissionAmount;
            }

            double orderAmount = 0;
            foreach (var orderData in this.OrderHistories)
            {
                orderAmount += orderData.totalCommissionAmount;
            }

            double paymentAmount = 0;
            foreach (var orderData in this.PaymentHistories)
            {
                paymentAmount += orderData.totalCommissionAmount;
            }

            double result = upgradeAmount + orderAmount + paymentAmount;
            return Math.Round(result, 3);
        }
    }
}

/*
 * Plain data models for commission schemas and cycles, holding values as properties with no
 * validation. CommissionSchema describes one schema, including its period settings, its query
 * texts and a list of Summary rows, and it reports how many summaries it holds. Summary carries
 * merchant figures and a ranking, CommissionCycleSchema keeps a cycle's execution dates, and
 * CommissionCycleTransaction records status, totals and payment method. Dates are kept as strings,
 * so any parsing or formatting happens outside these classes.
 */
using EVBERO.CommissionEngine.BackendAPIs.DataContract.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.UI.Web.Models
{
    public class CommissionSchema
    {

        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public bool IsParent { get; set; }
        public bool IsChild { get; set; }
        public bool IsMannualyTriggered { get; set; }
        /// <summary>
        /// The namespace is written out relative to EVBERO.CommissionEngine, so the type is taken
        /// from BackendAPIs.DataContract.OT even though Common.DataContract is also imported.
        /// </summary>
        public BackendAPIs.DataContract.OT.EvaluationBase EvaluationBasedOn { get; set; }
        public BackendAPIs.DataContract.OT.PaymentBase PaymentBasedOn { get; set; }
        public string SchemaDate { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string MerchantServiceID { get; set; }
        public string MerchantGroupIDs { get; set; }
        /// <summary>
        /// A plain int, so an unset parent reads 0, and nothing here ties it to IsParent or
        /// IsChild.
        /// </summary>
        public int ParentID { get; set; }
        public string CreatedBy { get; set; }
        public decimal CreatedAt { get; set; }
        public decimal LastUpdated { get; set; }
        public int Version { get; set; }

        public string Services { get; set; }

        public string Groups { get; set; }

        public bool IsStartPeriodDynamic { get; set; }

        public string StartPeriodPropertyName { get; set; }

        public bool IsEndPeriodDynamic { get; set; }

        public string EndPeriodPropertyName { get; set; }

        public string ThresholdEvaluatorBaseQuery { get; set; }

        public string ThresholdCustomUI { get; set; }

        public string ThresholdEvaluatorQuery { get; set; }

        public string MerchantResultQuery { get; set; }

        public string SIMPackQuery { get; set; }

        /// <summary>
        /// The list may be null, so read SummaryCount rather than summaries.Count when the list may
        /// not be set.
        /// </summary>
        public List<Summary> summaries { get; set; }


        public int CycleTransactionSchemaId { get; set; }

        public int SummaryCount
        {
            get
            {
                // This is computed on every read with no backing field: a null list gives 0, and a
                // list of three Summary items gives 3.
                return summaries == null ? 0 : summaries.Count;
            }
        }

        public string SerializedInput { get; set; }

        public int NumberOfDealers { get; set; }

    }

    /// <summary>
    /// One row of figures for a merchant within a schema; it holds values only and computes
    /// nothing.
    /// </summary>
    public class Summary
    {
        public decimal TotalSales { get; set; }

        public decimal ExternalRevenue { get; set; }

        public decimal RechargeFloat { get; set; }

        public decimal WeeklyAveragePerStore { get; set; }

        public decimal PercentageGrowth { get; set; }

        public decimal TotalHandsets { get; set; }

        public decimal AreBackendActivationsApproved { get; set; }

        public decimal PercentageDealersWith90WeeklyRedemptions { get; set; }

        public int Ranking { get; set; }

        public int ID { get; set; }

        public int MerchantID { get; set; }

        public string MerchantName { get; set; }

        public int MerchantTypeID { get; set; }

        public int MerchantGroupID { get; set; }

        public int SchemaID { get; set; }

        public decimal Quantity { get; set; }

        public decimal Amount { get; set; }

        public decimal Ratio { get; set; }

        public string LastModified { get; set; }
    }

    public class CommissionCycleSchema
    {
        public int ID { get; set; }
        public string Name { get; set; }

        public string LastExecutionDate { get; set; }

        public string ExecutionDate { get; set; }

        public string NextExecutionDate { get; set; }

        public int NextExecutionCycleID { get; set; }
    }

    public class CommissionCycleTransaction
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public PaymentMethod PaymentMethod { get; set; }


        public int CommissionCycleId { get; set; }

        public string LastExecutionDate { get; set; }

        public string Status { get; set; }

        public int NumberOfSchemata { get; set; }

        public string UpdatedOn { get; set; }

        public string CreationDate { get; set; }

        public string CreatedBy { get; set; }

        public decimal CommissionCycleTotal { get; set; }

        /// <summary>
        /// IsExcluded and IsParticipating are independent flags, and nothing here stops both from
        /// being true.
        /// </summary>
        public bool IsExcluded { get; set; }

        public bool IsParticipating { get; set; }
    }

}

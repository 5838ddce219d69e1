#region USING DIRECTIVES 

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations.ThirdPartyIntegrations;
using EVBERO.CommissionEngine.ExternalIntegrations.ThirdPartyIntegrations.ThirdPartyDataContract;
using schemathird = EVBERO.CommissionEngine.ExternalIntegrations.ThirdPartyIntegrations.ThirdPartyDataContract;
using EVBERO.CommissionEngine.BackendAPIs.Utility;
using EVBERO.Utilities;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using ExceptionManager = EVBERO.CommissionEngine.BackendAPIs.Utility.ExceptionManager;
using schemas = EVBERO.CommissionEngine.Core.Domain.Schema;

#endregion
namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        #region Commission Run Report 

        /// <summary>
        /// Will get the export data of all dealers run report
        /// </summary>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="filterCriteria">Filter parameters</param>
        /// <param name="schemaId">Schema Id</param>
        /// <param name="commissionTransactionId">Commission transaction Id</param>
        /// <returns>List of dealers which was calculated commission by plan</returns>
        public async Task<IReadOnlyList<EvaluationRuleResults>> GetDealerRunReport(int tenantId, FilterCriteria filterCriteria, long schemaId, long commissionTransactionId)
        {
            #region Variable Declaration 
            var reqDummyData = new List<RequesterDto>();
            IReadOnlyList<Element> listOfSummary;
            IReadOnlyList<CommissionInfoCapture> listOfDetails = new List<CommissionInfoCapture>();
            IReadOnlyList<EvaluationResult> evaluationResults;
            IReadOnlyList<PayoutTransaction> transaction;
            var lPCommissionDBContext = this.LPCommissionDBContext(tenantId);
            #endregion

            return new List<EvaluationRuleResults>();
        }

        /// <summary>
        /// Will get the dealer requester
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="dealerCode">Dealer code</param>
        /// <returns>Return The requester type and name</returns>
        public async Task<Channel> GetRequesterType(int tenantId, string dealerCode)
        {
            var lpCommissionDbContext = this.LPCommissionDBContext(tenantId);
            return await lpCommissionDbContext.Channel.FirstOrDefaultAsync();
        } 

        #endregion Commission Run Report

        #region  Pull Data with IXM Port
        /// <summary>
        /// Get the type of plan information and a list of elements (grouped by columns and rows).
        /// </summary>
        /// <param name="schemaId">The schema Id</param>
        /// <param name="columnsCount">Column count</param>
        /// <param name="commissionCycleTransactionId">Commission cycle transaction id</param>
        /// <param name="dealerCode">Dealer code</param>
        /// <param name="includeNonAchived">include non achieved elements to collect evaluation data</param>
        /// <param name="isElemantID">Determine if user enters element ID or Name</param>
        public async Task<List<CommissionSumary>> GetDealerAchievedElementsBySchema(long? schemaId,
            long columnsCount, long commissionCycleTransactionId, string dealerCode, bool includeNonAchived,
            bool isElemantID)
        {
            #region Variable Declaration 
            var listOfSummary = new List<CommissionSumary>();
            var listOfDetails = new List<CommissionSumary>();
            var evaluationResults = new List<EvaluationResult>();
            var dealerDetailsobj = new Dictionary<string, List<EvaluationResult>>();
            var transactions = new List<PayoutTransaction>();
            bool isSucceeded = false;
            long errorId = 0;
            var paymentStatus = new List<byte>();
            PaymentStatusEnum calculationStatus;
            var summarylistElements = new List<SumaryElementDetails>();
            var elementsIds = new List<long?>();
            long? summaryElement;
            var evaluationList = new List<EvaluationDataDetails>();
            var reqDummyData = new List<LookupDummyData>();


            #endregion
            return listOfDetails;
        }

        /// <summary>
        /// Get Lookup Date
        /// </summary>
        public List<LookupDummyData> GetDummyData()
        {
            List<LookupDummyData> data = new List<LookupDummyData>();
            return data;

        }
        #endregion

        #region Summary

        /// <summary>
        /// This method will export the summary details.
        /// </summary>
        /// <returns>List of summary details</returns>
        public async Task<List<CommissionSumary>> TotalPayoutCommissions(int tenantId, long? schemaId,
            long lastXCommissionRuns, long billingCycleId)
        {
            #region Variable Declaration 
            var listOfSummary = new List<SummaryCommissions>();
            var exportData = new List<SummaryCommissions>();
            var resultSummary1 = new List<CommissionSumary>();
            var results = new List<SummaryCommissions>();
            var finalResult = new List<SummaryCommissions>();
            var elementsidlist = new List<long>();
            var reqDummyData = new List<LookupDummyData>();
            #endregion
            return new List<CommissionSumary>();
        }

        public async Task<List<TotalPayoutCommissions>> CommissionCyclePayouts(int tenantId, long? commissionCycleTransactionId, long schemaId ,string status)
        {
            var data = new List<TotalPayoutCommissions>();
            return data;
        }

        #endregion Summary
    }
}

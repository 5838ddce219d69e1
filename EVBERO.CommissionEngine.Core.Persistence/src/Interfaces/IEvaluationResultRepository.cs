/*
 * Declares the repository contract for EvaluationResult entities. Beyond the inherited contract it
 * adds one synchronous query returning CycleTransactionSchema rows and three awaited queries
 * returning EvaluationResult lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IEvaluationResultRepository : IAsyncRepository<EvaluationResult>
    {
        List<CycleTransactionSchema> evalResultsSchemas(long commissionCycleTransactionID);
        Task<List<EvaluationResult>> getEvaluationResultsInclude(long commissionCycleTransactionId, long schemaId, bool isDealerCodeEmpty, string dealerCode);
        /// <summary>
        /// Takes a date pair and a channel member code. GetUnConnectedEvaluations below has the
        /// identical parameter list.
        /// </summary>
        Task<List<EvaluationResult>> GetCommissionReport(DateTime dateform, DateTime dateto, string channelMemberCode);
        Task<List<EvaluationResult>> GetUnConnectedEvaluations(DateTime dateform, DateTime dateto, string channelMemberCode);
    }
}

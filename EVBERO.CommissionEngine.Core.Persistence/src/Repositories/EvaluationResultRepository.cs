/*
 * Reads evaluation results through the commission context for cycle and reporting use. One query
 * sums results per schema within a cycle transaction on the database side. The others load result
 * rows with related master data, history, schema and cycle-transaction data eagerly included. The
 * constructor stores the context so these queries can use it alongside the generic base.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class EvaluationResultRepository : BaseRepository<EvaluationResult>, IEvaluationResultRepository
    {
        private readonly CommissionContext db;
        public  List<CycleTransactionSchema> evalResultsSchemas(long commissionCycleTransactionID)
        {
            // Grouping and summing run in the database; for example, three rows of schema 5 with
            // amounts 10, 20 and 30 yield one entry with Total 60 and NumberOfElements 3. An
            // unmatched ID gives an empty list.
            var results = db.EvaluationResults.Where(er => er.CycleTransactionID == commissionCycleTransactionID).GroupBy(er => er.SchemaID)
                .Select(erSch => new CycleTransactionSchema
                {
                    SchemaID = erSch.Key,
                    Total = erSch.Sum(em => em.Amount),
                    NumberOfElements = erSch.Count()
                }).ToList();
            
            return results;
        }
        public EvaluationResultRepository(CommissionContext Db, ILogger<EvaluationResultRepository> log) : base(Db, log) => db = Db;
        public async Task<List<EvaluationResult>> getEvaluationResultsInclude(long commissionCycleTransactionId, long schemaId, bool isDealerCodeEmpty, string dealerCode)
        {
             // When isDealerCodeEmpty is true the dealer filter is skipped, and results for all
             // dealers in the transaction and schema are returned.
             var result =  db.EvaluationResults.Include(x => x.MasterDatum).ThenInclude(x => x.EarningCommissionData).ThenInclude(x => x.Schema).ThenInclude(x => x.Cycle)
                .Where(er => er.CycleTransactionsId == commissionCycleTransactionId && er.SchemaID == schemaId 
                &&((isDealerCodeEmpty == true) ||( er.Dealer == dealerCode)));
            return await result.ToListAsync();
        }
        public async Task<List<EvaluationResult>> GetCommissionReport(DateTime dateform, DateTime dateto, string channelMemberCode)
        {
            // Both date bounds are inclusive; a null or empty channelMemberCode returns results
            // for every dealer.
            var result = db.EvaluationResults
                    .Include(x => x.MasterDatum).ThenInclude(x => x.OrderHistory)
                    .Include(x => x.MasterDatum).ThenInclude(x => x.UpgradeHistory)
                    .Include(x => x.MasterDatum).ThenInclude(x => x.PaymentHistory)
                    .Include(x => x.CycleTransaction)
                    .Where(x => x.CreationDate >= dateform && x.CreationDate <= dateto
                                && (string.IsNullOrEmpty(channelMemberCode) || x.Dealer == channelMemberCode));

            return  await result.ToListAsync();
        }
        public async Task<List<EvaluationResult>> GetUnConnectedEvaluations(DateTime dateform, DateTime dateto, string channelMemberCode)
        {
            // Only rows whose MasterDatumID is 0 and that fall within the inclusive date range are
            // returned.
            var result = db.EvaluationResults
                    .Include(x => x.CycleTransaction)
                    .Where(x => x.CreationDate >= dateform && x.CreationDate <= dateto 
                                && x.MasterDatumID == 0);

            return await result.ToListAsync();
        }
    }
}

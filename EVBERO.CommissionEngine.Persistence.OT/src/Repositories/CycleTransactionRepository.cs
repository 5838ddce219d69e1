/*
 * Reads CycleTransaction rows, the recorded runs of a cycle, for run checks and reporting. Lookups
 * by cycle compare RunDateTime for exact equality, so the stored time of day must equal the
 * argument. The reporting queries filter on an inclusive run-date range, optionally on a schema ID
 * and on dealer codes found in evaluation results. One projects a row per transaction-schema pair;
 * the other returns whole transactions with their related rows loaded.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class CycleTransactionRepository : BaseRepository<CycleTransaction>, ICycleTransactionRepository
    {
        private readonly CommissionContext db;
        private readonly ILogger<CycleTransactionRepository> ssss;
        public CycleTransactionRepository(CommissionContext db, ILogger<CycleTransactionRepository> ss) : base(db, ss)
        {
            this.db = db;
            ssss = ss;
        }

        public bool IsCycleExecuted(DateTime cuttOffDateTime, long cycleId)
        {
            // Only completed runs count, and the cutoff must match RunDateTime to the tick.
            return db.CycleTransactions.Any(p => p.CycleID == cycleId && p.RunDateTime == cuttOffDateTime && p.IsCompleted == true);
        }
        public CycleTransaction cycleTransactionObj(long id, DateTime? PeriodStartDate)
        {
            // Without a start date there is nothing to match, so the method returns null without
            // querying.
            if (!PeriodStartDate.HasValue)
                return null;
            return db.CycleTransactions.Where(x => x.CycleID == id).FirstOrDefault(x => x.RunDateTime == PeriodStartDate.Value);
        }

        public CycleTransaction cycleRunDateTimeisToday(long id)
        {
            // DateTime.Now.Date is today at midnight, so only runs stored with a zero time of day
            // match.
            return db.CycleTransactions.Where(x => x.CycleID == id).FirstOrDefault(x => x.RunDateTime == DateTime.Now.Date);
        }

        public CycleTransaction SingleCycle1(long id)
        {
            // Single throws when the ID is missing or the transaction is already completed.
            return db.CycleTransactions.Single(cc => cc.ID == id && cc.IsCompleted == false);
        }

        public CycleTransaction SingleCycle(long id)
        {
            return db.CycleTransactions.Single(cc => cc.ID == id);
        }
        public CycleTransaction GetCycleTransactionIncudeSchemasAndCalculationSpecificationById(long cycleTransactionID)
        {
            // Loads the schemas, each schema and its calculation specification in one query.
            // Returns null when the ID is not found.
            return db.CycleTransactions.Include(ct => ct.CycleTransactionSchemas).ThenInclude(ct => ct.Schema).ThenInclude(x => x.CalculationSpecification)
                .FirstOrDefault(ct => ct.ID == cycleTransactionID);
        }

        public List<object> GetCommissionCycles1(DateTime dateFrom, DateTime dateTo, int schemaIdFilter, List<string> dealerCodes, bool hasDealerFilters)
        {
            // The join yields one row per transaction-schema pair. For example, a run with three
            // schemas gives three rows, each with that schema's Total and a Count of 3.
            var commissionCycle1s = db.CycleTransactions
                .Join(
                     db.CycleTransactionSchemas,
                     cycleTransaction => cycleTransaction.ID,
                     cycleTransactionSchemas => cycleTransactionSchemas.CycleTransactionID,
                     (cycleTransaction, cycleTransactionSchemas) => new { cycleTransaction, cycleTransactionSchemas })
                .Where(h => h.cycleTransaction.RunDateTime >= dateFrom
                && h.cycleTransaction.RunDateTime <= dateTo
                && h.cycleTransaction.EvaluationResults.Any(er => !hasDealerFilters || dealerCodes.Contains(er.Dealer))
                && (schemaIdFilter == 0 || h.cycleTransactionSchemas.SchemaID == schemaIdFilter))
                .Select(h => new
                {
                    ID = h.cycleTransaction.ID,
                    RunDateTime = h.cycleTransaction.RunDateTime,
                    Name = h.cycleTransaction.Cycle.Name,
                    Total = h.cycleTransactionSchemas.Total,
                    Count = h.cycleTransaction.CycleTransactionSchemas.Count
                }).ToList<object>();
            return commissionCycle1s;


        }

        public async Task<List<CycleTransaction>> GetCommissionCycles(DateTime dateFrom, DateTime dateTo, int schemaIdFilter, List<string> dealerCodes, bool hasDealerFilters)
        {
            // Returns one entity per transaction. The schema filter uses Any, so a run matches
            // when any of its schemas has the requested ID.
            var transactions = db.CycleTransactions
        .Include(ct => ct.Cycle)
        .Include(ct => ct.EvaluationResults)
        .Include(ct => ct.CycleTransactionSchemas)
        .Where(ct =>
            ct.RunDateTime >= dateFrom &&
            ct.RunDateTime <= dateTo &&
            ct.EvaluationResults.Any(er => !hasDealerFilters || dealerCodes.Contains(er.Dealer)) &&
            (schemaIdFilter == 0 || ct.CycleTransactionSchemas.Any(s => s.SchemaID == schemaIdFilter))
        );
            return await transactions.ToListAsync();
        }
       

        public async Task<List<CycleTransaction>> GetCycleTransactionsIncludeCycle(DateTime RunDateTime, bool isDealerCodeEmpty, string dealerCode)
        {
            // Takes every run up to and including RunDateTime. The dealer test still requires at
            // least one evaluation result, even when isDealerCodeEmpty is true.
            var transactions = db.CycleTransactions.Include(x => x.Cycle)
                .Where(p => p.RunDateTime <= RunDateTime
                && p.EvaluationResults.Any(er => isDealerCodeEmpty || er.Dealer == dealerCode));
            return await transactions.ToListAsync();
        }

    }
}

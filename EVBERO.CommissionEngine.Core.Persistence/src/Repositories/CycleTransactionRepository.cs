/*
 * Queries over cycle transactions on the shared context, mostly synchronous and tracked. They
 * cover finding a cycle's run by run date, fetching one transaction by id, and report queries. The
 * report queries filter by an inclusive run-date window, by dealer codes on evaluation results and
 * by schema.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class CycleTransactionRepository : BaseRepository<CycleTransaction>, ICycleTransactionRepository
    {
        private readonly CommissionContext db;
        /// <summary>
        /// The same logger instance is also passed to the base class as _log.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger<CycleTransactionRepository> ssss;

        public CycleTransactionRepository(CommissionContext db, Microsoft.Extensions.Logging.ILogger<CycleTransactionRepository> ss) : base(db,ss)
        {
            this.db = db;
            this.ssss = ss;

        }
        public bool IsCycleExecuted(DateTime cuttOffDateTime,long cycleId)
        {
            // RunDateTime must equal the cut-off exactly, time part included, and only completed
            // runs count.
            return db.CycleTransactions.Any(p => p.CycleID ==cycleId&& p.RunDateTime == cuttOffDateTime && p.IsCompleted);
        }

        public CycleTransaction cycleTransactionObj(long id,DateTime? PeriodStartDate)
        {
            // Without a period start there is nothing to match, so null comes back without a
            // query.
            if (!PeriodStartDate.HasValue)
                return null;
            return db.CycleTransactions.Where(x => x.CycleID == id).FirstOrDefault(x => x.RunDateTime == PeriodStartDate.Value);

        }
        public CycleTransaction cycleRunDateTimeisToday(long id)
        {
           
            // Matches only runs stamped exactly at today's local midnight.
            return db.CycleTransactions.Where(x => x.CycleID == id).FirstOrDefault(x => x.RunDateTime==DateTime.Now.Date);

        }

        /// <summary>
        /// Single throws when no row or more than one row matches; SingleCycle1 also throws for a
        /// transaction that is already completed.
        /// </summary>
        public CycleTransaction SingleCycle1(long id) => db.CycleTransactions.Single(cc => cc.ID == id && cc.IsCompleted == false);
        public CycleTransaction SingleCycle(long id) => db.CycleTransactions.Single(cc => cc.ID == id);

        public CycleTransaction GetCycleTransactionIncudeSchemasAndCalculationSpecificationById(long cycleTransactionID)
        {
            // Null when the id is missing; the schemas and their calculation specifications come
            // back tracked.
            CycleTransaction result = db.CycleTransactions
                                      .Include(t => t.CycleTransactionSchemas).ThenInclude(t => t.Schema).ThenInclude(x => x.CalculationSpecification)
                                      .FirstOrDefault(ct => ct.ID == cycleTransactionID);
            return result;
        }

        public  async Task<List<CycleTransaction>> GetCommissionCycles(DateTime dateFrom, DateTime dateTo,
    int schemaIdFilter, List<string> dealerCodes, bool hasDealerFilters)
        {
            // Both date bounds are inclusive. Even without a dealer filter, a transaction needs at
            // least one evaluation result. A schemaIdFilter of 0 means any schema. The includes
            // load all results and schemas, not only the matching ones.
            IQueryable<CycleTransaction> transactions = db.CycleTransactions
                .Include(ct => ct.Cycle)
                .Include(ct => ct.EvaluationResults)
                .Include(ct => ct.CycleTransactionSchemas)
                .Where
                    (
                        ct =>
                        ct.RunDateTime >= dateFrom && ct.RunDateTime <= dateTo &&
                        ct.EvaluationResults.Any(er => !hasDealerFilters || dealerCodes.Contains(er.Dealer)) &&
                    (schemaIdFilter == 0 ||
                    ct.CycleTransactionSchemas.Any(s => s.SchemaID == schemaIdFilter))
                    );


            return await transactions.ToListAsync();
        }

        public List<object> GetCommissionCycles1(DateTime dateFrom, DateTime dateTo,
            int schemaIdFilter, List<string> dealerCodes, bool hasDealerFilters)
        {
            // The join yields one row per transaction–schema pair, so a transaction with three
            // schemas shows up three times unless schemaIdFilter narrows it to one. Total is that
            // schema row's value, while Count is the number of schemas on the whole transaction.
            var transactions = from cycleTransaction in db.CycleTransactions
                               join cycleTransactionSchemas in db.CycleTransactionSchemas
                               on cycleTransaction.ID equals cycleTransactionSchemas.CycleTransactionID
                               where cycleTransaction.RunDateTime >= dateFrom && cycleTransaction.RunDateTime <= dateTo
                
                               && cycleTransaction.EvaluationResults.Any(er => !hasDealerFilters || dealerCodes.Contains(er.Dealer))&& (schemaIdFilter==0||cycleTransactionSchemas.SchemaID==schemaIdFilter)
                               select new
                               {
                                   cycleTransaction.ID,
                                   cycleTransaction.RunDateTime,
                                   Name=cycleTransaction.Cycle.Name,
                                   cycleTransactionSchemas.Total,
                                   Count=cycleTransaction.CycleTransactionSchemas.Count
                       
                               };


            return transactions.ToList<object>();
        }
        public async Task<List<CycleTransaction>> GetCycleTransactionsIncludeCycle(DateTime RunDateTime, bool isDealerCodeEmpty, string dealerCode)
        {
            // Takes every run at or before RunDateTime; when isDealerCodeEmpty is true, any run
            // with at least one evaluation result qualifies.
            IQueryable<CycleTransaction> transactions = db.CycleTransactions
                                            .Include(x => x.Cycle)
                                            .Where(p => p.RunDateTime <= RunDateTime && p.EvaluationResults.Any(er => isDealerCodeEmpty || er.Dealer == dealerCode));
            return await transactions.ToListAsync();
        }
    }
}

/*
 * Queries evaluation results for one cycle transaction or one reporting window. One query returns
 * per-schema totals. The other two load results together with related data for schema or
 * commission reports. All of them read through the context it keeps beside the BaseRepository.
 */
using Microsoft.EntityFrameworkCore;

using Microsoft.Extensions.Logging;

using EVBERO.CommissionEngine.Domain.OT;

using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using System;

using System.Collections.Generic;

using System.Linq;


using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class EvaluationResultRepository : BaseRepository<EvaluationResult>, IEvaluationResultRepository
    {
        #region Public Constructors

        private readonly CommissionContext db;

        public EvaluationResultRepository(CommissionContext Db, ILogger<EvaluationResultRepository> log) : base(Db, log)
        {
            this.db = Db;
        }
        #endregion Public Constructors

        /// <summary>
        /// Summarises one cycle transaction's results by schema. For example, amounts 10 and 15
        /// under schema 1 plus 4 under schema 2 give (1, total 25, 2 elements) and (2, 4, 1). A
        /// transaction with no results yields an empty list.
        /// </summary>
        public List<CycleTransactionSchema> evalResultsSchemas(long commissionCycleTransactionID)
        {
            return db.EvaluationResults.Where(er => er.CycleTransactionID == commissionCycleTransactionID).GroupBy(er => er.SchemaID).Select(erSch => new CycleTransactionSchema
            {
                SchemaID = erSch.Key,
                Total = erSch.Sum(em => em.Amount),
                NumberOfElements = erSch.Count()
            }).ToList();
        }
     
        public async Task<List<EvaluationResult>> getEvaluationResultsInclude(long commissionCycleTransactionId, long schemaId, bool isDealerCodeEmpty, string dealerCode)
        {
            // Eagerly loads the chain MasterDatum, EarningCommissionData, Schema, Cycle. When
            // isDealerCodeEmpty is true the dealer test is skipped whatever dealerCode holds.
            // Otherwise Dealer must equal dealerCode exactly. The flag comes from the caller and
            // is not derived from dealerCode here.
            IQueryable<EvaluationResult> result = db.EvaluationResults.Include(x => x.MasterDatum).
               ThenInclude(x => x.EarningCommissionData).ThenInclude(x => x.Schema).ThenInclude(x => x.Cycle).
               Where(er => er.CycleTransactionID == commissionCycleTransactionId &&
                           er.SchemaID == schemaId && (isDealerCodeEmpty || er.Dealer == dealerCode));
            return await result.ToListAsync();
        }

        public async Task<List<EvaluationResult>> GetCommissionReport(DateTime dateform, DateTime dateto, string channelMemberCode)
        {
            // Include(MasterDatum) is repeated because each ThenInclude continues only the branch
            // just opened. Restarting from the root loads all four history navigations. The date
            // window includes both ends. A null or empty channelMemberCode returns every dealer.
            IQueryable<EvaluationResult> result = db.EvaluationResults
                .Include(x => x.MasterDatum)
                .ThenInclude(x => x.HbborderHistory)

                .Include(x => x.MasterDatum)
                .ThenInclude(x => x.PrepaidHistory)

                .Include(x => x.MasterDatum)
                .ThenInclude(x => x.PostpaidHistory)

                .Include(x => x.MasterDatum)
                .ThenInclude(x => x.UpgradeHistory)

                .Include(x => x.CycleTransaction)
                .Where(x => (x.CreationDate >= dateform && x.CreationDate <= dateto) &&
                (String.IsNullOrEmpty(channelMemberCode) || x.Dealer == channelMemberCode));

            return await result.ToListAsync();

        }



    }
}

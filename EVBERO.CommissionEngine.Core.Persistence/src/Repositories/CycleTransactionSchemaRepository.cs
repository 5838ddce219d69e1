/*
 * Reads CycleTransactionSchema rows through the CommissionContext, which the constructor keeps in
 * its own field besides passing it to the base repository. It offers three reads: a single row by
 * cycle transaction and schema, the whole table, or an async filtered list with related schema
 * data loaded.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class CycleTransactionSchemaRepository : BaseRepository<CycleTransactionSchema>, ICycleTransactionSchemaRepository
    {
        private readonly CommissionContext db;

        public CycleTransactionSchemaRepository(CommissionContext Db, Microsoft.Extensions.Logging.ILogger<CycleTransactionSchemaRepository> log) : base(Db, log)
        {
            this.db = Db;



        }

        /// <summary>
        /// Only SchemaID is read from result. Returns null when no row matches, and the first row
        /// when several do.
        /// </summary>
        public CycleTransactionSchema cycleSchema(long commissionCycleTransactionID, CycleTransactionSchema result)
        {
            return db.CycleTransactionSchemas.Where(x => x.CycleTransactionID == commissionCycleTransactionID && x.SchemaID == result.SchemaID).FirstOrDefault();
        }

        public List<CycleTransactionSchema> ListOfCycleTransactionSchema()
        {
            return db.CycleTransactionSchemas.ToList();
        }

        public async Task<List<CycleTransactionSchema>> GetCycleTransactionSchemas(long commissionCycleId, int schemaIdFilter)
        {
            // commissionCycleId is compared with CycleTransactionID. A schemaIdFilter of 0 turns
            // the schema condition off, so 0 returns every schema row of that cycle transaction,
            // while 7 returns only rows with SchemaID 7. Each row comes with its Schema and that
            // schema's CalculationSpecification eagerly loaded.
            var commissionCycleTransactionSchemasQry = db.CycleTransactionSchemas.Include(x => x.Schema)
                .ThenInclude(x => x.CalculationSpecification).Where
                (
                    t => t.CycleTransactionID == commissionCycleId
                && (schemaIdFilter == 0 || t.SchemaID == schemaIdFilter)
                );

            return await commissionCycleTransactionSchemasQry.ToListAsync();
        }
    }
}

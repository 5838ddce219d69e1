/*
 * Reads Schema rows with selected related data, mostly Elements and CalculationSpecification.
 * Nearly every query uses AsNoTracking, so the returned entities are detached: edits to them are
 * not saved by this context's SaveChanges unless they are attached again. The two "scheduled"
 * queries split a cycle's schemas on the same three handler type strings, and GetScheduledElements
 * returns the cycle's schemas with no handler split.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class SchemaRepository : BaseRepository<Schema>, ISchemaRepository
    {

        private readonly CommissionContext db;

        public SchemaRepository(CommissionContext db,
                                 ILogger<SchemaRepository> log)
                                 : base(db, log)
        {

            this.db = db;
        }

        /// <summary>
        /// Returns the cycle's schemas whose handler type is none of the three "Instant" strings.
        /// It is the complement of GetScheduledSchemasOR. It runs synchronously, so it blocks the
        /// calling thread until the query completes.
        /// </summary>
        public List<Schema> GetScheduledSchemas(long cycleID)
        {

            List<Schema> result = db.Schemas.Include(s => s.Elements)
                                            .Include(s => s.CalculationSpecification).AsNoTracking()
                                            .Where(schema => schema.CycleID == cycleID &&
                                                          (schema.CalculationSpecification.SchemaHandlerType != "InstantActivation" &&schema.CalculationSpecification.SchemaHandlerType !="InstantProductSelling" &&  schema.CalculationSpecification.SchemaHandlerType!= "InstantDealer")).ToList();


            return result;
        }

        /// <summary>
        /// Applies the same includes as GetScheduledSchemas but only filters by cycle. Schemas of
        /// every handler type are returned.
        /// </summary>
        public List<Schema> GetScheduledElements(long cycleID)
        {

            List<Schema> result = db.Schemas.Include(s => s.Elements)
                                            .Include(s => s.CalculationSpecification).AsNoTracking()
                                            .Where(schema => schema.CycleID == cycleID).ToList();


            return result;


        }

        /// <summary>
        /// Returns a list rather than a single entity. The list is empty when no schema has this
        /// ID.
        /// </summary>
        public List<Schema> GetSpesificSchemaIdWithCalculationAndElemnt(int scheamID)
        {

            List<Schema> result = db.Schemas.Include(s => s.Elements)
                                            .Include(s => s.CalculationSpecification).AsNoTracking()
                                            .Where(schema => schema.ID == scheamID).ToList();


            return result;
        }

        /// <summary>
        /// Keeps only the cycle's schemas whose handler type equals one of the three "Instant"
        /// strings exactly. These are the same strings that GetScheduledSchemas excludes.
        /// </summary>
        public List<Schema> GetScheduledSchemasOR(long commissionCycleID)
        {

            List<Schema> result = db.Schemas.Include(s => s.Elements)
                                            .Include(s => s.CalculationSpecification).AsNoTracking()
                                            .Where(schema => schema.CycleID == commissionCycleID &&
                                                            (schema.CalculationSpecification.SchemaHandlerType == "InstantActivation" || schema.CalculationSpecification.SchemaHandlerType == "InstantProductSelling" ||  schema.CalculationSpecification.SchemaHandlerType == "InstantDealer")).ToList();


            return result;
        }

        //Get Schemas With Canlculation
        public async Task<List<Schema>> GetSchemasInclude(long CycleID)
        {
            // Adds DealerSuspensions to the usual Elements and CalculationSpecification includes,
            // for every schema in the cycle.
            var schemasList = await db.Schemas.Include(s => s.Elements)
                                            .Include(s => s.CalculationSpecification)
                                            .Include(x => x.DealerSuspensions)
                                            .AsNoTracking()
                                            .Where(schema => schema.CycleID == CycleID)
                                            .ToListAsync();
            return schemasList;
        }

        public async Task<Schema> GetSchemasIncludeBySchemaID(long SchemaID)
        {
            // Each element also gets its NotificationMessage loaded, and that message's
            // NotificationMessageTexts, through the ThenInclude chain.
            var schemasList = await db.Schemas.Include(s => s.Elements)
                                              .ThenInclude(n => n.NotificationMessage)
                                              .ThenInclude(n => n.NotificationMessageTexts)
                                              .Include(s => s.CalculationSpecification)
                                              .Include(x => x.DealerSuspensions)
                                              .AsNoTracking()
                                              .Where(schema => schema.ID == SchemaID)
                                              .ToListAsync();
            // First throws InvalidOperationException when no schema has this ID. This differs from
            // GetSchemaIncludeSchemaHandlerType, which returns null in that case.
            return schemasList.First();
        }

        public async Task<Schema> GetSchemaIncludeSchemaHandlerType(long schemaId)
        {
            // Loads only the CalculationSpecification. FirstOrDefaultAsync returns null when the
            // ID does not exist.
            var schemaEntity = await db.Schemas.Include(x => x.CalculationSpecification)
                                                .AsNoTracking()
                                                .Where(schema => schema.ID == schemaId)
                                                .FirstOrDefaultAsync();
            return schemaEntity;
        }


        public async Task<List<Schema>> GetAllSchemasIncludeCycles()
        {
            // There is no AsNoTracking here, so the returned schemas and their Cycle entities are
            // tracked by the context, and changes to them are saved by its SaveChanges.
            var schemas = db.Schemas.Include(s => s.Cycle);
            return await schemas.ToListAsync();
        }


    }
}

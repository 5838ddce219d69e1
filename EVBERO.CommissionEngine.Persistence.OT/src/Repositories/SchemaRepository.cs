/*
 * Reads commission schemas with their elements and calculation specification, selected by cycle,
 * by ID or by handler type. GetScheduledSchemas and GetScheduledSchemasOR split a cycle's schemas
 * into two halves: the first excludes the three instant handler types and the second keeps only
 * those. GetScheduledElements returns both halves together. Every query uses AsNoTracking, so the
 * returned entities are detached, and the context will not save changes made to them unless they
 * are reattached.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class SchemaRepository : BaseRepository<EVBERO.CommissionEngine.Domain.OT.Schema>, ISchemaRepository
    {
        private readonly CommissionContext db;
        public SchemaRepository(CommissionContext db, ILogger<SchemaRepository> log)
        : base(db, log)
        {
            this.db = db;
        }
         
         
        /// <summary>
        /// Leaves out schemas whose handler type is InstantActivation, InstantProductSelling or
        /// InstantDealer. Any other handler type in the cycle is returned.
        /// </summary>
        public List<Domain.OT.Schema> GetScheduledSchemas(long cycleID)
        { 
            var x = db.Schemas
                .Include(s => s.Elements)
                .Include(s => s.CalculationSpecification)
                .Where(schema => schema.CycleID == cycleID && (schema.CalculationSpecification.SchemaHandlerType != "InstantActivation" && schema.CalculationSpecification.SchemaHandlerType != "InstantProductSelling" && schema.CalculationSpecification.SchemaHandlerType != "InstantDealer"))
                .AsNoTracking()
                .ToList();
            return x;
        }
        /// <summary>
        /// Returns every schema in the cycle with its elements and specification, applying no
        /// handler-type filter. It therefore covers the union of the two handler-type queries.
        /// </summary>
        public List<Domain.OT.Schema> GetScheduledElements(long cycleID)
        {
            var x = db.Schemas
                .Include(s => s.Elements)
                .Include(s => s.CalculationSpecification)
            .Where(schema => schema.CycleID == cycleID)
            .AsNoTracking()
            .ToList();

            return x;
        }
        /// <summary>
        /// Matches on schema ID and returns the result as a list. An ID that matches nothing gives
        /// an empty list, not null.
        /// </summary>
        public List<Domain.OT.Schema> GetSpesificSchemaIdWithCalculationAndElemnt(int scheamID)
        {
            return db.Schemas
           .Include(s => s.Elements)
           .Include(s => s.CalculationSpecification)
           .Where(schema => schema.ID == scheamID)
           .AsNoTracking()
           .ToList();
        }

        /// <summary>
        /// Complement of GetScheduledSchemas for the same cycle: only the three instant handler
        /// types are kept.
        /// </summary>
        public List<Domain.OT.Schema> GetScheduledSchemasOR(long commissionCycleID)
        {
            return db.Schemas
                .Include(s => s.Elements)
                .Include(s => s.CalculationSpecification)
                .Where(schema => schema.CycleID == commissionCycleID && (schema.CalculationSpecification.SchemaHandlerType == "InstantActivation" || schema.CalculationSpecification.SchemaHandlerType == "InstantProductSelling" || schema.CalculationSpecification.SchemaHandlerType == "InstantDealer"))
                .AsNoTracking()
                .ToList();
        }

        /// <summary>
        /// Adds dealer suspensions to the usual elements and specification includes, so each schema
        /// in the cycle arrives with all three relations from a single async load.
        /// </summary>
        public async Task<List<EVBERO.CommissionEngine.Domain.OT.Schema>> GetSchemasInclude(long CycleID)
        {
            var schemasList = await
            db.Schemas
                .Include(s => s.Elements)
                .Include(s => s.CalculationSpecification)
                .Include(x => x.DealerSuspensions)
                .Where(schema => schema.CycleID == CycleID)
                .AsNoTracking()
                .ToListAsync();
            return schemasList;
        }

        /// <summary>
        /// Loads the deepest graph in this repository: each element's notification message and that
        /// message's texts, plus the specification and the dealer suspensions.
        /// </summary>
        public async Task<Domain.OT.Schema> GetSchemasIncludeBySchemaID(long SchemaID)
        {
            var schemasList = await
            db.Schemas
                .Include(s => s.Elements)
                .ThenInclude(n=>n.NotificationMessage)
                .ThenInclude(n=>n.NotificationMessageTexts)
                .Include(s => s.CalculationSpecification)
                .Include(x => x.DealerSuspensions)
                .Where(schema =>schema.ID== SchemaID)
                .AsNoTracking()
                .ToListAsync();
            // First throws InvalidOperationException when no schema has this ID.
            // GetSchemaIncludeSchemaHandlerType returns null in that case instead.
            return schemasList.First();
        }


        /// <summary>
        /// Includes only the calculation specification, enough to read the handler type. It returns
        /// null when the ID matches no schema.
        /// </summary>
        public async Task<Domain.OT.Schema> GetSchemaIncludeSchemaHandlerType(long schemaId)
        {
            var schemaEntity = await db.Schemas
                .Include(x => x.CalculationSpecification)
                .Where(schema => schema.ID == schemaId)
                .AsNoTracking()
                .FirstOrDefaultAsync(); ;
            return schemaEntity;


        }

    }
}

/*
 * Declares the repository contract for Schema entities. It adds four synchronous list queries and
 * four awaited queries, each returning either a Schema list or one Schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface ISchemaRepository : IAsyncRepository<Schema>
    {
        List<Schema> GetScheduledSchemas(long cycleID);
        List<Schema> GetScheduledElements(long cycleID);
        /// <summary>
        /// Takes an int where the other lookups take long, so a long id needs an explicit cast
        /// here.
        /// </summary>
        List<Schema> GetSpesificSchemaIdWithCalculationAndElemnt(int scheamID);
        List<Schema> GetScheduledSchemasOR(long commissionCycleID);
        Task<List<Schema>> GetSchemasInclude(long CycleID);
        Task<Schema> GetSchemasIncludeBySchemaID(long SchemaID);
        Task<Schema> GetSchemaIncludeSchemaHandlerType(long schemaId);
        Task<List<Schema>> GetAllSchemasIncludeCycles();
    }
}

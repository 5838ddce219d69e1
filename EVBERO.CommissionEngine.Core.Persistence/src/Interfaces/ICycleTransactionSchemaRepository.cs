/*
 * Adds to the CycleTransactionSchema repository a lookup that takes a transaction ID and an
 * existing object, a full list, and an async list filtered by commission cycle ID and schema ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface ICycleTransactionSchemaRepository : IAsyncRepository<CycleTransactionSchema>
    {
        CycleTransactionSchema cycleSchema(long commissionCycleTransactionID, CycleTransactionSchema result);
        List<CycleTransactionSchema> ListOfCycleTransactionSchema();
        Task<List<CycleTransactionSchema>> GetCycleTransactionSchemas(long commissionCycleId, int schemaIdFilter);
    }
}

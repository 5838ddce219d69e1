/*
 * Extends the CycleTransaction repository with mostly synchronous lookups: a cycle-executed check
 * for a cut-off time and cycle ID, single transactions by ID (one with a period start, one with
 * schemas and calculation specification), and commission cycle lists for a date range filtered by
 * schema ID and dealer codes, offered both as typed async results and as plain objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface ICycleTransactionRepository : IAsyncRepository<CycleTransaction>
    {
        bool IsCycleExecuted(DateTime cuttOffDateTime,long cycleId);
        CycleTransaction cycleTransactionObj(long id,DateTime? PeriodStartDate);
        CycleTransaction cycleRunDateTimeisToday(long id);
        CycleTransaction SingleCycle1(long id);
        CycleTransaction SingleCycle(long id);
        CycleTransaction GetCycleTransactionIncudeSchemasAndCalculationSpecificationById(long cycleTransactionID);
        Task<List<CycleTransaction>> GetCommissionCycles(DateTime dateFrom, DateTime dateTo, int schemaIdFilter, List<string> dealerCodes, bool hasDealerFilters);
        List<object> GetCommissionCycles1(DateTime dateFrom, DateTime dateTo, int schemaIdFilter, List<string> dealerCodes, bool hasDealerFilters);
        Task<List<CycleTransaction>> GetCycleTransactionsIncludeCycle(DateTime RunDateTime, bool isDealerCodeEmpty, string dealerCode);
    }
}

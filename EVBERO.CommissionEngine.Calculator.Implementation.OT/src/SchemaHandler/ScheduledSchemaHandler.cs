/*
 * Defines the scheduled handler contract: subclasses implement one asynchronous ProcessCommission
 * that evaluates a cycle and date range against a supplied list of valid channels.
 */
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public abstract class ScheduledSchemaHandler : CommissionSchemaHandler
    {
        public abstract Task<List<Domain.OT.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork, List<RequesterDto> validChannels);
    }
}

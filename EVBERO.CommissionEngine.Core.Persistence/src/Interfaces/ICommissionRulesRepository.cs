/*
 * Generic CommissionRules repository plus one async query that returns a list of RuleBuilderDto
 * objects from the data contract layer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface ICommissionRulesRepository : IAsyncRepository<CommissionRules>
    {
        Task<List<RuleBuilderDto>> GetCommissionRuleBulders();
    }
}

/*
 * Reads commission rule metadata from the database and shapes it into a nested list: commission
 * info types, each holding its visible rules, and each rule holding the operations allowed for its
 * data type. The repository builds on a generic base repository but keeps its own typed context
 * reference so one query can reach several related tables. The single query method joins, groups
 * and projects in that order, then materializes the result.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Common.DataContract;
using System.Linq.Expressions;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class CommissionRulesRepository : BaseRepository<CommissionRules>, ICommissionRulesRepository
    {
        /// <summary>
        /// Holds commission engine db context object
        /// </summary>
        private readonly CommissionContext db;

        /// <summary>
        /// The same context instance goes to the base repository and is also kept here for queries
        /// beyond the CommissionRules entity set.
        /// </summary>
        public CommissionRulesRepository(CommissionContext db, ILogger<CommissionRulesRepository> log) : base(db, log)
        {
            this.db = db;
        }

        /// <summary>
        /// Returns a fully materialized list; an empty list results when no visible rule links to
        /// an existing info type.
        /// </summary>
        public async Task<List<RuleBuilderDto>> GetCommissionRuleBulders()
        {
            // An inner join, so info types with no visible rule and rules whose
            // RefCommissionInfoTypesId matches no info type are both left out; hidden rules are
            // filtered before the join.
            var ruleBuilderJoin = db.CommissionInfoTypes.Join(db.CommissionRules.Where(w => w.IsVisible == true),
                commissionInfoType => commissionInfoType.ID,
                commissionRule => commissionRule.RefCommissionInfoTypesId,
                (commissionInfoType, commissionRule) => new
                {
                    commissionInfoType,
                    commissionRule
                });

            // Grouping by ID and Description gives one RuleBuilderDto per info type; for example,
            // info type 3 with two visible rules yields Id 3 holding two CommissionRulesDtos. Each
            // rule's operations come from the link table filtered on the rule's RefDataTypeId,
            // joined to CommissionRulesOperations, so rules sharing a data type get the same
            // operation list.
            return ruleBuilderJoin.
                GroupBy(joinResult => new
                {
                    ID = joinResult.commissionInfoType.ID,
                    Description = joinResult.commissionInfoType.Description,
                },
                (key, group) => new RuleBuilderDto()
                {
                    Id = (int)key.ID,
                    Description = key.Description,
                    CommissionRulesDtos = group.Select(commissionRule => new CommissionRulesDto()
                    {
                        RulesId = commissionRule.commissionRule.ID,
                        FiledName = commissionRule.commissionRule.FiledName,
                        RulesDisplayName = commissionRule.commissionRule.DisplayName,
                        DataTypeId = commissionRule.commissionRule.RefDataTypeId,
                        IsCondition = commissionRule.commissionRule.IsCondition,
                        CommissionRulesOperationsDtos = db.CommissionRulesOperationsDataType.Where(operationType => operationType.RefCommissionRulesDataTypeId == commissionRule.commissionRule.RefDataTypeId).Join(
                                                        db.CommissionRulesOperations,
                                                        joinResult => joinResult.RefCRulesOperationsId,
                                                        commissionRulesOperations => commissionRulesOperations.ID,
                                                        (joinResult, commissionRulesOperations) => new { joinResult, commissionRulesOperations }
                                                        ).Select(operationType => new CommissionRulesOperationDtos()
                                                        {
                                                            ID = operationType.commissionRulesOperations.ID,
                                                            OperationsCode = operationType.commissionRulesOperations.OperationsCode,
                                                            OperationsDescription = operationType.commissionRulesOperations.OperationsDescription
                                                        }).ToList()
                    }).ToList()
                })
                .ToList();
        }
    }
}

/*
 * Rule-builder metadata: a RuleBuilderDto groups CommissionRulesDto field entries, and each field
 * lists the CommissionRulesOperationDtos allowed on it. BuilderRuleCondition and BuilderAction
 * hold these objects directly as their chosen fields and operations.
 */
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class RuleBuilderDto
    {
        public Int32 Id { get; set; }
        public string Description { get; set; }
        public Int32 DataTypeId { get; set; }
        public virtual ICollection<CommissionRulesDto> CommissionRulesDtos { get; set; }
    }

    public class CommissionRulesDto
    {
        public Int64 RulesId { get; set; }
        public string RulesDisplayName { get; set; }
        public string FiledName { get; set; }
        public Int32 DataTypeId { get; set; }
        /// <summary>
        /// An Int32, not a bool, so callers compare it with a number.
        /// </summary>
        public Int32 IsCondition { get; set; }

        public virtual ICollection<CommissionRulesOperationDtos> CommissionRulesOperationsDtos { get; set; }
    }

    public class CommissionRulesOperationDtos
    {
        public Int64 ID { get; set; }
        public string OperationsDescription { get; set; }
        public string OperationsCode { get; set; } 

    }
}

/*
 * Evaluates one commission element against one data record. The rule set runs over
 * CommissionElementData and sets its IsEligible flag and may set a custom weight. An eligible
 * record that has not already been rewarded becomes an EvaluationResult with a capped amount and a
 * status. Duplicates are checked against context.EvaluationResults by data ID and element ID, and
 * also by ReferenceID when multi-evaluation is on. EvaluateRules only returns the result; it
 * reaches the context, and so the duplicate check, only through an AddEvaluationResult call.
 */
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Workflow.Activities.Rules;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.Core.Domain;


namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic
{
    public class CommissionElementHandler : CommissionElement
    {
        private readonly CommissionContext context;
        /// <summary>
        /// Parsed once from a comma-separated string into schema IDs. SkipApproval approves results
        /// whose SchemaID appears in it.
        /// </summary>
        private static readonly List<long> ApprovalSkipSchemas = "-1".Split(',').Select(long.Parse).ToList();
        /// <summary>
        /// False unless EvaluateRulesForInstantHandler copies AllowMultiEvaluation into it. Once
        /// set, it stays set for later EvaluateRules calls on the same instance.
        /// </summary>
        private bool CanElementHasMultiEvaluation = false;

        public CommissionElementHandler(CommissionContext Context)
        {
            context = Context;
        }
        public CommissionSchemaHandler Schema { get; set; }

        public BaseCommissionData CommissionElementData { get; set; }

        public RuleValidation Validation { get; set; }
        public RuleSet RuleSet { get; set; }
        public long? NotificationMessageId { get; set; }
        public List<NotificationMessages> NotificationMessage { get; set; }

        // The rule set is read from Rules by Converters when the handler is built; nothing is left to load.
        public void LoadRules()
        {
        }
        /// <summary>
        /// When set and multi-evaluation is off, IsEvaluated always reports false, so the same
        /// record can yield a result again.
        /// </summary>
        protected bool IsTrail { get; set; }
        public void SetTrial(bool _isTrail)
        {
            IsTrail = _isTrail;
        }

        public Result EvaluateRulesForInstantHandler(long commCycleTransactionID, IUnitOfWork unitOfWork, out EvaluationResult evaluationResult)
        {
            // Multi-evaluation is taken from the element before evaluating, so instant requests
            // can reward one record once per ReferenceID.
            CanElementHasMultiEvaluation = AllowMultiEvaluation;
            return EvaluateRules(commCycleTransactionID, unitOfWork, out evaluationResult, false);
        }


        public Result EvaluateRules(long commCycleTransactionID, IUnitOfWork unitOfWork, out EvaluationResult evaluationResult, bool isTrial = false)
        {
            // Eligibility and custom weight are reset before the rules run, so values left by an
            // earlier evaluation of the same data object cannot leak into this one.
            CommissionElementData.IsEligible = false;
            evaluationResult = null;
            CommissionElementData.CustomWeight = 0;
            RuleExecution execution = new RuleExecution(Validation, CommissionElementData);
            RuleSet.Execute(execution);

            if (CommissionElementData.IsEligible)
            {
                // A trial run skips the duplicate check. Otherwise an eligible record already in
                // the context returns ALREADY_EXISITS with a null result. An ineligible record
                // returns NOT_PASSED, also with a null result.
                if (isTrial || !IsEvaluated(context))
                {
                    evaluationResult = GetEvaluationResult(commCycleTransactionID, unitOfWork);
                    return Result.PASSED;
                }
                else
                    return Result.ALREADY_EXISITS;
            }

            return Result.NOT_PASSED;
        }


        public bool IsEvaluated(CommissionContext context)
        {
            if (CanElementHasMultiEvaluation)
            {
                // The data object's runtime type must expose a Guid property named ReferenceID.
                // Without one, GetProperty returns null and the call throws. The multi-evaluation
                // check comes before the trial check, so IsTrail has no effect here when
                // multi-evaluation is on.
                var referenceID = (Guid)CommissionElementData.GetType().GetProperty("ReferenceID").GetValue(CommissionElementData);

                return context.EvaluationResults.Any(er => er.MasterDatumID == CommissionElementData.ID && er.ElementID == ID && er.ReferenceId == referenceID);
            }
            else if (IsTrail)
            {
                return false;
            }

            return context.EvaluationResults.Any(er => er.MasterDatumID == CommissionElementData.ID && er.ElementID == ID);
        }

        private void AddEvaluationResult(int commissionCycleTransaction, IUnitOfWork unitOfWork)
        {
            // Builds and stores the result in the context straight away. The amount is the custom
            // weight, or Weight when that is zero, with no MaxWeight cap, and SkipApproval is not
            // applied.
            EvaluationResult evaluationResult = new EvaluationResult
            {
                MasterDatumID = CommissionElementData.ID,
                CreationDate = DateTime.Now,
                ElementID = this.ID,
                StatusID = CommissionElementData.IsComissionMeritedSuspended ? (long)Common.DataContract.StatusEnum.SUSPENDED : (long)Common.DataContract.StatusEnum.UNAPPROVED,
                Amount = CommissionElementData.CustomWeight == 0 ? Weight : CommissionElementData.CustomWeight,
                Dealer = CommissionElementData.ComissionMerited,
                CycleTransactionID = commissionCycleTransaction,
                SchemaID = SchemaID
            };
            if (CanElementHasMultiEvaluation)
            {
                evaluationResult.ReferenceId = (Guid)CommissionElementData.GetType().GetProperty("ReferenceID").GetValue(CommissionElementData);
            }

            context.EvaluationResults.Add(evaluationResult);
        }

        public void AddEvaluationResult(int commissionCycleTransaction, IUnitOfWork unitOfWork, List<EvaluationResult> evaluationResult)
        {
            // Adds each given result to the context, so later IsEvaluated calls in the same
            // context see them as already rewarded.
            evaluationResult.ForEach(item => context.EvaluationResults.Add(item));
        }
        private EvaluationResult GetEvaluationResult(long commissionCycleTransaction, IUnitOfWork unitOfWork)
        {
            // A custom weight of 0 means none was set, so Weight is used. A positive MaxWeight
            // caps the amount: Weight 50 with MaxWeight 40 gives 40. A MaxWeight of 0 or less
            // leaves the amount uncapped.
            double weight = CommissionElementData.CustomWeight == 0 ? Weight : CommissionElementData.CustomWeight;
            double maxWeight = Convert.ToDouble(MaxWeight);
            if (maxWeight > 0)
            {
                weight = weight >= maxWeight ? maxWeight : weight;
            }

            EvaluationResult evaluationResult = new EvaluationResult
            {
                MasterDatumID = CommissionElementData.ID,
                CreationDate = DateTime.Now,
                ElementID = this.ID,
                StatusID = CommissionElementData.IsComissionMeritedSuspended ? (long)Common.DataContract.StatusEnum.SUSPENDED : (long)Common.DataContract.StatusEnum.UNAPPROVED,
                Amount = weight,
                Dealer = CommissionElementData.ComissionMerited,
                CycleTransactionID = commissionCycleTransaction,
                SchemaID = SchemaID
            };
            if (CanElementHasMultiEvaluation)
            {
                evaluationResult.ReferenceId = (Guid)CommissionElementData.GetType().GetProperty("ReferenceID").GetValue(CommissionElementData);
            }

            SkipApproval(evaluationResult);

            return evaluationResult;
        }

        private void SkipApproval(EvaluationResult evaluationResult)
        {
            // An approved status replaces either earlier status, including SUSPENDED, and the
            // update is stamped with the current time and "System".
            if (ApprovalSkipSchemas.Contains(SchemaID))
            {
                evaluationResult.StatusID = (long)Common.DataContract.StatusEnum.APPROVED;
                evaluationResult.UpdateDate = DateTime.Now;
                evaluationResult.UpdatedBy = "System";
            }
        }
    }
}

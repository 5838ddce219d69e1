/*
 * Runs a commission cycle. It fills in a missing last run date and asks the supplied handler
 * whether the cycle is due. If it is, it records a cycle transaction, lets the handler process the
 * data window, then closes the transaction with schema rows and advances the cycle's stored last
 * run date. StartCommissionCycle must run before the handler and EndCommissionCycle after it,
 * because the evaluation results read at the end are looked up by the transaction ID created at
 * the start. ProcessRealTime computes the same dates and eligibility but only logs them.
 */
#region References
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using System;
using System.Collections.Generic;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using System.Threading.Tasks;
using EVBERO.Utilities;
using System.Linq;
using EVBERO.CommissionEngine.DummyData;
#endregion

namespace EVBERO.CommissionEngine.BusinessLogic.CalculatorManager
{
    public class CommissionCycleManager
    {
        /// <summary>
        /// Every method reads and writes through this one unit of work. StartCommissionCycle and
        /// EndCommissionCycle commit their changes with CompleteAsync.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        public CommissionCycleManager(IUnitOfWork UnitOfWork)
        {
            unitOfWork = UnitOfWork;
        }

        public async Task Process(CommissionCycleView commCycle, ICommissionCycleHandler objCommissionHandler, List<RequesterDto>? validChannels)
        {
            // if last run date is not configured take it from the environment, otherwise go back twenty years
            if (commCycle.LastRunDate == null || commCycle.LastRunDate == DateTime.MinValue)
            {
                // The environment variable is used only when it is set and parses as a date.
                // Otherwise, for example when it is unset, the cycle is treated as last run twenty
                // years before now, so the data window below covers that whole span.
                string lastRunConfiguredEnvVal = Environment.GetEnvironmentVariable("LastRunDate");
                DateTime lastRunDate = DateTime.Now;
                if (!(string.IsNullOrEmpty(lastRunConfiguredEnvVal)) && DateTime.TryParse(lastRunConfiguredEnvVal, out lastRunDate))
                {
                    commCycle.LastRunDate = lastRunDate;
                }
                else
                {
                    commCycle.LastRunDate = DateTime.Now.AddYears(-20);
                }
            }

            DateTime operationalDate = commCycle.LastRunDate.Value;
            // A date is combined with a time of day. For example, a last run at midnight with an
            // ExecutionTime of 02:00 gives 02:00 on that day, which is what eligibility is judged
            // against.
            DateTime transactionCuttOffDateTime = operationalDate + commCycle.CuttOffTime;
            DateTime transactionExecutionDateTime = operationalDate + commCycle.ExecutionTime;

            // The data window runs from the last run date up to the moment of this call.
            DateTime commissionDataCycleStartDate = operationalDate;
            DateTime commissionDataCycleEndDate = DateTime.Now;

            bool processExecutedCycle = false;

            // The handler can set this through its out parameter, so the stored date may be
            // advanced even when the cycle is not run.
            bool updateLastRunDate = false;

            // check for executed commission
            bool isEligibleForRun = objCommissionHandler.IsEligibleForRun(transactionExecutionDateTime, commCycle, processExecutedCycle, out updateLastRunDate);

            // The decision and the window are logged before anything runs, whether or not the
            // cycle is eligible.
            await unitOfWork.Logs.LogToDb(nameof(CommissionCycleManager), LogType.CommissionCycleManager,
                $"Cycle:{commCycle.Name},isEligibleForRun:{isEligibleForRun},commissionDataCycleStartDate:{commissionDataCycleStartDate},commissionDataCycleEndDate:{commissionDataCycleEndDate}", "");

            if (isEligibleForRun)
            {
                // create commissioncycletransaction
                long commCycleTransactionID = await StartCommissionCycle(commCycle, DateTime.Now);

                // The transaction ID is passed on so that work done for this run can be tied to
                // the transaction that EndCommissionCycle closes.
                await objCommissionHandler.Process(commCycle.ID, commCycleTransactionID, commissionDataCycleStartDate, commissionDataCycleEndDate, validChannels);

                // mark commission cycle as completed
                await EndCommissionCycle(commCycleTransactionID);
                // A completed run always advances the last run date, whatever the handler returned
                // through the out parameter.
                updateLastRunDate = true;
            }
            if (updateLastRunDate)
            {
                // The next run date is computed from the stored entity's LastRunDate, or the
                // default date if that is null, not from the view. The view is then updated to
                // match, so the caller sees the new date. If the cycle is not found, nothing
                // changes.
                Cycle comm_Cycle = await this.unitOfWork.Cycles.GetByIdAsync(commCycle.ID);
                if (comm_Cycle != null)
                {
                    comm_Cycle.LastRunDate = objCommissionHandler.GetCommissionNextRunDate(commCycle, comm_Cycle.LastRunDate.GetValueOrDefault());
                    commCycle.LastRunDate = comm_Cycle.LastRunDate.Value;
                    await this.unitOfWork.Cycles.UpdateAsync(comm_Cycle);
                }
            }
        }

        public async Task ProcessRealTime(RealTimeCalculationData data, CommissionCycleView commCycle, ICommissionCycleHandler objCommissionHandler)
        {
            // if last run date is not configured take from web configuration
            if (commCycle.LastRunDate == null || commCycle.LastRunDate == DateTime.MinValue)
            {
                // Unlike Process, this path reads application settings and has no fallback. A
                // missing or unparseable setting throws here.
                commCycle.LastRunDate = DateTime.Parse(System.Configuration.ConfigurationManager.AppSettings["LastRunDate"].ToString());
            }

            DateTime operationalDate = commCycle.LastRunDate.Value;
            DateTime transactionCuttOffDateTime = operationalDate + commCycle.CuttOffTime;
            DateTime transactionExecutionDateTime = operationalDate + commCycle.ExecutionTime;

            // The window comes from the handler and is based on the cutoff time, whereas Process
            // uses last run date to now.
            DateTime commissionDataCycleStartDate = objCommissionHandler.GetCommissionDataCycleStartDate(commCycle, transactionCuttOffDateTime);
            DateTime commissionDataCycleEndDate = objCommissionHandler.GetCommissionDataCycleEndDate(commCycle, transactionCuttOffDateTime, commissionDataCycleStartDate);

            bool processExecutedCycle = false;

            bool updateLastRunDate = false;

            // check for executed commission
            bool isEligibleForRun = objCommissionHandler.IsEligibleForRun(transactionExecutionDateTime, commCycle, processExecutedCycle, out updateLastRunDate);

            // Nothing else happens in this path: no transaction is created and the last run date
            // is not updated.
            await unitOfWork.Logs.LogToDb(nameof(CommissionCycleManager), LogType.CommissionCycleManager,
                $"Cycle:{commCycle.Name},isEligibleForRun:{isEligibleForRun},commissionDataCycleStartDate:{commissionDataCycleStartDate},commissionDataCycleEndDate:{commissionDataCycleEndDate}", "");
        }

        /// <summary>
        /// START - creating commissioncycletransaction
        /// </summary>
        /// <param name="commCycle"></param>
        /// <param name="executionDateTime"></param>
        /// <returns>commissionCycleTransactionID</returns>
        public async Task<long> StartCommissionCycle(CommissionCycleView commCycle, DateTime executionDateTime)
        {
            // A placeholder end date and IsCompleted set to false mark the transaction as open
            // until EndCommissionCycle closes it.
            var commissionCycleTransaction = new CycleTransaction
            {
                CycleID = commCycle.ID,
                RunDateTime = executionDateTime,
                StartDate = DateTime.Now,
                EndDate = DateUtils.MinDate,
                IsCompleted = false
            };

            await unitOfWork.CycleTransactions.AddAsync(commissionCycleTransaction);
            // The row is saved before its ID is read and returned, so it exists before the handler
            // runs.
            await unitOfWork.CompleteAsync();

            return commissionCycleTransaction.ID;
        }

        /// <summary>
        /// END - Update commissioncycletransaction to completed
        /// </summary>
        /// <param name="commissionCycleTransactionID"></param>
        /// <returns>True - if completion updated successfully</returns>
        public async Task<bool> EndCommissionCycle(long commissionCycleTransactionID)
        {
            // If either the transaction or the schema list is null, false is returned and nothing
            // is added or saved.
            CycleTransaction commCycleTransaction = unitOfWork.CycleTransactions.SingleCycle1(commissionCycleTransactionID);

            List<CycleTransactionSchema> evalResultsSchemas = unitOfWork.EvaluationResults.evalResultsSchemas(commissionCycleTransactionID);

            if (commCycleTransaction == null || evalResultsSchemas == null)
            {
                return false;
            }

            var transactionSchemas = new List<CycleTransactionSchema>();
            // One new transaction schema row is added for each returned item, copying its schema,
            // count and total. An empty list adds no rows but still marks the transaction
            // complete.
            foreach (var result in evalResultsSchemas)
            {
                var commCycleTransaction_Schema = new CycleTransactionSchema()
                {
                    CycleTransactionID = commissionCycleTransactionID,
                    SchemaID = result.SchemaID,

                    NumberOfElements = result.NumberOfElements,
                    Total = result.Total,
                };

                await unitOfWork.CycleTransactionSchemas.AddAsync(commCycleTransaction_Schema);
                transactionSchemas.Add(commCycleTransaction_Schema);
            }

            commCycleTransaction.EndDate = DateTime.Now;
            commCycleTransaction.IsCompleted = true;

            // The schema rows, the completion flag and the result links are all saved by the
            // single CompleteAsync that follows.
            await NameResults(unitOfWork, commCycleTransaction, transactionSchemas);
            await unitOfWork.CompleteAsync();
            return true;
        }

        /// <summary>
        /// The transaction's results carry their cycle, their cycle transaction (also as CycleTransactionsId) and the schema transaction row
        /// of their schema, the names the backend lists, approves and pays them by.
        /// </summary>
        public static async Task NameResults(IUnitOfWork unitOfWork, CycleTransaction commCycleTransaction, List<CycleTransactionSchema> transactionSchemas)
        {
            // Each result of this transaction gets its cycle, its transaction and the matching
            // schema row set. First throws if a result's SchemaID has no row in
            // transactionSchemas.
            foreach (var evaluation in await unitOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionID == commCycleTransaction.ID))
            {
                evaluation.CycleID = commCycleTransaction.CycleID;
                evaluation.CycleTransactionsId = commCycleTransaction.ID;
                evaluation.CycleTransactionSchemasId = transactionSchemas.First(s => s.SchemaID == evaluation.SchemaID).ID;
            }
        }

    }
}

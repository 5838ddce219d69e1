/*
 * Holds the repositories and services that the partial class shares, and runs raw SQL against
 * Postgres into a DataTable. It also changes the workflow status of cycle evaluation results.
 * Approval decides through IsParentHeirarchyType whether the cycle's channel member type is a
 * parent in the hierarchy. If it is, parent dealers are paid with PayParentCommission; otherwise
 * PayChildCommission runs for each cycle transaction schema. Rejection and suspension set StatusID
 * on every matching result and save once through CompleteAsync. All of these methods report
 * failure through ResponseResult rather than throwing.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.Utilities;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using ResponseResult = EVBERO.CommissionEngine.Common.DataContract.ResponseResult;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        private List<OrderHistoryDto> _orderHistories;
        private List<PaymentHistoryDto> _paymentHistories;
        private List<UpgradeHistoryDto> _upgradeHistories;
        /// <summary>
        /// All repository access and the CompleteAsync saves go through this one unit of work,
        /// which every method of the partial class shares.
        /// </summary>
        private IUnitOfWork unityOfWork;
        private IInstantCommissionService _instantCommissionService;
        private ILogger _logger;
        public CommissionServiesBackEndAPI(IUnitOfWork unityOfWork, IInstantCommissionService instantCommissionService, ILogger logger)
        {
            this.unityOfWork = unityOfWork;
            _logger = logger;

            _orderHistories = new List<OrderHistoryDto>();
            _paymentHistories = new List<PaymentHistoryDto>();
            _upgradeHistories = new List<UpgradeHistoryDto>();
            _instantCommissionService = instantCommissionService;
        }

        #region Postgres API 

        /// <summary>
        /// Opens a new connection for each call from the CommissionEngineConnectionString
        /// environment variable, fills a DataTable with every returned row, and disposes the
        /// connection. Text without the exact, case-sensitive substring "select * from" runs with
        /// CommandType.StoredProcedure, so it is taken as a procedure name. Each parameter is
        /// copied into the command by name, type and value. The call is synchronous, and exceptions
        /// are rethrown unchanged.
        /// </summary>
        public DataTable ExecuteStoreProcedure(string storeProcedure, List<NpgsqlParameter> parameters)
        {
            DataTable dt = null;
            try
            {
                string conString = System.Environment.GetEnvironmentVariable("CommissionEngineConnectionString");

                using (NpgsqlConnection con = new NpgsqlConnection(conString))
                {
                    con.Open();
                    using (NpgsqlCommand cmd = new NpgsqlCommand())
                    {
                        cmd.CommandText = storeProcedure;
                        cmd.Connection = con;
                        if (storeProcedure.IndexOf("select * from") == -1)
                            cmd.CommandType = CommandType.StoredProcedure;
                        if (parameters != null)
                        {
                            foreach (NpgsqlParameter param in parameters)
                            {
                                cmd.Parameters.AddWithValue(param.ParameterName, param.NpgsqlDbType, param.Value);
                            }
                        }

                        using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
                        {
                            dt = new DataTable();
                            da.Fill(dt);
                            con.Close();
                            return dt;
                        }
                    }
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }
        #endregion

        #region Cycle Evaluation Results
        /// <summary>
        /// Approves all evaluation results of a cycle transaction. The parent path pays the
        /// distinct parent dealer codes in one call. The child path starts from whether any cycle
        /// transaction schemas exist and ANDs in the result of paying each schema's distinct
        /// dealers. Only a null result list is rejected; an empty list still goes on to the payment
        /// step.
        /// </summary>
        public async Task<ResponseResult> ApproveCycleTransaction(long cycleTransactionID, string approvedBy, bool includeNonAchived)
        {
            ResponseResult response = new ResponseResult();

            try
            {
                // Logging happens first, so the attempt is recorded even if a later lookup fails.
                await unityOfWork.Logs.LogToDb(nameof(ApproveCycleTransaction), LogType.INFO, $"Cycle Transaction {cycleTransactionID}", "");

                var results = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionsId == cycleTransactionID);
                if (results is null)
                {
                    throw new Exception("cycle transactions not found");
                }


                var isparent = await IsParentHeirarchyType(cycleTransactionID);
                var res = false;
                if (isparent)
                {
                    var chMembers = results.Select(x => x.ParentDealerCode).Distinct().ToList();

                    res = await PayParentCommission(results, approvedBy, (byte)EncentivizeStatus.APPROVED, chMembers);
                }
                else
                {
                    var transactionSchemas = await unityOfWork.CycleTransactionSchemas.ListAllAsync(x => x.CycleTransactionID == cycleTransactionID);
                    res = transactionSchemas.Any();
                    foreach (var transactionSchema in transactionSchemas.ToList())
                    {
                        var chMembers = results.Where(x => x.CycleTransactionSchemasId == transactionSchema.ID).Select(x => x.Dealer).Distinct().ToList();
                        // The & in &= does not short-circuit and the await runs before it, so
                        // every schema is paid even after one fails. With three schemas where the
                        // second fails, all three are attempted and res ends false.
                        res &= await PayChildCommission(transactionSchema, chMembers);
                    }
                }
                response.IsSuccess = res;
                return response;
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }
        /// <summary>
        /// Loads the cycle of the transaction and returns true when any hierarchy type lists that
        /// cycle's ChannelMemberType as its ParentId.
        /// </summary>
        private async Task<bool> IsParentHeirarchyType(long cycleTransactionID)
        {
            var cycleTransaction = unityOfWork.CycleTransactions.GetById(cycleTransactionID);
            var cycle = unityOfWork.Cycles.GetById(cycleTransaction.CycleID);
            var parentHierarchyTypes = await unityOfWork.HierarchyType.ListAllAsync(x => x.ParentId == cycle.ChannelMemberType);
            var isDistributor = parentHierarchyTypes.Any();

            return isDistributor;
        }
        /// <summary>
        /// Creates one payout transaction for a channel member with a new GUID RefTrxId, the same
        /// value for GrossAmount and Amount, and status Payment_In_progress. CycleID receives the
        /// cycle transaction id. CompleteAsync runs right away, so each payout is saved on its own.
        /// </summary>
        private async Task<PayoutTransaction> getEvaluationPayout(long cycleTransactionID, long schemaID, string channelMember, double Amount)
        {
            var payout = new PayoutTransaction()
            {
                RefTrxId = Guid.NewGuid().ToString(),
                DealerCode = channelMember,
                GrossAmount = Amount,
                Amount = Amount,
                CycleID = cycleTransactionID,
                CreatedDate = DateTime.Now,
                PaymentStatusId = (byte)PaymentStatusEnum.Payment_In_progress,
                SchemaID = schemaID,
                SalesPersonCode = "",
                CreatedBy = "System"
            };

            var payoutRes = await unityOfWork.PayoutTransactions.AddAsync(payout);
            await unityOfWork.CompleteAsync();

            return payoutRes;
        }
        private void SendApprovalEmail(List<EvaluationResult> evalResults, string approvedBy)
        { }
        #endregion


        #region Cycle Evaluation Results (Reject)
        /// <summary>
        /// Unlike the schema-level and suspend methods, an empty result list is treated as an error
        /// here and reported through ErrorMessage. Every result is set to REJECTED with
        /// UpdateAsync, then a single CompleteAsync runs after the loop.
        /// </summary>
        public async Task<ResponseResult> RejectCommissionTransaction(long cycleTransactionID)
        {
            ResponseResult response = new ResponseResult();

            try
            {
                var results = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionsId == cycleTransactionID);
                if ((results is null) || (results.Count <= 0))
                {
                    throw new Exception("Evaluation results not found for this cycle transactions");
                }

                var evalResults = results.ToList();
                foreach (var evalResult in evalResults)
                {
                    evalResult.StatusID = (byte)EncentivizeStatus.REJECTED;
                    await unityOfWork.EvaluationResults.UpdateAsync(evalResult);
                }
                await unityOfWork.CompleteAsync();
                response.IsSuccess = true;

                return response;
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }
        #endregion


        #region Cycle Evaluation Results Schema
        /// <summary>
        /// Approves the results of a single cycle transaction schema and schema id. The schema
        /// record must carry a CycleTransactionID, which decides whether parent or child payment
        /// applies. In the child path, only the dealers from these results are paid for this
        /// schema.
        /// </summary>
        public async Task<ResponseResult> ApproveCycleTransactionSchema(long cycleTransactionSchemasId, long schemaId, string approvedBy, bool includeNonAchived)
        {
            ResponseResult response = new ResponseResult();

            try
            {              
                var results = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionSchemasId == cycleTransactionSchemasId && er.SchemaID == schemaId);
                if (results is null)
                {
                    throw new Exception("Evaluation results for cycle transaction and Schema is not found");
                }

                var cycleTransactionSchema = unityOfWork.CycleTransactionSchemas.GetById(cycleTransactionSchemasId);
                if (!cycleTransactionSchema.CycleTransactionID.HasValue)
                {
                    throw new Exception("Cycle Transaction is not found in the cycle transaction Schema");
                }

                var isparent = await IsParentHeirarchyType(cycleTransactionSchema.CycleTransactionID.Value);
                var res = false;
                if (isparent)
                {
                    var chMembers = results.Select(x => x.ParentDealerCode).Distinct().ToList();

                    res = await PayParentCommission(results, approvedBy, (byte)EncentivizeStatus.APPROVED, chMembers);
                }
                else
                {
                    var chMembers = results.Select(x => x.Dealer).Distinct().ToList();

                    res = await PayChildCommission(cycleTransactionSchema, chMembers);
                }

                response.IsSuccess = res;
                return response;
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }
        /// <summary>
        /// schemaId is compared against CycleTransactionSchemasId, not SchemaID, so callers must
        /// pass the cycle transaction schema id. When nothing matches, the method still reports
        /// success with no changes.
        /// </summary>
        public async Task<ResponseResult> RejectCycleTransactionSchema(long cycleTransactionID, long schemaId)
        {
            ResponseResult response = new ResponseResult();

            try
            {
                var results = await unityOfWork.EvaluationResults.ListAllAsync(er => (er.CycleTransactionsId == cycleTransactionID) && (er.CycleTransactionSchemasId == schemaId));
                if (results is null)
                {
                    throw new Exception("Evaluation results for cycle transaction and Schema is not found");
                }

                var evalResults = results.ToList();
                foreach (var evalResult in evalResults)
                {
                    evalResult.StatusID = (byte)EncentivizeStatus.REJECTED;
                    await unityOfWork.EvaluationResults.UpdateAsync(evalResult);
                }
                await unityOfWork.CompleteAsync();
                response.IsSuccess = true;

                return response;
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }
        #endregion


        #region Cycle Evaluation Suspend

        /// <summary>
        /// Marks every evaluation result of the transaction SUSPENDED and saves once after the
        /// loop; an empty set still reports success.
        /// </summary>
        public async Task<ResponseResult> SuspendCycleTransaction(long cycleTransactionID)
        {
            ResponseResult response = new ResponseResult();

            try
            {
                var results = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionsId == cycleTransactionID);
                if (results is null)
                {
                    throw new Exception("Evaluation results for cycle transaction and Schema is not found");
                }

                var evalResults = results.ToList();
                foreach (var evalResult in evalResults)
                {
                    evalResult.StatusID = (byte)EncentivizeStatus.SUSPENDED;
                    await unityOfWork.EvaluationResults.UpdateAsync(evalResult);
                }
                await unityOfWork.CompleteAsync();
                response.IsSuccess = true;

                return response;
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }
        /// <summary>
        /// Matches like RejectCycleTransactionSchema, with schemaId compared against
        /// CycleTransactionSchemasId, but sets SUSPENDED instead.
        /// </summary>
        public async Task<ResponseResult> SuspendCycleTransactionSchema(long cycleTransactionID, long schemaId)
        {
            ResponseResult response = new ResponseResult();

            try
            {
                var results = await unityOfWork.EvaluationResults.ListAllAsync(er => (er.CycleTransactionsId == cycleTransactionID) && (er.CycleTransactionSchemasId == schemaId));
                if (results is null)
                {
                    throw new Exception("Evaluation results for cycle transaction and Schema is not found");
                }

                var evalResults = results.ToList();
                foreach (var evalResult in evalResults)
                {
                    evalResult.StatusID = (byte)EncentivizeStatus.SUSPENDED;
                    await unityOfWork.EvaluationResults.UpdateAsync(evalResult);
                }
                await unityOfWork.CompleteAsync();
                response.IsSuccess = true;

                return response;
            }
            catch (Exception ex)
            {
                response.IsSuccess = false;
                response.ErrorMessage = ex.Message;
                return response;
            }
        }



        #endregion

        /// <summary>
        /// Returns false when the result list is null or empty, or when statusId is not one of the
        /// three handled statuses.
        /// </summary>
        public async Task<bool> CheckCycleEligiblility(long cycleTransactionID, long statusId)
        {
            var results = await unityOfWork.EvaluationResults.ListAllAsync(er => er.CycleTransactionsId == cycleTransactionID);
            if (results is null)
            {
                return false;
            }

            var evalResults = results.ToList();

            switch (statusId)
            {
                // For approval, the answer is true when at least one result has a StatusID other
                // than 2 and 8.
                case (long)EncentivizeStatus.APPROVED: { return evalResults.Any(evalResult => (evalResult.StatusID != 2L) && (evalResult.StatusID != 8L)); }
                case (long)EncentivizeStatus.REJECTED: { return evalResults.Any(evalResult => !((evalResult.StatusID != 2L) && (evalResult.StatusID == 1L) && (evalResult.StatusID == 8L) && (evalResult.StatusID == 6L)) || !(evalResult.StatusID == ((long)EncentivizeStatus.APPROVED))); }
                case (long)EncentivizeStatus.SUSPENDED: { return evalResults.Any(evalResult => !((evalResult.StatusID != 2L) && (evalResult.StatusID == ((long)EncentivizeStatus.APPROVED)) && (evalResult.StatusID == ((long)EncentivizeStatus.REJECTED)) && (evalResult.StatusID == 8L)) || !(evalResult.StatusID == 6L)); }
            }
            return false;
        }
    }
}

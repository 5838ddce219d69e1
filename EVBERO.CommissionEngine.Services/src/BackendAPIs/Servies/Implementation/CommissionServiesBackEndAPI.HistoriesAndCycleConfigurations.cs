/*
 * Stores incoming Hayyak, recharge and bill-payment history batches and then triggers on-demand
 * commission payment for them. Each store method drops transaction IDs that are already saved,
 * bulk upserts the rest keyed on TransactionId and SubscrNo, and reloads every row for the
 * incoming IDs. It logs those IDs and hands them to PayDMSRecords, which pays each returned cycle
 * transaction schema as a parent or child payout. The remaining methods pass scheduled cycle
 * calculation through to the instant commission service, and export or replace the whole cycle,
 * schema and element configuration.
 */
using EFCore.BulkExtensions;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using static EVBERO.CommissionEngine.ExtentionServices.Services.Implementation.InstantCommissionService;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        public async Task<bool> StoreHayyakHistory(List<DMSHayyakPlus> data)
        {
            try
            {
                // A null list throws at once. An empty list passes this check but then fails the
                // duplicate check below.
                if (data == null)
                {
                    throw new Exception("Cannot insert Empty Data List");
                }
                // Incoming rows whose TransactionId is already stored are removed from the
                // caller's list itself. If every row was already stored, the method throws instead
                // of paying.
                var recordsIds = data.Select(d => d.TransactionId).Distinct().ToList();
                var existRocords = await unityOfWork.DMSHayyakPlus.ListAllAsync(x => recordsIds.Contains(x.TransactionId));
                var existRecordsTransactionIds = existRocords.Select(x => x.TransactionId);
                data.RemoveAll(x => existRecordsTransactionIds.Contains(x.TransactionId));
                if (data == null || data.IsNullOrEmpty())
                {
                    throw new Exception("Cannot insert Duplicate Data");
                }
                // The upsert matches existing rows on the TransactionId and SubscrNo pair.
                BulkConfig bulkConfig = new BulkConfig()
                {
                    UpdateByProperties = new() { "TransactionId", "SubscrNo" }
                };

                await unityOfWork.DMSHayyakPlus.BatchInsertOrUpdate(data, bulkConfig);
                // The reload returns every row for the incoming transaction IDs, including rows
                // that were stored before this call. Their database IDs, not their TransactionIds,
                // are passed on for payment.
                existRocords = await unityOfWork.DMSHayyakPlus.ListAllAsync(x => recordsIds.Contains(x.TransactionId));
                var existRecordsIds = existRocords.Select(x => x.ID.ToString());
                unityOfWork.Logs.LogToDbNONAsync(0, "StoreRechargeHistories", Common.DataContract.LogType.INFORMATION, $"Proceed Existing Recharge Histories IDs : {string.Join(",", existRecordsIds)}");

                return await PayDMSRecords(existRecordsIds);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the on-demand DMS commission calculation and pays every cycle transaction schema it
        /// returns. Each schema's evaluation results are paid through either the parent or the
        /// child path.
        /// </summary>
        private async Task<bool> PayDMSRecords(IEnumerable<string> existRecordsIds)
        {
            try
            {
                List<CycleTransactionSchema> cycleSchemaTransaction = await _instantCommissionService.PayDMSOndemadCommission();
                // EvaluationResult.TransactionId is compared with the DMS row IDs as strings.
                var evaluations = await unityOfWork.EvaluationResults.ListAllAsync(x => x.TransactionId != null && existRecordsIds.Contains(x.TransactionId));
                // The result starts true only if there is something to pay, and each payout result
                // is ANDed in. So an empty calculation, or any single failed payout, returns
                // false.
                bool res = cycleSchemaTransaction.Any();
                foreach (var dataId in cycleSchemaTransaction)
                {
                    var schemaEvaluations = evaluations.Where(x => x.CycleTransactionSchemasId.Equals(dataId.ID)).ToList();
                    // Reading CycleTransactionID.Value throws if the schema has no cycle
                    // transaction.
                    var isParent = await IsParentHeirarchyType(dataId.CycleTransactionID!.Value);
                    if (isParent)
                    {
                        // The parent path pays once per distinct ParentDealerCode among this
                        // schema's evaluations, passing "Admin" and 4.
                        var channels = schemaEvaluations.Select(x => x.ParentDealerCode!).Distinct().ToList();
                        res &= await PayParentCommission(schemaEvaluations, "Admin", 4, channels);
                    }
                    else
                    {
                        // The child path pays per distinct Dealer among the evaluations, but hands
                        // over the whole cycle transaction schema.
                        var channels = schemaEvaluations.Select(x => x.Dealer!).Distinct().ToList();
                        res &= await PayChildCommission(dataId, channels);
                    }
                }

                return res;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<bool> StoreRechargeHistories(List<DMSRechargeHistory> data)
        {
            if (data == null)
            {
                throw new Exception("Cannot insert Empty Data List");
            }
            var recordsIds = data.Select(d => d.TransactionId).Distinct().ToList();
            var existRocords = await unityOfWork.DMSRechargeHistory.ListAllAsync(x => recordsIds.Contains(x.TransactionId));
            var existRecordsTransactionIds = existRocords.Select(x => x.TransactionId);
            data.RemoveAll(x => existRecordsTransactionIds.Contains(x.TransactionId));
            if (data == null || data.IsNullOrEmpty())
            {
                throw new Exception("Cannot insert Duplicate Data");
            }
            BulkConfig bulkConfig = new BulkConfig()
            {
                UpdateByProperties = new() { "TransactionId", "SubscrNo" }
            };

            await unityOfWork.DMSRechargeHistory.BatchInsertOrUpdate(data, bulkConfig);
            // As with Hayyak, this reload covers both new and previously stored rows for the
            // incoming transaction IDs.
            existRocords = await unityOfWork.DMSRechargeHistory.ListAllAsync(x => recordsIds.Contains(x.TransactionId));
            var existRecordsIds = existRocords.Select(x => x.ID.ToString());
            unityOfWork.Logs.LogToDbNONAsync(0, "StoreRechargeHistories", Common.DataContract.LogType.INFORMATION, $"Proceed Existing Recharge Histories IDs : {string.Join(",", existRecordsIds)}");

            return await PayDMSRecords(existRecordsIds);
        }

        public async Task<bool> StorBillPaymentHistory(List<DMSBillPaymentHistory> data)
        {
            if (data == null)
            {
                throw new Exception("Cannot insert Empty Data List");
            }
            var recordsIds = data.Select(d => d.TransactionId).Distinct().ToList();
            var existRocords = await unityOfWork.DMSBillPaymentHistory.ListAllAsync(x => recordsIds.Contains(x.TransactionId));
            var existRecordsTransactionIds = existRocords.Select(x => x.TransactionId);
            data.RemoveAll(x => existRecordsTransactionIds.Contains(x.TransactionId));
            if (data == null || data.IsNullOrEmpty())
            {
                throw new Exception("Cannot insert Duplicate Data");
            }
            BulkConfig bulkConfig = new BulkConfig()
            {
                UpdateByProperties = new() { "TransactionId", "SubscrNo" }
            };

            // Bill payments follow the same dedupe, upsert, reload and pay steps as the other two
            // history types.
            await unityOfWork.DMSBillPaymentHistory.BatchInsertOrUpdate(data, bulkConfig);
            existRocords = await unityOfWork.DMSBillPaymentHistory.ListAllAsync(x => recordsIds.Contains(x.TransactionId));
            var existRecordsIds = existRocords.Select(x => x.ID.ToString());
            unityOfWork.Logs.LogToDbNONAsync(0, "StorBillPaymentHistory", Common.DataContract.LogType.INFORMATION, $"Proceed Existing Bill Payment Histories IDs : {string.Join(",", existRecordsIds)}");

            return await PayDMSRecords(existRecordsIds);
        }

        public async Task<List<CycleCalculationTemp>> ScheduledCycleCalculation()
        {
            // Plain pass-throughs to the instant commission service.
            return await _instantCommissionService.ScheduledCycleCalculation();
        }

        public async Task<List<string>> ScheduledCycleCalculationCommand()
        {
            return await _instantCommissionService.ScheduledCycleCalculationCommand();
        }

        public async Task<List<Cycle>> GetCyclesConfigurations()
        {
            List<Cycle> cycles = await unityOfWork.Cycles.ListAllCyclesAndRelationsAsNoTracking();

            // Clearing the element-to-schema and schema-to-cycle back-references leaves a tree of
            // cycles, schemas and elements with no loops back to parents.
            foreach(var cycle in cycles)
            {
                foreach(var schema in cycle.Schemas)
                {
                    foreach(var element in schema.Elements)
                    {
                        element.Schema = null;
                    }
                    schema.Cycle = null;
                }
            }

            return cycles.ToList();
        }

        /// <summary>
        /// Replaces the active configuration. Schemas with no elements are dropped, and cycles left
        /// with no schemas are dropped. Example: from two cycles where one has only an empty
        /// schema, only the other cycle is saved. It throws if the input is null or empty, or if
        /// nothing valid remains.
        /// </summary>
        public async Task<bool> SetCyclesConfigurations(List<Cycle> cycles)
        {
            if(cycles is null || !cycles.Any())
            {
                throw new Exception("No Cycles Provided");
            }

            List<Cycle> validCycles = new();

            foreach (Cycle cycle in cycles)
            {
                List<Schema> cycleSchemas = new();

                foreach (Schema schema in cycle.Schemas)
                {
                    List<Element> elements = new();

                    // Elements are copied into a new list that replaces the schema's collection
                    // before it is kept.
                    foreach (var element in schema.Elements)
                    {
                        elements.Add(element);
                    }

                    if(!elements.Any()) continue;

                    schema.Elements = elements;
                    cycleSchemas.Add(schema);
                }

                if(!cycleSchemas.Any()) continue;

                cycle.Schemas = cycleSchemas;
                validCycles.Add(cycle);
            }

            if(!validCycles.Any())
            {
                throw new Exception("No Valid Cycles Provided");
            }

            // Saved cycles are loaded before the new ones are added, so only the previously stored
            // cycles get disabled.
            List<Cycle> allSavedCycles = await unityOfWork.Cycles.ListAllCyclesAndRelationsAsNoTracking();

            // the saved cycles are disabled, not deleted: their elements, schemas and cycles are referenced by the
            // evaluation results, cycle transactions and payouts calculated from them
            foreach(Cycle savedCycle in allSavedCycles)
            {
                savedCycle.IsEnabled = false;
                await unityOfWork.Cycles.UpdateAsync(savedCycle);
            }

            await unityOfWork.Cycles.AddRangeAsync(validCycles);

            // CompleteAsync is called once, after both the disabling updates and the additions.
            await unityOfWork.CompleteAsync();

            return true;
        }
    }
}

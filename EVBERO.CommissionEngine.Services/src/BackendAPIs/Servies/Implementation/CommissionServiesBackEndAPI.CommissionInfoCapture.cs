/*
 * Imports and stores commission capture records, pays on-demand records through their stored
 * evaluation results, and mirrors lookup data (channel members with their criteria, and hierarchy
 * types) into local tables. Storage goes through bulk insert-or-update keyed on the info type plus
 * record id. The caller-facing flow is to capture new records with
 * ProcessCommissionInfoCaptureData and later pay them by record id with PayOndemandRecords. The
 * sync and delete methods empty a table and refill or commit it through the shared unit of work.
 */
using EFCore.BulkExtensions;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.ExtentionServices.Services.Implementation;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HierarchyType = EVBERO.CommissionEngine.Core.Domain.Data.HierarchyType;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        /// <summary>
        /// Upserts the whole list in one bulk call, matching existing rows on
        /// CommissionInfoTypesRef plus RecordId, and returns the same list it was given; a null
        /// list returns an empty list without touching the database.
        /// </summary>
        public async Task<List<CommissionInfoCapture>> StoreCommissionInfoCaptureData(List<CommissionInfoCapture> data)
        {
            try
            {
                var result = new List<CommissionInfoCapture>();
                if (data == null)
                {
                    return result;
                }
                var bulkConfig = new BulkConfig() { UpdateByProperties = new List<string> { "CommissionInfoTypesRef", "RecordId" } };
                await unityOfWork.CommissionInfoCapture.BatchInsertOrUpdate(data, bulkConfig);
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Returns the record ids actually written, which excludes any record already stored, so a
        /// repeated call with the same batch writes nothing and returns an empty list.
        /// </summary>
        public async Task<List<string>> ProcessCommissionInfoCaptureData(List<CommissionInfoCapture> data)
        {
            try
            {
                var result = new List<string>();
                if (data == null || data.IsNullOrEmpty())
                {
                    return result;
                }

                var recordsIds = data.Select(x => x.RecordId).Distinct().ToList();
                // The existing-row check uses only the first item's CommissionInfoTypesRef, so
                // every item is compared against that one type.
                var existRocords = await unityOfWork.CommissionInfoCapture.ListAllAsync(x => recordsIds.Contains(x.RecordId) && data.First().CommissionInfoTypesRef == x.CommissionInfoTypesRef);
                var existRecordsIds = existRocords.Select(x => x.RecordId);
                // This removes items from the caller's own list, so after the call the argument
                // holds only the records that were new.
                data.RemoveAll(x => existRecordsIds.Contains(x.RecordId));

                // Re-checked because every incoming record may already exist, leaving nothing to
                // upsert.
                if (data == null || data.IsNullOrEmpty())
                {
                    return result;
                }

                var bulkConfig = new BulkConfig() { UpdateByProperties = new List<string> { "CommissionInfoTypesRef", "RecordId" } };
                await unityOfWork.CommissionInfoCapture.BatchInsertOrUpdate(data, bulkConfig);

                result = data.Select(x => x.RecordId).ToList();
                return result;
            }
            catch (Exception ex)
            {
                // Failures are logged to the database before being rethrown to the caller.
                await unityOfWork.Logs.LogToDb(nameof(ProcessCommissionInfoCaptureData), LogType.Error, $"ProcessCommissionInfoCaptureData Error : {ex.Message} , stack trace : {ex.StackTrace}", "");
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only if at least one schema group was paid and no paid group failed; false
        /// when no matching capture rows or no Stored evaluations exist.
        /// </summary>
        public async Task<bool> PayOndemandRecords(List<string> dataIds)
        {
            try
            {
                // Builds a SQL-style quoted list with embedded single quotes doubled, e.g. ["A1",
                // "B'2"] becomes 'A1','B''2'.
                var dataIdsStr = string.Join(",",(dataIds.Select(x => $"'{x?.Replace("'", "''")}'")).ToList());
                var cycleResults = await _instantCommissionService.PayInstantCommission(dataIdsStr);
                var data = await unityOfWork.CommissionInfoCapture.ListAllAsync(x => dataIds.Contains(x.RecordId));
                if (data == null || !data.Any())
                {
                    return false;
                }
                // The info type of the first loaded row is applied to every id in the second
                // query, so rows of other types drop out.
                var infoType = data.First().CommissionInfoTypesRef;
                var dataRecordsIds = data.Select(x => x.RecordId).ToList();
                var infosDbData = (unityOfWork.CommissionInfoCapture.ListAllAsync(x => dataRecordsIds.Contains(x.RecordId) && x.CommissionInfoTypesRef == infoType).Result).ToList();
                var ofoIds = infosDbData.Select(x => x.ID).ToList();
                // Only evaluations still in Stored status are paid; anything already moved past
                // that status is ignored.
                var storedDataEvaluation = await unityOfWork.EvaluationResults.ListAllAsync(x => ofoIds.Contains(x.CommissionInfOidRef) && x.StatusID == ((int)EvaluationResultStatus.Stored));
                if (!storedDataEvaluation.Any())
                {
                    return false;
                }
                var res = false;
                var anyFailed = false;
                // Evaluations are paid once per cycle transaction schema, passing the dealers of
                // that group; groups with no schema id or whose schema row is not found are
                // skipped and do not affect the result.
                var schemaTransactions = storedDataEvaluation.GroupBy(x => x.CycleTransactionSchemasId);
                foreach (var schemaTransactionGroup in schemaTransactions) {
                    if (schemaTransactionGroup.Key == null)
                        continue;
                    var schemaTransaction = unityOfWork.CycleTransactionSchemas.GetById((long)schemaTransactionGroup.Key);
                    if (schemaTransaction == null)
                        continue;
                    var channels= schemaTransactionGroup.Select(x => x.Dealer).ToList();
                    res= await PayChildCommission(schemaTransaction, channels);
                    if (!res)
                        anyFailed = true;
                }
                return res && !anyFailed;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        public async Task<bool> DeleteCommissionInfoCapture()
        {
            // Removes every capture row with a positive ID and commits immediately.
            await unityOfWork.CommissionInfoCapture.DeleteAsync(x => x.ID > 0);
            await unityOfWork.CompleteAsync();
            return true;
        }

        public async Task<bool> DeleteEvaluationResult()
        {
            // Removes every evaluation result with a positive ID and commits.
            await unityOfWork.EvaluationResults.DeleteAsync(x => x.ID > 0);
            await unityOfWork.CompleteAsync();
            return true;
        }

        public async Task<List<CommissionInfoCapture>> SelectCommissionInfoCapture()
        {
            // Returns only the first page of 100 rows.
            var result = await unityOfWork.CommissionInfoCapture.GetPagedReponseAsync(1, 100);
            return result.ToList();
        }

        /// <summary>
        /// On any failure, including a null channel list from the lookup service, the error is
        /// logged and false is returned instead of throwing.
        /// </summary>
        public async Task<bool> SyncChannelMembers(bool isCommisisonElegeble)
        {
            try
            {
                var channels = await LopkupsIntegration.GetChannelMembers();
                if (channels == null)
                {
                    throw new Exception("Channels is returned empty");
                }

                // A null HierarchyTypeId maps to 0; otherwise the string is parsed and a
                // non-numeric value throws into the catch.
                var channelsData = channels.Select(x => new ChannelMember
                {
                    ChannelMemberCode = x.Code,
                    LpHierarchyType = x.HierarchyType,
                    LpHierarchyTypeId = x.HierarchyTypeId == null ? 0 : int.Parse(x.HierarchyTypeId),
                    ID = x.Id,
                    IsDirect = x.IsDirect,
                    Name = x.Name,
                    ParentName = x.Parent.Name,
                    ParentChannelMemberCode = x.Parent.Code,
                    ParentLpHierarchyType = x.Parent.ParentType,
                    RegionCode = x.RegionID.ToString(),
                    ChannelSegmentCode = x.SegmentId.ToString(),
                    ParentId =x.Parent.id
                }).ToList();

                // Both channel members and all their criteria are replaced, not merged, and a
                // single CompleteAsync at the end commits the writes.
                await unityOfWork.ChannelMembers.DeleteAsync(x => x.ID > 0);
                await unityOfWork.ChannelMembers.AddRangeAsync(channelsData);
                await unityOfWork.ChannelMembersCriteria.DeleteAsync(x => x.ID!=null);
                foreach (var channel in channels)
                {
                    var crit = new List<ChannelMembersCriteria>();
                    // For each criterion, all criteria of the same channel sharing its SchemaCode
                    // are gathered and one winner is kept per schema code; a criterion with a null
                    // SchemaCode matches nothing and is skipped.
                    for (int i = 0; i < channel.Criterias.Count(); i++)
                    {
                        var criteria = channel.Criterias[i];
                        var foundCrit = channel.Criterias.FindAll(x=>x.SchemaCode!=null && x.SchemaCode.Equals(criteria.SchemaCode));
                        var cmCrit=new ChannelMembersCriteria();
                        var recevedCriteria = criteria;
                        if (foundCrit == null || !(foundCrit.Count() > 0))
                            continue;
                        if (foundCrit.Count() == 1)
                        {
                            recevedCriteria = criteria;
                        }
                        else 
                        {
                            //get from valid dates
                            var validDateCriterias = foundCrit.FindAll(x => x.StartDate <= DateTime.Now && x.EndDate >= DateTime.Now);
                            // Among duplicates, a criterion whose StartDate..EndDate covers now
                            // wins, the highest ID breaking ties; if none is current, the highest
                            // ID overall wins.
                            if (validDateCriterias != null && validDateCriterias.Count > 0)
                            {
                                var latestDateCriteria = validDateCriterias.Aggregate((i1, i2) => i1.ID > i2.ID ? i1 : i2);
                                recevedCriteria = latestDateCriteria;
                            }
                            else {
                                var latestCriteria = foundCrit.Aggregate((i1, i2) => i1.ID > i2.ID ? i1 : i2);
                                recevedCriteria = latestCriteria;
                            }
                        }
                        cmCrit = new ChannelMembersCriteria
                        {
                            CommissionApplyVat = recevedCriteria.ApplyVat,
                            CommissionCapLimit = recevedCriteria.CapLimit,
                            CommissionIncludeChildsVat = recevedCriteria.IncludeChildsVat,
                            CommissionParentPercentage = recevedCriteria.CommissionParentPercentage,
                            CommissionSchemaCode = recevedCriteria.SchemaCode,
                            CommissionEndDate = recevedCriteria.EndDate == DateTime.MinValue ? null : recevedCriteria.EndDate,
                            CommissionStartDate = recevedCriteria.StartDate == DateTime.MinValue ? null : recevedCriteria.StartDate,
                            CommissionTarget = recevedCriteria.Target,
                            CommissionSchemaName = recevedCriteria.SchemaName,
                            RefChannelMemberId = channel.Id,
                            ID = long.Parse($"{recevedCriteria.ID}{channel.Id:D10}")
                        };
                        // Every criterion with the same schema code resolves to the same winner,
                        // so this check keeps one row per winner.
                        if(!crit.FindAll(x=>x.ID == cmCrit.ID).Any())
                            crit.Add(cmCrit);
                    }
                    await unityOfWork.ChannelMembersCriteria.AddRangeAsync(crit);
                }
                await unityOfWork.CompleteAsync();
                return true;

            }
            catch (Exception ex)
            {
                await unityOfWork.Logs.LogToDb(nameof(SyncChannelMembers), LogType.Error, $"SyncChannelMembers Error : {ex.Message} , stack trace : {ex.StackTrace}", "");
                return false;
            }
        }

        /// <summary>
        /// Replaces all hierarchy types with the lookup service's list; unlike SyncChannelMembers,
        /// errors are not caught here and propagate to the caller.
        /// </summary>
        public async Task<bool> SyncHierarchyTypes()
        {
            var allTypes = await LopkupsIntegration.GetAllHierarchyTypes();
            var hTypesDbObject = allTypes.Select(x => new HierarchyType
            {
                DisplayName = x.DisplayName,
                ID = int.Parse(x.ID),
                Name = x.Name,
                ParentId = x.ParentId,
            }).ToList();

            await unityOfWork.HierarchyType.DeleteAsync(x => x.ID > 0);
            await unityOfWork.HierarchyType.AddRangeAsync(hTypesDbObject);
            await unityOfWork.CompleteAsync();

            return true;
        }
    }
}

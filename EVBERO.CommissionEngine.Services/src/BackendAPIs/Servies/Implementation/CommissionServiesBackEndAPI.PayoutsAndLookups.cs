/*
 * Pays commissions to parent and child dealers through the payout integration, and serves lookup,
 * points and report queries for the commission back-end API. Payment runs in stages for each group
 * of evaluation results: a PayoutTransaction is inserted as in progress and saved so it gets an
 * ID, the results are linked to it, and the external payout is called with a new GUID as
 * reference. On the success reply, the payout and its results are marked transferred and
 * finalized. All methods share the unit of work, and each CompleteAsync commits the pending
 * changes before the next stage. Lookups map integration or CommissionDummyData items to views,
 * and the two dealer reports build their rows through one shared helper.
 */
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.DummyData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using System.Linq.Expressions;
using EVBERO.CommissionEngine.Common.DataContract;
using System.Numerics;
using Npgsql;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.ExternalIntegrations.Models.Response;
using EVBERO.CommissionEngine.ExternalIntegrations.Models;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation
{
    public partial class CommissionServiesBackEndAPI : ICommissionServiesBackEndAPI
    {
        #region Private

        /// <summary>
        /// Pays parent dealers for approved evaluation results. Results are grouped by parent
        /// dealer, cycle, schema and cycle transaction pair, and each group whose parent code is in
        /// channelMembers gets one payout. The gross total adds each group's Amount plus
        /// ParentCommission to the ChildVat of every result for the same transaction, schema
        /// transaction and parent, whatever that result's status. Returns true once the loop ends,
        /// whether or not the payouts were confirmed. Any exception is rethrown.
        /// </summary>
        private async Task<bool> PayParentCommission(IReadOnlyList<EvaluationResult> resultsEvaluationResults, string changedBy, long status, List<string> channelMembers)
        {
            try
            {
                #region 1 - Call Parent if exists
                // An empty or null list is an error here, whereas the child path returns false.
                if (resultsEvaluationResults == null || !resultsEvaluationResults.Any()) { throw new Exception("No Evaluations for the provided Cycle transaction"); }
                var firstEvaluation = resultsEvaluationResults.First();
                var firstCycleTransactionId = firstEvaluation.CycleTransactionsId;
                var firstCycleTransactionSchemaId = firstEvaluation.CycleTransactionSchemasId;
                var parameters = new List<NpgsqlParameter>();

                // The query is deferred: it runs, including one blocking ChildVat lookup per
                // group, only when the foreach below enumerates it. Example: two approved results
                // for one parent with Amount 100 and 50, ParentCommission 10 and 5, and ChildVat
                // 14 on one related result give Total 179 and Amount 150.
                var groupResult = (
                     from result in resultsEvaluationResults
                     where result.StatusID == (long)PaymentStatusIDEnum.Approved
                     group result by new
                     {
                         result.ParentDealerCode,
                         result.CycleID,
                         result.SchemaID,
                         result.CycleTransactionsId,
                         result.CycleTransactionSchemasId
                     } into s

                     select new
                     {
                         ChannelMember = s.Key.ParentDealerCode,
                         Total = s.Sum(o => o.Amount + o.ParentCommission) + (unityOfWork.EvaluationResults.ListAllAsync(q =>
                                         q.CycleTransactionSchemasId.Equals(s.Key.CycleTransactionSchemasId)
                                         && q.CycleTransactionsId.Equals(s.Key.CycleTransactionsId)
                                         && q.ParentDealerCode.Equals(s.Key.ParentDealerCode)).Result.Sum(r => r.ChildVat)),
                         Amount = s.Sum(v => v.Amount),
                         CycleID = s.Key.CycleID,
                         SchemaID = s.Key.SchemaID,
                         CycleTransactionsId = s.Key.CycleTransactionsId,
                         CycleTransactionSchemasId = s.Key.CycleTransactionSchemasId
                     }
                    );


                #endregion

                #region Commmission parent



                foreach (var item in groupResult)
                {
                    var channelMember = Convert.ToString(item.ChannelMember);
                    // Parents outside the supplied channel members get no payout.
                    if (!channelMembers.Contains(channelMember))
                    {
                        continue;
                    }
                    var payoutResult = new CommissionPayoutReponse();
                    // The GUID text is both the payout's RefTrxId and the reference sent to the
                    // integration, and it is used below to find this payout again.
                    var strGuid = Convert.ToString(Guid.NewGuid());
                    #region Add to Payout
                    var payoutTrnx = new PayoutTransaction()
                    {
                        RefTrxId = strGuid,
                        GrossAmount = item.Total.Value,
                        Amount = item.Amount,
                        DealerCode = Convert.ToString(item.ChannelMember),
                        SalesPersonCode = Convert.ToString(item.ChannelMember),
                        CycleID = item.CycleID,
                        CreatedAt = DateTime.Now,
                        CreatedDate = DateTime.Now,
                        PaymentStatusId = (byte)PaymentStatusEnum.Payment_In_progress,

                        SchemaID = item.SchemaID,
                        CreatedBy = "System"
                    };

                    // Saved before linking so the inserted payout has its database ID.
                    var payoutTrnxInserted = await unityOfWork.PayoutTransactions.AddAsync(payoutTrnx);
                    await unityOfWork.CompleteAsync();
                    #region Update EvalautionResult

                    // Matches on cycle, schema, parent dealer and Approved status, not on the
                    // cycle transaction ids in the group key, so every approved result of that
                    // parent in the cycle and schema is linked to this payout.
                    var updateEvaluationResult = unityOfWork.EvaluationResults.ListAllQuerableAsync(x => x.CycleID == payoutTrnxInserted.CycleID && x.SchemaID == payoutTrnxInserted.SchemaID && x.ParentDealerCode == item.ChannelMember && x.StatusID == ((long)PaymentStatusIDEnum.Approved));
                    foreach (var itemEv in updateEvaluationResult.ToList())
                    {
                        itemEv.PayoutTransactionID = payoutTrnxInserted.ID;
                       await unityOfWork.EvaluationResults.UpdateAsync(itemEv);
                    }
                    await unityOfWork.CompleteAsync();
                    #endregion

                    // An integration exception is logged and not rethrown, so the loop goes on to
                    // the next parent, and payoutResult keeps the response object created at the
                    // loop start.
                    try
                    {
                        
                        // The total is sent as text with three decimals, e.g. 179 becomes
                        // "179.000".
                        payoutResult = await PayoutIntegration.CommissionPayout(Convert.ToString(item.ChannelMember), string.Format("{0:0.000}", Convert.ToDouble(item.Total)).ToString(), Convert.ToString(item.SchemaID), Convert.ToString(strGuid));
                    }
                    catch(Exception ex) {
                        unityOfWork.Logs.LogToDbNONAsync(0, "Error Payout", Common.DataContract.LogType.Info, $"Proceed salespoint payout : {payoutResult.message},{ex.Message} ");
                    }


                    // Success is recognised only by the reply message matching this text, ignoring
                    // case. Any other reply leaves the payout in progress and its linked results
                    // Approved.
                    if (payoutResult != null && !string.IsNullOrEmpty(payoutResult.message) && payoutResult.message.ToLower() == ("Commission Payout Posted Successfully.").ToLower())
                    {
                        // Re-reads the payout by its reference instead of using the entity
                        // returned by AddAsync.
                        var ePayout = unityOfWork.PayoutTransactions.ListAllAsync(x => x.RefTrxId == strGuid).Result.FirstOrDefault();
                        if (ePayout != null)
                        {
                            ePayout.PaymentStatusId = (byte)PaymentStatusEnum.Payment_Transfered_Successfully;
                            await unityOfWork.PayoutTransactions.UpdateAsync(ePayout);
                            // Finalizes every result linked to this payout, including those picked
                            // up by the wider query above.
                            var ev = unityOfWork.EvaluationResults.ListAllAsync(x => x.PayoutTransactionID == ePayout.ID).Result;
                            foreach (var itemEva in ev)
                            {
                                itemEva.StatusID = (long)PaymentStatusIDEnum.Finalized;
                                itemEva.IsPaymentTransfered = true;
                                await unityOfWork.EvaluationResults.UpdateAsync(itemEva);
                            }
                        }
                        await unityOfWork.CompleteAsync();
                    }
                    #endregion
                }
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }

        }


        /// <summary>
        /// Pays dealers directly for one cycle transaction schema. A result qualifies only if its
        /// dealer is listed, it is not yet transferred, it is not linked to any payout, and it is
        /// not rejected or suspended. Each dealer, cycle and schema group gets its own payout.
        /// Returns false when nothing qualifies or when any group's payout is not confirmed; the
        /// other groups are still processed.
        /// </summary>
        private async Task<bool> PayChildCommission(CycleTransactionSchema cycleTransactionSchema, List<string> channelMembers)
        {
            if (cycleTransactionSchema == null) { throw new Exception("No Cycle transaction schema provided"); }
            var resultsEvaluationResults = await unityOfWork.EvaluationResults.ListAllAsync(x => x.CycleTransactionSchemasId == cycleTransactionSchema.ID
                                                    && channelMembers.Contains(x.Dealer) && !x.IsPaymentTransfered && x.PayoutTransactionID == null
                                                    && x.StatusID != (long)EncentivizeStatus.REJECTED && x.StatusID != (long)EncentivizeStatus.SUSPENDED);
            // When nothing is eligible the method returns false instead of throwing.
            if (resultsEvaluationResults == null || !resultsEvaluationResults.Any()) { return false; }

            var groupResult = resultsEvaluationResults.GroupBy(x => new { x.Dealer, x.CycleID, x.SchemaID }).ToList();
            var res = true;
            foreach (var item in groupResult)
            {
                var payoutResult = new CommissionPayoutReponse();
                var strGuid = Convert.ToString(Guid.NewGuid());
                // The gross total counts missing VAT as zero, e.g. Amount 100 with ChildVat 14
                // plus Amount 50 with no VAT gives 164, while Amount stays 150.
                var total = item.Sum(o => o.Amount + (o.ChildVat ?? 0));
                #region Add to Payout
                // When the grouped key values are null, CycleID falls back to 0 and SchemaID falls
                // back to the schema's SchemaID, then 0. The payout starts in progress and is
                // committed at once so its ID can be linked to the results.
                var payoutTrnxInserted = await unityOfWork.PayoutTransactions.AddAsync(new PayoutTransaction()
                {
                    RefTrxId = strGuid,
                    GrossAmount = total,
                    Amount = item.Sum(o => o.Amount),
                    DealerCode = item.Key.Dealer,
                    SalesPersonCode = item.Key.Dealer,
                    CycleID = item.Key.CycleID ?? 0,
                    CreatedAt = DateTime.Now,
                    CreatedDate = DateTime.Now,
                    PaymentStatusId = (byte)PaymentStatusEnum.Payment_In_progress,
                    SchemaID = item.Key.SchemaID ?? cycleTransactionSchema.SchemaID ?? 0,
                    CreatedBy = "System"
                });
                await unityOfWork.CompleteAsync();
                // Linking every result in the group also keeps it out of later runs, through the
                // PayoutTransactionID null filter above.
                foreach (var itemEv in item)
                {
                    itemEv.PayoutTransactionID = payoutTrnxInserted.ID;
                    await unityOfWork.EvaluationResults.UpdateAsync(itemEv);
                }
                await unityOfWork.CompleteAsync();
                #endregion

                // An integration exception is logged and not rethrown, so the outcome below is
                // decided from payoutResult as it stands.
                try
                {
                    payoutResult = await PayoutIntegration.CommissionPayout(item.Key.Dealer, string.Format("{0:0.000}", total), Convert.ToString(payoutTrnxInserted.SchemaID), strGuid);
                }
                catch (Exception ex)
                {
                    unityOfWork.Logs.LogToDbNONAsync(0, "Error Payout", Common.DataContract.LogType.Info, $"Proceed salespoint payout : {payoutResult?.message},{ex.Message} ");
                }

                // On the success message the payout becomes transferred and each result finalized.
                // Otherwise the payout is marked failed with the reply message, and its results
                // stay linked, which keeps them out of later runs of this method.
                if (payoutResult != null && !string.IsNullOrEmpty(payoutResult.message) && payoutResult.message.ToLower() == ("Commission Payout Posted Successfully.").ToLower())
                {
                    payoutTrnxInserted.PaymentStatusId = (byte)PaymentStatusEnum.Payment_Transfered_Successfully;
                    foreach (var itemEva in item)
                    {
                        itemEva.StatusID = (long)PaymentStatusIDEnum.Finalized;
                        itemEva.IsPaymentTransfered = true;
                        await unityOfWork.EvaluationResults.UpdateAsync(itemEva);
                    }
                }
                else
                {
                    payoutTrnxInserted.PaymentStatusId = (byte)PaymentStatusEnum.Payment_Failed;
                    payoutTrnxInserted.PaymentDescription = payoutResult?.message;
                    res = false;
                }
                // Both branches changed the payout, so it is saved once here together with the
                // result updates.
                await unityOfWork.PayoutTransactions.UpdateAsync(payoutTrnxInserted);
                await unityOfWork.CompleteAsync();
            }
            return res;
        }

        #endregion


        #region Public
        /// <summary>
        /// Maps channel member classes from the lookup integration to id and name views, then
        /// awaits LongRunningOperationAsync before returning.
        /// </summary>
        public async Task<List<LookupView>> GetRequesterClasses()
        {
            List<LookupDummyData> lstClasses = await LopkupsIntegration.GetChannelMemberClass();
            List<LookupView> selectList = lstClasses.Select(c => new LookupView
            {
                Id = c.Id,
                Name = c.Name
            })
                   .ToList();
            await LongRunningOperationAsync();
            return selectList;
        }

        /// <summary>
        /// Same mapping as GetRequesterClasses, for system regions.
        /// </summary>
        public async Task<List<LookupView>> GetRegions()
        {
            List<LookupDummyData> lstRegions = await LopkupsIntegration.GetSystemRegion();
            List<LookupView> selectList = lstRegions.Select(c => new LookupView
            {
                Id = c.Id,
                Name = c.Name
            })
                   .ToList();
            await LongRunningOperationAsync();
            return selectList;
        }

        /// <summary>
        /// Same mapping, for system areas.
        /// </summary>
        public async Task<List<LookupView>> GetAreas()
        {
            List<LookupDummyData> lstRegions = await LopkupsIntegration.GetSystemAreas();
            List<LookupView> selectList = lstRegions.Select(c => new LookupView
            {
                Id = c.Id,
                Name = c.Name
            })
                   .ToList();
            await LongRunningOperationAsync();
            return selectList;
        }

        /// <summary>
        /// Builds dealer views from CommissionDummyData; the source Address fills Area and
        /// DistributerId fills DistributorID.
        /// </summary>
        public async Task<List<DealerView>> GetRequesterDetails()
        {
            List<DealerView> selectList = CommissionDummyData.GetRequesterDetails()
                   .Select(c => new DealerView
                   {
                       ID = c.Id,
                       DistributorID = c.DistributerId,
                       Area = c.Address,
                       Code = c.Code,
                       Name = c.Name,
                       RegionID = c.RegionID,
                       SegmentID = c.SegmentId
                   })
                   .ToList();
            await LongRunningOperationAsync();
            return selectList;
        }

        /// <summary>
        /// Summarises one cycle transaction and schema per dealer: monthly earnings come from the
        /// earning commission data of each result's master data, and the commission amount from the
        /// results themselves. Returns null both when nothing is found and when any exception
        /// occurs, so callers cannot tell the two apart.
        /// </summary>
        public async Task<List<DealerEarningDetails>> GetCommissionEarningsDetails(long schemaId, long commissionCycleTransactionId, string dealerCode)
        {
            List<DealerEarningDetails> result = null;
            try
            {
                bool isDealerCodeEmpty = String.IsNullOrWhiteSpace(dealerCode);
                // The flag tells the repository whether dealerCode is to be applied.
                List<EvaluationResult> resultsEvaluationResults = await this.unityOfWork.EvaluationResults.getEvaluationResultsInclude(commissionCycleTransactionId, schemaId, isDealerCodeEmpty, dealerCode);

                if (resultsEvaluationResults != null && resultsEvaluationResults.Count > 0)
                {
                    List<EvaluationResult> evalResults = resultsEvaluationResults.ToList();
                    // Cycle and schema names are looked up once and shared by every dealer row; a
                    // missing cycle transaction leaves Cycle null.
                    var cycleTransaction = unityOfWork.CycleTransactions.GetById(commissionCycleTransactionId);
                    var cycle = cycleTransaction == null ? null : unityOfWork.Cycles.GetById(cycleTransaction.CycleID);
                    var schema = unityOfWork.Schemas.GetById(schemaId);
                    result = new List<DealerEarningDetails>();
                    IEnumerable<IGrouping<string, EvaluationResult>> dealerGroupedData = evalResults.GroupBy<EvaluationResult, string>(er => er.Dealer);
                    foreach (IGrouping<string, EvaluationResult> dealerData in dealerGroupedData)
                    {
                        // Distinct drops earning records reached through several results, going by
                        // the entity's equality, so they are not summed twice. Results without
                        // master data add nothing.
                        var earnings = dealerData.Where(er => er.MasterDatum != null).SelectMany(er => er.MasterDatum.EarningCommissionData).Distinct().ToList();
                        // CycleID prefers the cycle of the first earning schema, then the dealer's
                        // first result cycle, then 0.
                        var earningSchema = earnings.Select(e => e.Schema).FirstOrDefault(sc => sc != null);
                        result.Add(new DealerEarningDetails
                        {
                            DealerCode = dealerData.Key,
                            CycleID = earningSchema?.CycleID ?? dealerData.First().CycleID ?? 0,
                            SchemaID = schemaId,
                            Cycle = cycle?.Name,
                            Schema = schema?.Name,
                            MonthlyEarnings = (double)earnings.Sum(e => e.Amount),
                            CommissionAmount = dealerData.Sum(er => er.Amount)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Lists, per dealer, the total commission and per-element amounts taken from
        /// GetDealerReportRows. A channel of zero or below and a blank dealer code become null,
        /// which means no filter. Returns an empty list when no rows match, but null on any
        /// exception.
        /// </summary>
        public async Task<List<DealerGeneralReportItem>> GetDealerGeneralReport(int? channel,
            string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
            List<DealerGeneralReportItem> result = new List<DealerGeneralReportItem>();
            channel = channel > 0 ? channel : null;
            dealerCode = String.IsNullOrWhiteSpace(dealerCode) ? null : dealerCode;
            fromDate = fromDate ?? null;
            toDate = toDate ?? null;
            try
            {
                foreach (var dealer in await GetDealerReportRows(channel, dealerCode, fromDate, toDate))
                {
                    result.Add(new DealerGeneralReportItem
                    {
                        DealerCode = dealer.Code,
                        Channel = dealer.Channel,
                        TotalCommission = dealer.Evaluations.Sum(x => x.Amount),
                        ElementAmounts = dealer.ElementAmounts
                    });
                }
            }
            catch (Exception ex)
            {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Like GetDealerGeneralReport, but also gives the customer base, the count of distinct
        /// non-empty FDN_MSISDN values among the dealer's captures, and the cumulative recharges,
        /// the sum of their amounts. Exceptions give null.
        /// </summary>
        public async Task<List<DealerRevenueShareReportItem>> GetDealerRevenueShareReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
            List<DealerRevenueShareReportItem> result = new List<DealerRevenueShareReportItem>();
            channel = channel > 0 ? channel : null;
            dealerCode = String.IsNullOrWhiteSpace(dealerCode) ? null : dealerCode;
            try
            {
                foreach (var dealer in await GetDealerReportRows(channel, dealerCode, fromDate, toDate))
                {
                    result.Add(new DealerRevenueShareReportItem
                    {
                        DealerCode = dealer.Code,
                        Channel = dealer.Channel,
                        TotalCommission = dealer.Evaluations.Sum(x => x.Amount),
                        CustomerBase = dealer.Captures.Select(c => c.FDN_MSISDN).Where(m => !string.IsNullOrEmpty(m)).Distinct().Count(),
                        CumulativeRecharges = dealer.Captures.Sum(c => c.Amount),
                        ElementAmounts = dealer.ElementAmounts
                    });
                }
            }
            catch (Exception ex)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Rows of the dealer reports: per dealer (of the channel, i.e. hierarchy type id, when given) the evaluation results
        /// created in the period, their captured records and their amounts per element.
        /// </summary>
        private async Task<List<(string Code, string Channel, List<EvaluationResult> Evaluations, List<EVBERO.CommissionEngine.Core.Domain.Data.CommissionInfoCapture> Captures, Dictionary<string, EvaluatedElementDetails> ElementAmounts)>> GetDealerReportRows(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
            // A missing bound leaves the period open on that side. The upper bound moves to the
            // last tick of its day, so a toDate at 14:00 includes results created up to
            // 23:59:59.9999999 that day.
            var from = fromDate ?? DateTime.MinValue;
            var to = toDate.HasValue ? toDate.Value.Date.AddDays(1).AddTicks(-1) : DateTime.MaxValue;
            var evaluations = (await unityOfWork.EvaluationResults.ListAllAsync(x => x.CreationDate >= from && x.CreationDate <= to
                                                                                     && (dealerCode == null || x.Dealer == dealerCode))).ToList();
            // All channel members are loaded once and searched in memory for each dealer.
            var channelMembers = await unityOfWork.ChannelMembers.ListAllAsync();
            // Captures and elements are fetched once for all results by their distinct ids, then
            // split per dealer below.
            var captureIds = evaluations.Select(x => x.CommissionInfOidRef).Distinct().ToList();
            var captures = await unityOfWork.CommissionInfoCapture.ListAllAsync(x => captureIds.Contains(x.ID));
            var elementIds = evaluations.Where(x => x.ElementID.HasValue).Select(x => x.ElementID.Value).Distinct().ToList();
            var elements = await unityOfWork.Elements.ListAllAsync(x => elementIds.Contains(x.ID));

            var rows = new List<(string, string, List<EvaluationResult>, List<EVBERO.CommissionEngine.Core.Domain.Data.CommissionInfoCapture>, Dictionary<string, EvaluatedElementDetails>)>();
            foreach (var dealerEvaluations in evaluations.GroupBy(x => x.Dealer))
            {
                var member = channelMembers.FirstOrDefault(m => m.ChannelMemberCode == dealerEvaluations.Key);
                // When a channel is set, dealers without a channel member record have a null
                // hierarchy type and are skipped as well.
                if (channel.HasValue && member?.LpHierarchyTypeId != channel)
                {
                    continue;
                }
                var dealerCaptureIds = dealerEvaluations.Select(x => x.CommissionInfOidRef).Distinct().ToList();
                // Keys are element names, or the element id as text when no element matches.
                // Amount sums the results and Volume counts them, e.g. three results of 10, 20 and
                // 5 for one element give Amount 35 and Volume 3.
                var elementAmounts = dealerEvaluations
                    .GroupBy(x => elements.FirstOrDefault(el => el.ID == x.ElementID)?.Name ?? Convert.ToString(x.ElementID))
                    .ToDictionary(g => g.Key, g => new EvaluatedElementDetails { ElementName = g.Key, Amount = g.Sum(x => x.Amount), Volume = g.Count() });
                // Channel is the member's hierarchy type text, or null when the dealer has no
                // channel member record.
                rows.Add((dealerEvaluations.Key, member?.LpHierarchyType, dealerEvaluations.ToList(),
                          captures.Where(c => dealerCaptureIds.Contains(c.ID)).ToList(), elementAmounts));
            }
            return rows;
        }
        /// <summary>
        /// Maps requests from GetSystemChannelMemberCode of the lookup integration into
        /// RedeemRequest items, carrying only the ID, dealer code and quantity.
        /// </summary>
        public async Task<List<RedeemRequest>> GetRequestedToRedeemPointsList()
        {
            List<RedeemRequestDummyData> lstRedeemRequest = await LopkupsIntegration.GetSystemChannelMemberCode();
            var selectList = lstRedeemRequest.Select(req => new RedeemRequest
            {
                ID = req.ID,
                DealerCode = req.DealerCode,
                Quantity = req.Quantity,

            })
                   .ToList();
            await LongRunningOperationAsync();
            return selectList.ToList();
        }
        /// <summary>
        /// Copies the CommissionDummyData points record for the dealer code into a new PointsInfo,
        /// field by field.
        /// </summary>
        public async Task<PointsInfo> GetPointsInfo(string dealerCode)
        {
            var result = CommissionDummyData.GetPointsInfo(dealerCode);
            await LongRunningOperationAsync();
            return new PointsInfo
            {
                PointID = result.PointID,
                AvailablePoints = result.AvailablePoints,
                ExtensionData = result.ExtensionData,
                Name = result.Name,
                RedeemedPoints = result.RedeemedPoints,
                ReservedPoints = result.ReservedPoints,
                TierId = result.TierId,
                TotalPoint = result.TotalPoint
            };
        }

        /// <summary>
        /// The result comes from CommissionDummyData.SubmitPointRedemption; any exception gives
        /// false.
        /// </summary>
        public async Task<bool> SubmitPointRedemption(string agent, List<RedeemRequest> lstRequest)
        {
            try
            {
                await LongRunningOperationAsync();
                return DummyData.CommissionDummyData.SubmitPointRedemption();
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the failed payout report from payouts whose status id equals 3, one row per
        /// payout, then filters the rows by dealer criteria and date. Distributor names resolve
        /// only through the dealers from the filtered requester lookup and the class matching the
        /// distributor name, so without those filters Distributor is empty. Exceptions are
        /// rethrown.
        /// </summary>
        public async Task<List<FailedPayoutCommissionReport>> GetFailedPayoutCommissions(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int requesterId)
        {
            List<FailedPayoutCommissionReport> result = new List<FailedPayoutCommissionReport>();
            
            try
            {
                // Extends the upper date by a day minus a millisecond, so a midnight dateTo covers
                // that whole day.
                if (dateTo.HasValue)
                    dateTo = dateTo.Value.AddDays(1).AddMilliseconds(-1);
                // Any dealer, distributor, region or segment filter, or an area other than "0",
                // turns on dealer filtering, and only then are requesters fetched.
                var hasDealercriteria = !string.IsNullOrWhiteSpace(dealer) || !string.IsNullOrWhiteSpace(distributor) || (area != null && area != "0") || regionId > 0 || segmentId > 0;
                var dealerList = hasDealercriteria ? (await LopkupsIntegration.GetRequesterDetailsWithFilter(dealer, distributor??null, area??null, regionId, segmentId)).ToList() : new List<RequesterDto>();
                //Get distributor HASH
                var distributorList = (await LopkupsIntegration.GetChannelMemberClass())?.Where(c => String.IsNullOrEmpty(distributor)==false && c.Name.Equals(distributor, StringComparison.OrdinalIgnoreCase)==true)?.ToList();

                // Keyed by dealer code. Duplicate codes make ToDictionary throw, and the catch
                // rethrows.
                var dealerhash = (dealerList.Select(d => new
                {
                    DealerCode = d.Code,
                    Distributor = d.DistributerId,
                    SalesPerson = d.SalespersonRequester,
                    RequesterID = d.Id
                }
                    ))?.ToDictionary(h => h.DealerCode,h=>h);
                var dealerCodeList = dealerhash.Keys.ToList();

                // Maps class id to name for the matching distributor. It is empty when no
                // distributor name was given or none matched.
                var distributorHash = ((distributorList!=null && distributorList.Count>0) ? (distributorList.Select(d => new
                {
                    ID = d.Id,
                    Name = d.Name
                }
                ))?.ToDictionary(h => h.ID, h => h.Name) : new Dictionary<long, string>()) ?? new Dictionary<long, string>();

                // One planner value is looked up for the whole report and set on every row.
                var plannerCode = (await unityOfWork.Users1.SearchRequesterAgent(null, new AgentSearchObject
                {
                    RequesterID = String.IsNullOrEmpty(dealer)==false ? requesterId : ((new List<long>() { requesterId, 4 }).Contains(requesterId) ? requesterId : -1),
                })).FirstOrDefault();

                IReadOnlyList<PayoutTransaction> PayoutTransactions = (await this.unityOfWork.PayoutTransactions.ListAllAsync(p => p.PaymentStatusId == 3)) ?? new List<PayoutTransaction>();
                if(PayoutTransactions.Count !=0)
                {
                    foreach(var items in PayoutTransactions)
                    {
                        // One actualization query per payout sets the row type: any actualization
                        // marks the row as a redeem request status change, and none marks it as a
                        // commission payout.
                        var checkActualizationExists = await unityOfWork.PayoutTransactionActualizations.ListAllAsync(px => px.PayoutTransactionId == items.ID);
                        FailedPayoutCommissionReport failedPayoutCommissionReport = new FailedPayoutCommissionReport();
                        failedPayoutCommissionReport.DealerCode = items.DealerCode;
                        failedPayoutCommissionReport.DateTime = items.CreatedAt ?? items.CreatedDate;
                        failedPayoutCommissionReport.NetSales = items.GrossAmount;
                        // Empty unless the dealer is in the filtered requester set and its
                        // distributor id is in distributorHash.
                        failedPayoutCommissionReport.Distributor = (dealerhash.ContainsKey(failedPayoutCommissionReport.DealerCode) && distributorHash.ContainsKey(dealerhash[failedPayoutCommissionReport.DealerCode].Distributor))? distributorHash[dealerhash[failedPayoutCommissionReport.DealerCode].Distributor]:"";

                        failedPayoutCommissionReport.Commission = items.Amount;
                        failedPayoutCommissionReport.Taxes = items.SchemaVAT;
                        failedPayoutCommissionReport.TransactionType = (checkActualizationExists.Count > 0) ? "Redeem Request Status Change" : "Commission Payout";
                        failedPayoutCommissionReport.Status = "Rejected";
                        failedPayoutCommissionReport.Message = items.PaymentDescription;
                        failedPayoutCommissionReport.CommssionID = items.ID;
                        failedPayoutCommissionReport.PayoutTransactionID = items.ID;
                        failedPayoutCommissionReport.Planner = plannerCode;


                        result.Add(failedPayoutCommissionReport);
                    }
                }

                // Filtering runs after all rows are built. The dealer test applies only with
                // dealer criteria, and both date bounds are optional and inclusive.
                result = result
                   .Where(item => ((!hasDealercriteria || dealerCodeList.IndexOf(item.DealerCode) != -1) &&
                                    (dateFrom.HasValue == false || item.DateTime >= dateFrom) &&
                                    (dateTo.HasValue == false || item.DateTime <= dateTo)
                                    )
                   )
                   .ToList();
                return result;
            }
            catch (Exception ex)
            { 
                throw;
            }

            return result;
        }
        /// <summary>
        /// Puts an existing payout back to in progress and saves it; no payout call is made here. A
        /// missing payout or any exception returns IsSuccess false with a message instead of
        /// throwing.
        /// </summary>
        public async Task<ResponseResult> ResubmitPayoutCommission(long payoutTransactionID)
        {
            var result = new ResponseResult();

            try
            {
                var transaction = await unityOfWork.PayoutTransactions.GetByIdAsync(payoutTransactionID);
                if (transaction != null && transaction.ID > 0)
                {
                        transaction.PaymentStatusId = (byte)PaymentStatusEnum.Payment_In_progress;
                        await this.unityOfWork.PayoutTransactions.UpdateAsync(transaction);
                        await this.unityOfWork.CompleteAsync();
                        result.IsSuccess = true;
                }
                else
                {
                    result.IsSuccess = false;
                    result.ErrorMessage = "Payout transaction not found";
                }

                return result;
            }
            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
           
        }
        /// <summary>
        /// Builds one row per distinct requester from the filtered lookup, fetching points from
        /// GetPointsInfo one dealer at a time. With summary set, each row also gets the distributor
        /// name from the channel member classes, or empty text when the distributor id has no
        /// class.
        /// </summary>
        public async Task<List<DealerDailyReportItem>> GetDealerDailyReport(string distributor, string area, int regionId,int segmentId,string dealer,bool summary)
        {
            List <DealerDailyReportItem> dealerDailyReportItemList = new List <DealerDailyReportItem>();


                    var requesterClasses = await LopkupsIntegration.GetChannelMemberClass();
                    var requestersListO = (await LopkupsIntegration.GetRequesterDetailsWithFilter(dealer, distributor, area, regionId, segmentId)).ToList();

                    // Distinct compares code, distributor, address and region together, so a
                    // dealer code listed with different addresses yields more than one row.
                    var requestersList = requestersListO.Select(x => new {
                           Code = x.Code, 
                           DistributerId = x.DistributerId,
                           Address = x.Address,
                           RegionID = x.RegionID
                    }).Distinct();




                    var areas = await LopkupsIntegration.GetSystemAreas();
                    var lstAreas = areas.Where(x => !String.IsNullOrEmpty(x.Name)).Select(x => x.Name).ToList();




                    var Regions = await LopkupsIntegration.GetSystemRegion();
                    var lstRegions = Regions.Select(c => new LookupView
                    {
                        Id = c.Id,
                        Name = c.Name
                    }).ToList();
            
                    foreach (var dealerobj in requestersList)
                    {
                        var pointsInfo = await GetPointsInfo(dealerobj.Code);

                        var reportItem = new DealerDailyReportItem()
                        {
                            DealerCode = dealerobj.Code,
                            TotalRedeemedPoints = pointsInfo.ReservedPoints,
                            TotalEarnedPoints = pointsInfo.TotalPoint,

                        };
                 
                        if (summary)
                        {
                            var distributorObj = requesterClasses.FirstOrDefault(c => c.Id == dealerobj.DistributerId);
                            reportItem.Distributor = distributorObj != null ? distributorObj.Name : String.Empty;
                        }
                        dealerDailyReportItemList.Add(reportItem);
                }
            
            return dealerDailyReportItemList;
        }
        #endregion
    }
}

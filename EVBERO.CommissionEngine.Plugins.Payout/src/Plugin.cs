/*
 * Builds the payout data-fetch payload and returns it to the plugin host as JSON text. RunAsync
 * first fills the requester list from values written in the code, then awaits a query on the unit
 * of work for evaluation results. It serializes the combined DTO and stores it in the result's
 * context data along with a success status. If any step throws, it stores a failed status and the
 * exception message instead, and still returns normally. The incoming data bag is never read, so
 * the output depends only on the fixed requester list and the current evaluation results.
 */
using AutoMapper;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
using EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.OT.Dtos;
using EVBERO.PluginHost.Common.DataContract;
using EVBERO.PluginHost.Common.DataContract.Adapter;
using EVBERO.PluginHost.Common.DataContract.Plugin;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Loader;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Plugins.PayoutManager.DataFetch.OT
{
    /// <summary>
    /// The host supplies the unit of work and the logger through the constructor. The unit of work
    /// is the only source of stored data this plugin reads.
    /// </summary>
    public class Plugin : IBasePluginAsync
    {
        private int _pluginID;
        public int PluginID { get { return _pluginID; } set { _pluginID = value; } }
        public Microsoft.Extensions.Logging.ILogger Logger { get; }
        private readonly IUnitOfWork unitOfWork;


        public Plugin( IUnitOfWork unitOfWork, Microsoft.Extensions.Logging.ILogger<Plugin> logger, IMapper mapper)
        {
            this.unitOfWork = unitOfWork;
            Logger = logger;
        }

        /// <summary>
        /// Callers should check Plugin_Process_Status before reading the payload key. The payload
        /// is present on success, and for failures during fetching or serializing it is absent.
        /// </summary>
        public async Task<AdapterResult> RunAsync(DataBag<dynamic> adapterDataBag)
        {
            AdapterResult result = new AdapterResult();
            try
            {


                DateTime stDate = DateTime.Now;
                PayoutDataFetchDto payoutDataFetch = new PayoutDataFetchDto();
                payoutDataFetch.Requesters = GetListRequester();
                payoutDataFetch.DitinctCycleTrasactions= await GetListDitinctCycleTrasactions();
                //<Calculating time duration>
                TimeSpan DateDiff = DateTime.Now - stDate;
                //</Calculating time duration>
                string jsonString = JsonConvert.SerializeObject(payoutDataFetch);
                // Newtonsoft's default settings keep property names as declared, such as
                // DitinctCycleTrasactions. A null CycleRunId or SchemaId is written as JSON null.
                result.ResultBag.ContextData.Add(Constant.Plugin_Process_Key_PayoutDataFetch, jsonString);
                // The success status is added only after the payload, so an exception in fetching
                // or serializing never leaves a success entry behind.
                result.ResultBag.ContextData.Add(Constant.Plugin_Process_Status, Constant.Plugin_Process_Status_Success);
            }
            catch (Exception ex)
            {
                // Only the exception's message is kept, not its type or stack trace.
                result.ResultBag.ContextData.Add(Constant.Plugin_Process_Status, Constant.Plugin_Process_Status_Faild);
                result.ResultBag.ContextData.Add(Constant.Plugin_Process_Status_Faild_Reason, ex.Message);
            }
            // The method returns instead of rethrowing, so the host learns of failures only
            // through the status entry.
            return result;
        }

        /// <summary>
        /// The requesters are built from literal values, not loaded through the unit of work. Each
        /// call returns a new list of seven entries. Id is never set, so every entry carries 0.
        /// </summary>
        private List<RequesterDto> GetListRequester()
        {
            List<RequesterDto> requesterDtos = new List<RequesterDto>();
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_Dealer_1", Code = "ADE1", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 5, ProcessRequesterID = 1, RequesterPayoutId = 1, PostpaidTarget = 1000, PrepaidTarget = 15, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = true });
            // This is the only entry with RequesterPayoutId 2. Each of the other entries uses 1.
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_Dealer_1", Code = "IEA", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 1, ProcessRequesterID = 1, RequesterPayoutId = 2, PostpaidTarget = 1000, PrepaidTarget = 50, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = false });
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_Dealer_1", Code = "IGA", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 1, ProcessRequesterID = 1, RequesterPayoutId = 1, PostpaidTarget = 1000, PrepaidTarget = 50, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = false });
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_Dealer_1", Code = "ISG", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 5, ProcessRequesterID = 1, RequesterPayoutId = 1, PostpaidTarget = 1000, PrepaidTarget = 25, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = false });
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_Dealer_1", Code = "OFL", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 1, ProcessRequesterID = 1, RequesterPayoutId = 1, PostpaidTarget = 1000, PrepaidTarget = 50, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = true });
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_Distributor_1", Code = "ADI1", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 5, ProcessRequesterID = 1, RequesterPayoutId = 1, PostpaidTarget = 1000, PrepaidTarget = 15, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = true });
            requesterDtos.Add(new RequesterDto() { Name = "DEMO_SalesPerson_1", Code = "ASP1", RegionID = 1, RequesterClassId = 1, DistributerId = 1, SegmentId = 5, ProcessRequesterID = 1, RequesterPayoutId = 1, PostpaidTarget = 1000, PrepaidTarget = 15, PrepaidTargetStartDate = new DateTime(2021, 1, 1), PrepaidTargetEndDate = new DateTime(2022, 12, 1), CommissionPrepaidMSISDN = "0700000000", EReloadAccountNumber = "0700000000", RefillMSISDN = "0700000000", IsMonthlyCommission = true });


            return requesterDtos;
        }

        /// <summary>
        /// Reduces unpaid evaluation results to distinct (run id, schema id) pairs. The result list
        /// is empty, never null, when nothing matches.
        /// </summary>
        private async Task<List<DitinctCycleTrasactionsDto>> GetListDitinctCycleTrasactions()
        {
            // The filter selects rows not yet marked as payment transferred whose StatusID is
            // exactly 4 or 7. Any other status is excluded even if the row is unpaid.
            var evaluationResults = await unitOfWork.EvaluationResults
    .ListAllAsync(p => !p.IsPaymentTransfered && (p.StatusID == 4 || p.StatusID == 7));

            List<DitinctCycleTrasactionsDto> cycleTransactions = new List<DitinctCycleTrasactionsDto>();
            // If the query returns null or no rows, the empty list created above is returned, so
            // the JSON shows [] rather than null.
            if (evaluationResults != null && evaluationResults.Count > 0)
                 cycleTransactions = evaluationResults
                    .Select(p => new { CycleTransactionID = p.CycleTransactionID ?? p.CycleTransactionsId, p.SchemaID })
                    .Distinct()
                    .Select(p => new DitinctCycleTrasactionsDto()
                {
                    CycleRunId = p.CycleTransactionID,
                    SchemaId = p.SchemaID
                }).ToList();

            return cycleTransactions;
        }


    }

}

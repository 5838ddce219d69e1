/*
 * Pulls new order, upgrade and payment records, hands them to the instant commission service for
 * validation and storage, and records a dump trial marking where the next pull should start. Each
 * data endpoint reads the last trial for its dump type (1 orders, 2 upgrades, 3 payments) and
 * fetches records from that trial's TargetDate, or five years back, up to now. It then stamps sync
 * times on the previous trial, adds a new trial and commits through unitOfWorkkw.
 * GetNextTargetDate derives the new trial's date from the service result. PayoutManger instead
 * asks a plug-in host to run a payout task and passes its response back.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.DataManager.Controllers
{

    [AllowAnonymous]
    [ClaimRequirement("","")]
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{version:apiVersion}/[controller]/[Action]")]
    public class CommissionDataManagerController : ControllerBase
    {
        /// <summary>
        /// Dump trial reads, the new trial inserts and the CompleteAsync commit all go through this
        /// field, while the history integrations and error logging use unitOfWork.
        /// </summary>
        private readonly IUnitOfWork unitOfWorkkw;
        private readonly IUnitOfWork unitOfWork;
        private readonly IInstantCommissionService _instantCommissionService;

        public CommissionDataManagerController(IUnitOfWork unitOfWorkkw, IUnitOfWork unitOfWork, IInstantCommissionService instantCommissionService)
        {
            this.unitOfWorkkw = unitOfWorkkw;
            this.unitOfWork = unitOfWork;
            _instantCommissionService = instantCommissionService;
        }

        [HttpPost]
        public async Task<IActionResult> OrderDataManager()
        {


            try
            {
                
                // Dump type 1 is used for orders; with no earlier trial, the start date falls back
                // to five years before now.
                var  lastactivationsuccess = unitOfWorkkw.DumpTrials.GetLastDumpTrial(1);
                List<Dictionary<string, string>> listParameters = await OrderHistoryIntegration.GetNewOrderss(unitOfWork, lastactivationsuccess?.TargetDate ?? DateTime.Now.AddYears(-5), DateTime.Now.AddMilliseconds(1));
               
                // An empty fetch returns 204 before any trial is touched, so no new trial is
                // written and the next call starts from the same date.
                if (listParameters.Count <= 0)
                {
                    return NoContent();
                }                
                // This edit and the SyncEndDate stamp below are tracked changes that are saved
                // only by the CompleteAsync call. An exception in between jumps to the catch,
                // which never commits.
                if (lastactivationsuccess != null)
                    lastactivationsuccess.SyncStartDate = DateTime.Now;

                var notifySIMActivationResult = await _instantCommissionService.ValidateAndAddCommissionData(InstantCommissionTypeEnum.SIMActivationData, listParameters);

                // The single service result is wrapped in a one-element list, so the last result
                // and the only result are the same.
                DateTime? nextTargetDate = GetNextTargetDate(new List<PayInstantCommissionResult> { notifySIMActivationResult });

                // Stores the next start point for dump type 1; a null nextTargetDate is stored as
                // is.
                unitOfWorkkw.DumpTrials.Add(new DumpTrials()
                {
                    TargetDate = nextTargetDate,
                    DumpTypeID = 1
                });


                if (lastactivationsuccess != null)
                    lastactivationsuccess.SyncEndDate = DateTime.Now;
                await unitOfWorkkw.CompleteAsync();




                return Ok(notifySIMActivationResult);
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged; the exception message is returned in the 400
                // body instead.
                unitOfWork.Logs.LogToDbNONAsync(null, "DataManger Exception", LogType.Error, ex.StackTrace, "");
                return BadRequest(ex.Message);
            }
        }



        [HttpPost]
        public async Task<IActionResult> PaymentDataManager()
        {

            try
            {
                // Dump type 3 marks payment pulls; the flow matches OrderDataManager apart from
                // the integration and the commission type.
                var lastactivationsuccess = unitOfWorkkw.DumpTrials.GetLastDumpTrial(3);
                List<Dictionary<string, string>> listParameters = await PaymentHistoryIntegration.GetNewPaymentss(unitOfWork, lastactivationsuccess?.TargetDate ?? DateTime.Now.AddYears(-5), DateTime.Now.AddMilliseconds(1));

                if (listParameters.Count <= 0)
                {
                    return NoContent();
                }
                if (lastactivationsuccess != null)
                    lastactivationsuccess.SyncStartDate = DateTime.Now;

                var notifySIMActivationResult = await _instantCommissionService.ValidateAndAddCommissionData(InstantCommissionTypeEnum.OpenPaymentFieldSalesInfo, listParameters);

                DateTime? nextTargetDate = GetNextTargetDate(new List<PayInstantCommissionResult> { notifySIMActivationResult });

                unitOfWorkkw.DumpTrials.Add(new DumpTrials()
                {
                    TargetDate = nextTargetDate,
                    DumpTypeID = 3
                });


                if (lastactivationsuccess != null)
                    lastactivationsuccess.SyncEndDate = DateTime.Now;
                await unitOfWorkkw.CompleteAsync();




                return Ok(notifySIMActivationResult);
            }
            catch (Exception ex)
            {
                unitOfWork.Logs.LogToDbNONAsync(null, "DataManger Exception", LogType.Error, ex.StackTrace, "");
                return BadRequest(ex.Message);
            }
        }



        [HttpPost]
        public async Task<IActionResult> PayoutManger()
        {
            try
            {
                // The payout process (2006) runs on the plug-in host; its answer is reported as given.
                var tasks = new List<object> { new { ProcessId = 2006, GroupId = Guid.NewGuid() } };
                // Posts a single task, with process 2006 and a fresh group id, to Task/Run on the
                // host named by the PluginHostURL environment variable.
                var result = await EVBERO.Utilities.RESTAPIWrapper.Call<EVBERO.PluginHost.Core.DataContract.TaskProcessResponse>(Environment.GetEnvironmentVariable("PluginHostURL"), "Task/Run", "", null, tasks, EVBERO.Utilities.RESTAPIWrapper.RESTType.POST);
                // Success needs a non-null, successful response whose first task reports the
                // completed status constant; anything else returns 400 carrying the response,
                // which may be null.
                if (!(result != null && result.IsSuccess && result.Tasks != null && result.Tasks.Count > 0
                    && result.Tasks[0].StatusId == EVBERO.PluginHost.Common.DataContract.Constant.Task_Process_Status_Completed))
                    return BadRequest(result);
                return Ok(result);
            }
            catch (Exception ex)
            {
                // Unlike the data endpoints, failures here are not written to the database log.
                return BadRequest(ex.Message);
            }
        }

        [HttpPost]
        public async Task<IActionResult> UpgradeDataManger()
        {


            try
            {

                // Dump type 2 marks upgrade pulls.
                var  lastactivationsuccess = unitOfWorkkw.DumpTrials.GetLastDumpTrial(2);
                List<Dictionary<string, string>> listParameters = await UpgradeHistoryIntegration.GetNewUpgrades(unitOfWork, lastactivationsuccess?.TargetDate ?? DateTime.Now.AddYears(-5), DateTime.Now.AddMilliseconds(1));

                if (listParameters.Count <= 0)
                {
                    return NoContent();
                }
                      
                if (lastactivationsuccess != null)
                    lastactivationsuccess.SyncStartDate = DateTime.Now;

                var notifySIMActivationResult = await _instantCommissionService.ValidateAndAddCommissionData(InstantCommissionTypeEnum.SIMUpgradeData, listParameters);

                DateTime? nextTargetDate = GetNextTargetDate(new List<PayInstantCommissionResult> { notifySIMActivationResult });

                unitOfWorkkw.DumpTrials.Add(new DumpTrials()
                {
                    TargetDate = nextTargetDate,
                    DumpTypeID = 2
                });


                if (lastactivationsuccess != null)
                    lastactivationsuccess.SyncEndDate = DateTime.Now;
                await unitOfWorkkw.CompleteAsync();




                return Ok(notifySIMActivationResult);
            }
            catch (Exception ex)
            {
                unitOfWork.Logs.LogToDbNONAsync(null, "DataManger Exception", LogType.Error, ex.StackTrace, "");
                return BadRequest(ex.Message);
            }
        }
        /// <summary>
        /// Starts from the last result's NotifyDate and scans the results in order. The first
        /// result that failed without being a duplicate returns its NotifyDate minus one
        /// millisecond. For example, with results [success 10:00, failure 10:05, success 10:10],
        /// the value is 10:04:59.999. With all successes or duplicate failures, the value is 10:10.
        /// An empty list throws on the index, and a qualifying failure with a null NotifyDate
        /// throws on .Value.
        /// </summary>
        private DateTime? GetNextTargetDate(List<PayInstantCommissionResult> notifySIMActivationResults)
        {
            DateTime? nextTargetDate = notifySIMActivationResults[notifySIMActivationResults.Count-1].NotifyDate;
            for (int i = 0; i < notifySIMActivationResults.Count; i++)
            {
                if (notifySIMActivationResults[i].IsSuccess == false && notifySIMActivationResults[i].IsDuplicate == false)
                {
                    {
                        nextTargetDate = notifySIMActivationResults[i].NotifyDate.Value.AddMilliseconds(-1);
                        return nextTargetDate;
                    }
                }
            }

            return nextTargetDate;
        }





    }

}

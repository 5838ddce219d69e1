/*
 * Puts the instant-commission service behind HTTP: each action forwards its input to
 * IInstantCommissionService and returns what it gives back. The POST actions catch any exception
 * and answer 400 with only its message. ConfirmCommission and UnlockCommission return the
 * service's bool as is, so their exceptions reach the framework. The controller holds no state
 * beyond the injected service.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace EVBERO.CommissionEngine.ExtentionServices.ServiceHost.API
{
    /// <summary>
    /// Routes take the form api/v1.0/Commission/NotifyActivation, with the action name filling the
    /// [Action] segment. AllowAnonymous lets every action through without a signed-in user.
    /// </summary>
    [AllowAnonymous]
    [ClaimRequirement("", "")]
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{version:apiVersion}/[controller]/[Action]")]
    public class CommissionController : ControllerBase
    {

        private readonly IInstantCommissionService _instantCommissionService;

        public CommissionController(IInstantCommissionService instantCommissionService)
        {
            this._instantCommissionService = instantCommissionService;
        }

        [HttpPost]
        public async Task<IActionResult> NotifyActivation()
        {
            try
            {
                // The action takes no parameters, so the request body is never read; the service
                // gets an empty string.
                List<CycleTransactionSchema> result = await this._instantCommissionService.PayInstantCommission("");

                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }


        [HttpPost]
        public async Task<IActionResult> NotifyActivationScheduled(int cycleid)
        {
            try
            {
                // cycleid is a simple type without [FromBody], so it binds from the query string;
                // if it is absent it binds as 0 and reaches the service unchanged.
                List<CycleTransactionSchema> result = await this._instantCommissionService.PayScheduledCommission(cycleid);

                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Returns the NotifyDate of the first result that neither succeeded nor was a duplicate,
        /// less one millisecond, or else the last result's date. For example, a first failure dated
        /// 10:00:00.000 gives 09:59:59.999. An empty list throws on the last-index read, and a
        /// failing entry with a null date throws on .Value.
        /// </summary>
        private DateTime? GetNextTargetDate(List<PayInstantCommissionResult> notifySIMActivationResults)
        {
            DateTime? nextTargetDate = notifySIMActivationResults[notifySIMActivationResults.Count - 1].NotifyDate;

            for (int i = 0; i < notifySIMActivationResults.Count; i++)
            {
                if (!notifySIMActivationResults[i].IsSuccess && !notifySIMActivationResults[i].IsDuplicate)
                {
                    nextTargetDate = notifySIMActivationResults[i].NotifyDate.Value.AddMilliseconds(-1);
                    return nextTargetDate;
                }
            }
            return nextTargetDate;
        }

        // Called over HTTP by the calculator's CommissionInstantManager (ExtendedServicesURL + "/Commission/...").
        // Its leading "/" drops the base URL's path, so the actions answer at /Commission/... as well.
        [HttpGet]
        [HttpGet("/Commission/[action]")]
        public async Task<bool> ConfirmCommission(long cycleTransactionID)
        {
            return await this._instantCommissionService.ConfirmCommission(cycleTransactionID);
        }

        [HttpGet]
        [HttpGet("/Commission/[action]")]
        public async Task<bool> UnlockCommission(long cycleTransactionID)
        {
            return await this._instantCommissionService.UnlockCommission(cycleTransactionID);
        }

        #region "CMS Notify events"


        [HttpPost]
        public async Task<IActionResult> AddCommissionData(InstantCommissionTypeEnum _instantCommissionType,List<Dictionary<string,string>> listParameters)
        {
            try
            {
                List<PayInstantCommissionResult> result = new List<PayInstantCommissionResult>();

                // The whole list goes through one service call, and its single result is wrapped
                // in a list.
                PayInstantCommissionResult objResult = await this._instantCommissionService.ValidateAndAddCommissionData(_instantCommissionType, listParameters);
                result.Add(objResult);

                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion

        [HttpPost]
        public async Task<IActionResult> TrialCalculation(InstantCommissionTypeEnum _instantCommissionType, List<Dictionary<string,string>> listParameters)
        {
            try
            {
                List<EvaluationResult> result = new List<EvaluationResult>();

                // Each dictionary is evaluated as its own order. If any call throws, the results
                // gathered so far are dropped and only the message is returned.
                foreach (Dictionary<string,string> param in listParameters)
                {
                    List<EvaluationResult> objResult = await this._instantCommissionService.CalculateOrderCommission(_instantCommissionType, param);
                    result.AddRange(objResult);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}

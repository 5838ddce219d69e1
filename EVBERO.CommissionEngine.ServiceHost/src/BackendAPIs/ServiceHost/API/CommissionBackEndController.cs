/*
 * Serves the commission engine's back-end operations over HTTP: approving, rejecting and
 * suspending cycle transactions and schemas, querying summaries, reports and payouts, points
 * redemption, cycle scheduling and the intake of sales history records. Most actions pass their
 * bound parameters unchanged to the injected ICommissionServiesBackEndAPI and return its awaited
 * result with 200 OK, turning any exception into 400 Bad Request. The intake actions first build
 * CommissionInfoCapture records from typed DTOs or loose key/value rows. ProcessHistoryData then
 * queues a Hangfire fire-and-forget job for whatever the service reports back. Apart from injected
 * services, the only shared state is the static random generator and its lock.
 */
using AutoMapper;
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.BackendAPIs.ServiceHost.APIs.Models;
using EVBERO.CommissionEngine.Common;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.DataManager.HangFire;
using EVBERO.CommissionEngine.ExtentionServices.Services.Implementation;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static EVBERO.CommissionEngine.ExtentionServices.Services.Implementation.InstantCommissionService;
using UpgradeHistoryDto = EVBERO.CommissionEngine.BackendAPIs.ServiceHost.APIs.Models.UpgradeHistoryDto;

namespace EVBERO.CommissionEngine.BackendAPIs.ServiceHost.API
{
    /// <summary>
    /// Each action is routed by its own method name under a versioned prefix, so for version 1.0
    /// GetAllSchemas is reached at api/v1.0/CommissionBackEnd/GetAllSchemas. Under [ApiController]
    /// binding inference, simple parameters such as ids, strings, enums and dates come from the
    /// query string, while a list of DTOs is read from the JSON request body. Values that fail to
    /// bind, such as a non-numeric id, are answered with 400 before the action body runs.
    /// </summary>
    [AllowAnonymous]
    [ClaimRequirement("", "")]
    [ApiController]
    [ApiVersion("1.0")]
    [Route("api/v{version:apiVersion}/[controller]/[Action]")]
    public class CommissionBackEndController : ControllerBase
    {
        /// <summary>
        /// Does the actual commission work; around its calls the controller adds only date parsing,
        /// record construction and error translation.
        /// </summary>
        private readonly ICommissionServiesBackEndAPI commissionServies;
        /// <summary>
        /// Only ProcessHistoryData uses it, to queue a fire-and-forget job after the service
        /// returns completed records.
        /// </summary>
        private readonly IHangfireTestJobService _hangefireTestService;
        /// <summary>
        /// Only the Hbb, Postpaid and Prepaid generator actions use it, to map remote history
        /// models into CommissionInfoCapture lists.
        /// </summary>
        private readonly IMapper _mapper;
        /// <summary>
        /// Static, so one lock covers every controller instance and every request; it serialises
        /// access to the shared random field, because a System.Random instance must not be used by
        /// several threads at once.
        /// </summary>
        private static object syncObj = new object();
        /// <summary>
        /// Shared generator that stays null until InitRandomNumber assigns a seeded one or
        /// GenerateRandomNumber lazily creates a default one.
        /// </summary>
        private static Random random;

        #region builder

        /// <summary>
        /// ASP.NET Core builds a controller per request and injects these three services, so only
        /// the static random members outlive a request.
        /// </summary>
        public CommissionBackEndController(IHangfireTestJobService hangfireTestService,
                                ICommissionServiesBackEndAPI _commissionServies,
                                IMapper mapper)
        {
            commissionServies = _commissionServies;
            _hangefireTestService = hangfireTestService;
            _mapper = mapper;
        }

        #endregion


        /// <summary>
        /// Passes the cycle transaction id, approver name and includeNonAchived flag straight to
        /// ApproveCycleTransaction and returns its result. As in most actions here, a thrown
        /// exception becomes 400 Bad Request whose body is just ex.Message, so the caller gets the
        /// text but not the exception type or stack.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ApproveCommissionTransaction(long commissionTransactionId, string approvedBy, bool includeNonAchived)
        {
            try
            {
                var result = await commissionServies.ApproveCycleTransaction(commissionTransactionId, approvedBy, includeNonAchived);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            } 
        }

        /// <summary>
        /// Rejects a whole cycle transaction by id; unlike the approval action, no approver name or
        /// flag is sent.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> RejectCommissionTransaction(long commissionTransactionId)
        {
            try
            {
                var result = await commissionServies.RejectCommissionTransaction(commissionTransactionId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Schema-level form of ApproveCommissionTransaction: it takes the same arguments plus
        /// schemaId and forwards them to ApproveCycleTransactionSchema to address one schema inside
        /// the cycle transaction.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ApproveCycleTransactionSchema(long commissionTransactionId, long schemaId, string approvedBy, bool includeNonAchived)
        {
            try
            {
                var result = await commissionServies.ApproveCycleTransactionSchema(commissionTransactionId,schemaId,approvedBy,includeNonAchived);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Schema-level rejection that takes only the two ids and forwards them to
        /// RejectCycleTransactionSchema.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> RejectCycleTransactionSchema(long commissionTransactionId, long schemaId)
        {
            try
            {
                var result = await commissionServies.RejectCycleTransactionSchema(commissionTransactionId, schemaId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Exposed as SuspendCommissionTransaction while calling SuspendCycleTransaction, the same
        /// naming split that the approval action has.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SuspendCommissionTransaction(long commissionTransactionId)
        {
            try
            {
                var result = await commissionServies.SuspendCycleTransaction(commissionTransactionId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Suspends one schema of a cycle transaction. It pairs with SuspendCommissionTransaction
        /// the way the schema approve and reject actions pair with their whole-transaction forms.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SuspendCycleTransactionSchema(long commissionTransactionId, long schemaId)
        {
            try
            {
                var result = await commissionServies.SuspendCycleTransactionSchema(commissionTransactionId, schemaId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a cycle transaction id and a status id to CheckCycleEligiblility and returns
        /// whatever the service decides. Both values bind from the query string even though the
        /// action is POST.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> CheckCycleEligiblility(long cycleTransactionID, long statusId)
        {
            try
            {
                var result = await commissionServies.CheckCycleEligiblility(cycleTransactionID, statusId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Lists commission cycles in a date window, filtered by approval status, schema, dealer,
        /// distributor, area, region and segment. Unlike the other date-taking actions, it receives
        /// the dates as raw strings and parses them here, so the accepted formats come from
        /// DateUtils.DATE_FORMATS rather than from model binding. Integer filters missing from the
        /// query bind to 0 and string filters bind to null; both reach the service unchanged for it
        /// to interpret.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionCycles(string dateFrom
                                                            , string dateTo
                                                            , int approvalStatus
                                                            , int schemaIdFilter
                                                            , string dealerCode
                                                            , string distributor
                                                            , string area
                                                            , int regionId
                                                            , int segmentId)
        {
            try
            {
                // Checked before parsing so that an absent or empty dateFrom gets its own message
                // instead of the generic format error.
                if (string.IsNullOrEmpty(dateFrom))
                {
                    throw new Exception("Date From should not be empty");
                }

                DateTime dateTimeFrom;
                // TryParseExact tries each pattern in DATE_FORMATS with the invariant culture, so
                // the server's locale does not change what is accepted. AllowWhiteSpaces lets
                // leading, trailing and inner whitespace through instead of failing the match.
                var dateTimeFromIsConverted = DateTime.TryParseExact(dateFrom
                                                                    , DateUtils.DATE_FORMATS
                                                                    , CultureInfo.InvariantCulture
                                                                    , DateTimeStyles.AllowWhiteSpaces
                                                                    , out dateTimeFrom);

                // Thrown rather than returned, so the single catch below builds the response for
                // every validation failure.
                if (!dateTimeFromIsConverted)
                {
                    throw new Exception("Date From Format is not supported");
                }

                // dateTo is checked only after dateFrom has parsed, so a request with both dates
                // missing reports only the dateFrom problem.
                if (string.IsNullOrEmpty(dateTo))
                {
                    throw new Exception("Date To should not be empty");
                }

                DateTime dateTimeTo;
                var dateTimeToIsConverted = DateTime.TryParseExact(dateTo
                                                                  , DateUtils.DATE_FORMATS
                                                                  , CultureInfo.InvariantCulture
                                                                  , DateTimeStyles.AllowWhiteSpaces
                                                                  , out dateTimeTo);

                // The same format check as for dateFrom, applied to the upper bound with its own
                // message.
                if (!dateTimeToIsConverted)
                {
                    throw new Exception("Date To Format is not supported");
                }



                // The service receives the two parsed DateTime values together with the filters
                // exactly as they were bound.
                var result = await commissionServies.GetCommissionCycles(dateTimeFrom
                                                                        , dateTimeTo
                                                                        , approvalStatus
                                                                        , schemaIdFilter
                                                                        , dealerCode
                                                                        , distributor
                                                                        , area
                                                                        , regionId
                                                                        , segmentId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                // Unlike most actions, this response appends ex.StackTrace to the message. For the
                // validation exceptions thrown above, that trace points into this method.
                return BadRequest(ex.Message + " Stack Trace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the schemas of one commission cycle for a distribution channel and dealer, with
        /// includeNonAchived passed through unchanged.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetAllSchemasPerCommissionCycle(int commissionCycleId, int distributionChannelId, string dealerCode, bool includeNonAchived)
        {
            try
            {
                var result = await commissionServies.GetAllSchemasPerCommissionCycle(commissionCycleId,distributionChannelId,dealerCode, includeNonAchived);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Calls GetCommissionSummary with false as its last argument, while GetCommissionSummaries
        /// makes the same call with true; the two actions take identical inputs. schemaId is
        /// nullable, so leaving it out of the query passes null to the service.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionSummary(long? schemaId, long columnsCount, long commissionCycleTransactionId, string dealerCode ,bool includeNonAchived)
        {
            try
            {
                var result = await commissionServies.GetCommissionSummary(schemaId, columnsCount,commissionCycleTransactionId,dealerCode, includeNonAchived,false);
                // Serialises the result with Json.NET first, using ReferenceLoopHandling.Ignore so
                // a property pointing back to an object already on the current path is skipped
                // instead of throwing. The action then returns that JSON text as a string result
                // rather than letting the framework serialise the object.
                return Ok(JsonConvert.SerializeObject(result, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Takes the same inputs as GetCommissionSummary but passes true as the final service
        /// argument and returns the result object directly, so the framework's own serialiser
        /// writes it.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionSummaries(long? schemaId, long columnsCount, long commissionCycleTransactionId, string dealerCode, bool includeNonAchived)
        {
            try
            {
                var result = await commissionServies.GetCommissionSummary(schemaId, columnsCount, commissionCycleTransactionId, dealerCode, includeNonAchived,true);              
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Returns the summary column definitions for a schema, with includeNonAchived passed just
        /// as the summary actions pass it.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionSummaryColumns(long schemaId ,bool includeNonAchived)
        {
            try
            {
                var result = await commissionServies.GetCommissionSummaryColumns(schemaId, includeNonAchived);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Detail-level counterpart of GetCommissionSummaryColumns that takes only the schema id.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionSummaryDetailsColumns(long schemaId)
        {
            try
            {
                var result = await commissionServies.GetCommissionSummaryDetailsColumns(schemaId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Forwards the cycle, schema and dealer values to GetCommissionData without conversion.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionData(long commissionCycle, long schemaId, string dealer)
        {
            try
            {
                var result = await commissionServies.GetCommissionData(commissionCycle, schemaId,dealer);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Takes only a dealer code; if it is absent from the query it binds to null and is
        /// forwarded as null.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetPendingCommissionCycles(string dealerCode)
        {
            try
            {
                var result = await commissionServies.GetPendingCommissionCycles(dealerCode);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Forwards the cycle, schema and dealer code to GetCommissionSimsPack in the same order as
        /// GetCommissionData does.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionSimsPack(long commissionCycle, long schemaId, string dealerCode)
        {
            try
            {
                var result = await commissionServies.GetCommissionSimsPack(commissionCycle, schemaId,dealerCode);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Parameterless read that returns every schema the service provides.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetAllSchemas()
        {
            try
            {
                var result = await commissionServies.GetAllSchemas();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Changes the evaluation status of a set of dealers within one cycle transaction and
        /// schema, recording changedBy. Sending the dealer codes as a list lets many dealers change
        /// status in one call.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ChangeEvaluationResultStatus(long cycleTransactionID, long schemaID, List<string> dealerCodes, long status, string changedBy)
        {
            try
            {
                var result = await commissionServies.ChangeEvaluationResultStatus(cycleTransactionID, schemaID, dealerCodes, status, changedBy);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        
        /// <summary>
        /// Unlike the message-only actions, this catch passes the exception object itself to
        /// BadRequest, so the response body is that exception as serialised by the framework.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetRequesterClasses()
        {
            try
            {
                var result = await commissionServies.GetRequesterClasses();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex);
            }
        }

        /// <summary>
        /// Uses the same error shape as GetRequesterClasses: the whole exception object goes into
        /// the 400 body.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetRegions()
        {
            try
            {
                var result = await commissionServies.GetRegions();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex);
            }
        }

        /// <summary>
        /// Parameterless lookup of areas that returns the whole exception object on failure, like
        /// GetRegions.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetAreas()
        {
            try
            {
                var result = await commissionServies.GetAreas();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex);
            }
        }

        /// <summary>
        /// Parameterless lookup of requester details that uses the same whole-exception error body.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetRequesterDetails()
        {
            try
            {
                var result = await commissionServies.GetRequesterDetails();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex);
            }
        }

        /// <summary>
        /// Awaits the service inside the Ok call. This behaves the same as the other actions, which
        /// first store the result in a local.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetDealerCommissionDetails(long commissionCycleTransactionID, long schemaID, string dealerCode, bool includeNonAchived)
        {
            try
            {
                return Ok(await commissionServies.GetDealerCommissionDetails(commissionCycleTransactionID, schemaID, dealerCode, includeNonAchived));
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Forwards the schema, cycle transaction and dealer to GetCommissionEarningsDetails.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetCommissionEarningsDetails(long schemaId, int commissionCycleTransactionId, string dealerCode)
        {
            try
            {
                var result = await commissionServies.GetCommissionEarningsDetails(schemaId, commissionCycleTransactionId, dealerCode);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// The dealer report actions take a nullable channel and nullable dates, so any of them can
        /// be left out of the query and reach the service as null.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetDealerGeneralReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                var results = await commissionServies.GetDealerGeneralReport(channel, dealerCode, fromDate, toDate);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Earnings counterpart of GetDealerGeneralReport, with the same four optional filters.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetDealerEarningsReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                var results = await commissionServies.GetDealerEarningsReport(channel, dealerCode, fromDate, toDate);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Revenue-share counterpart of the two dealer reports above, taking the same optional
        /// channel, dealer and date range.
        /// </summary>
        [HttpGet]

        public async Task<IActionResult> GetDealerRevenueShareReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                var results = await commissionServies.GetDealerRevenueShareReport(channel, dealerCode, fromDate, toDate);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #region Points Redemption
        /// <summary>
        /// Lists the requests waiting to redeem points; it takes no filter.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetRequestedToRedeemPointsList()
        {
            try
            {
                var results = await commissionServies.GetRequestedToRedeemPointsList();
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Returns points information for one dealer code.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetPointsInfo(string dealerCode )
        {
            try
            {
                var results = await commissionServies.GetPointsInfo(dealerCode);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Submits a batch of redemption requests on behalf of agent. agent comes from the query
        /// string and the RedeemRequest list comes from the JSON body.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SubmitPointRedemption(string agent, List<RedeemRequest> req)
        {
            try
            {
                var results = await commissionServies.SubmitPointRedemption(agent, req);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion



        #region Failed Transactions

        /// <summary>
        /// Lists failed payouts. The nullable dates let callers leave the range open at either end,
        /// while regionId, segmentId and requesterId bind to 0 when absent.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetFailedPayoutCommissions(DateTime? dateFrom
                                                                    , DateTime? dateTo
                                                                    , string distributor
                                                                    , string area
                                                                    , int regionId
                                                                    , int segmentId
                                                                    , string dealer
                                                                    , int requesterId)
        {
            try
            {
                var result = await commissionServies.GetFailedPayoutCommissions(dateFrom                                                                        
                                                                        , dateTo                                                                        
                                                                        , distributor
                                                                        , area
                                                                        , regionId
                                                                        , segmentId
                                                                        , dealer
                                                                        , requesterId);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Resubmits one payout by id. The service call returns no value, so success is an empty
        /// 200 and failure surfaces only as the exception message.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ResubmitPayoutCommission(long payoutTransactionID)
        {
            try
            {
                await commissionServies.ResubmitPayoutCommission(payoutTransactionID);
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        #endregion

        #region Get Dealer Daily Report

        /// <summary>
        /// Requests the dealer daily report for location filters and a dealer, passing the summary
        /// flag as the service's last argument.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetDealerDailyReport(string distributor                                                              
                                                              , string area
                                                              , int regionId
                                                              , int segmentId
                                                              , string dealer
                                                              , bool summary)
        {
            try
            {
                 var result = await commissionServies.GetDealerDailyReport(distributor                                                             
                                                             , area
                                                             , regionId
                                                             , segmentId
                                                             , dealer
                                                             , summary);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion

        #region Get Instant Comission Report

        /// <summary>
        /// groupType is an enum bound from the query string, so ASP.NET Core accepts either the
        /// member name or its numeric value.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetInstantCommissionReport(DateTime dateFrom
                                                                    , DateTime dateTo
                                                                    , string dealerCode
                                                                    , ReportGroupTypeEnum groupType)
        {
            try
            {
                 var result = await commissionServies.GetInstantCommissionReport(dateFrom
                                                                    , dateTo
                                                                    , dealerCode
                                                                    , groupType);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Takes the same parameters as GetInstantCommissionReport but forwards them to
        /// GetCommissionSummaryReport.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionSummaryReport(DateTime dateFrom
                                                                    , DateTime dateTo
                                                                    , string dealerCode
                                                                    , ReportGroupTypeEnum groupType)
        {
            try
            {
                var result = await commissionServies.GetCommissionSummaryReport(dateFrom
                                                                    , dateTo
                                                                    , dealerCode
                                                                    , groupType);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }


        /// <summary>
        /// Lists payout commissions using ten filters: an open-ended date range, distributor, area,
        /// region, segment, dealer, payment status, requester and cycle frequency.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetPayoutCommissions(DateTime? dateFrom
                                                            , DateTime? dateTo
                                                            , string distributor
                                                            , string area
                                                            , int regionID
                                                            , int segmentId
                                                            , string dealer
                                                            , int paymentStatus
                                                            , int requesterId
                                                            , long cycleFrequencyId
                                                            )
        {
            try
            {
                var results = await commissionServies.GetPayoutCommissions(dateFrom
                                                            , dateTo
                                                            , distributor
                                                            , area
                                                            , regionID
                                                            , segmentId
                                                            , dealer
                                                            , paymentStatus
                                                            , requesterId
                                                            , cycleFrequencyId);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Takes exactly the filters of GetPayoutCommissions and forwards them to
        /// GetTotalPayoutCommissionsByStatus, so a list and its per-status totals can be requested
        /// with the same query values.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetTotalPayoutCommissionsByStatus(DateTime? dateFrom
                                                            , DateTime? dateTo
                                                            , string distributor
                                                            , string area
                                                            , int regionID
                                                            , int segmentId
                                                            , string dealer
                                                            , int paymentStatus
                                                            , int requesterId
                                                            , long cycleFrequencyId
                                                            )
        {
            try
            {
                var results = await commissionServies.GetTotalPayoutCommissionsByStatus(dateFrom
                                                            , dateTo
                                                            , distributor
                                                            , area
                                                            , regionID
                                                            , segmentId
                                                            , dealer
                                                            , paymentStatus
                                                            , requesterId
                                                            , cycleFrequencyId
                                                            );
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion

        #region GetAllElement

        /// <summary>
        /// Passes Name and the nullable Id as given; leaving Id out sends null to the service.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetAllElement(string Name,long? Id)
        {
            try
            {
                var result = await commissionServies.GetAllElement(Name, Id);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion

        #region Activity
        /// <summary>
        /// Runs the service's real-time calculation for one channel member over a date range. The
        /// parameter is spelled dateform, so the query string has to use that spelling for the
        /// start date to bind.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> RealTimeCalculation(DateTime dateform, DateTime dateto,string channelMemberCode)
        {
            try
            {
                var result =await commissionServies.RealTimeCalculation(dateform, dateto, channelMemberCode);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        /// <summary>
        /// Uses the same dateform/dateto spelling as RealTimeCalculation and returns the member's
        /// performance from GetChannelMemberPerformanc.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetChannelMemberPerformanc(DateTime dateform, DateTime dateto, string  channelMemberCode)
        {
            try
            {
                var result = await commissionServies.GetChannelMemberPerformanc(dateform, dateto, channelMemberCode);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        /// <summary>
        /// Adds an ActivityTypeEnums value to the date range and member code before calling
        /// GetCommissionReport.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCommissionReport(DateTime dateform, DateTime dateto, string channelMemberCode, ActivityTypeEnums activityType)
        {
            try
            {
                var result = await commissionServies.GetCommissionReport(dateform, dateto, channelMemberCode,activityType);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion

        #region  Sort And Filter Functionality In Client Portal
        /// <summary>
        /// A POST action whose arguments are all simple types, so they bind from the query string,
        /// not the body. The route uses the spelling GetElememntSummary, while the service method
        /// is GetElementSummaryDetails.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> GetElememntSummary(DateTime dateFrom, DateTime dateTo, long elementId,string channelCode)
        {
            try
            {
                var results = await commissionServies.GetElementSummaryDetails(dateFrom, dateTo, elementId,channelCode);
                return Ok(results);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        #endregion

       #region Process Brocker Commissions
        /// <summary>
        /// The route name is ProcessInstantCalculation but the service method is
        /// ProcessDealersCommissions; both dates are nullable and are sent as given.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ProcessInstantCalculation(DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                var result = await commissionServies.ProcessDealersCommissions(fromDate, toDate);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Forwards the optional date range to ProcessInstantCommission.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ProcessInstantCommission(DateTime? fromDate, DateTime? toDate)
        {
            try
            {
                var result = await commissionServies.ProcessInstantCommission(fromDate, toDate);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> ChangeCommissionStatus(int newStatus)
        {
            try
            {
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Processes one dealer's targets for an optional date range through
        /// ProcessDealerTargetOfRange.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> ProcessDealerTargetOfRange(DateTime? fromDate, DateTime? toDate, string dealerCode)
        {
            try
            {
                var result = await commissionServies.ProcessDealerTargetOfRange(fromDate, toDate, dealerCode);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        #endregion

        [HttpPost]
        public async Task<IActionResult> ProcessData(InstantCommissionTypeEnum instantCommissionType
                                                    , List<Dictionary<string, string>> listParameters)
        {
            try
            {
                return Ok();
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }



        /// <summary>
        /// Replaces the shared generator with one seeded by seed, so later GenerateRandomNumber
        /// calls repeat the same sequence for the same seed.
        /// </summary>
        private static void InitRandomNumber(int seed)
        {
            random = new Random(seed);
        }

        /// <summary>
        /// Returns a value from 0 to max - 1 drawn from the shared generator; for max = 10 the
        /// result is 0 to 9. Random.Next throws when max is negative.
        /// </summary>
        private static int GenerateRandomNumber(int max)
        {
            // Held across the null check and the Next call, so two requests cannot both create a
            // generator or call Next at the same moment.
            lock (syncObj)
            { // synchronize
                // Lazy creation gives a default-seeded generator when InitRandomNumber has never
                // been called.
                if (random == null)
                    random = new Random(); // default
                return random.Next(max);
            }
        }
        #region Test
        /// <summary>
        /// Generates max fake CommissionInfoCapture rows and sends them through
        /// ProcessCommissionInfoCaptureData, the path ProcessHistoryData also uses, rather than
        /// through StoreCommissionInfoCaptureData like the other generators. When max is 0 or less
        /// the loop never runs and an empty list is sent.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcessCommissionInfoCaptureTest( int from = 1, int max = 1000, int days = 1)
        {
            try
            {

                // Seeded with the current second, a value from 0 to 59, so two calls within the
                // same second make identical choices. This local also hides the static random
                // field.
                Random random = new Random(DateTime.Now.Second);
                // Values written to CommissionInfoTypesRef; each row picks one of the four with
                // equal chance.
                int[] dataArray = new int[4] { 3, 4, 2, 1 };
                // Twenty-one codes; random.Next(21) picks an index from 0 to 20, so each row gets
                // one of them.
                string[] arrChannelDealerCodes = new string[21] { "0001", "0002", "0003", "0004", "0005", "0006",
                        "0007", "0008", "0009",
                        "00010", "00011", "00012",
                        "00013", "00014", "00015",
                        "00016", "00017", "00018",
                        "00019", "00020", "00021"};
                // Four plan names, one chosen per row in the same way.
                string[] arrPlanName = new string[4]{"Hayyak 2", "Hayyak Plus 2", "Data Only 3","Torist Pack 5"};
                var orderHistoryDtos = new List<CommissionInfoCapture>();
                // Starts at 1, so RecordId runs from 1 to max and ContractId is "123" followed by
                // i, for example "1237" when i is 7.
                for (int i = 1; i <= max; i++)
                {
                    var randomValue1 = random.Next(dataArray.Length);
                    int randomIndex = random.Next(arrChannelDealerCodes.Length);
                    int randomIndex2 = random.Next(arrPlanName.Length);
                    // Every row has Amount 10, and RecordDate is now shifted by the days argument,
                    // so days = -1 dates every row one day back.
                    orderHistoryDtos.Add(new CommissionInfoCapture
                    {
                        CommissionInfoTypesRef = dataArray[randomValue1],
                        RecordId = i.ToString(),
                        RecordDate= DateTime.Now.AddDays(days),
                        DealerCode= arrChannelDealerCodes[randomIndex],
                        PlanName= arrPlanName[randomIndex2],
                        Amount=10,
                        SoldToParty = "100301000",
                        ContractId="123"+i,
                        CreatedBy="TESTUSER",
                        CreatedAt=DateTime.Now
                    });
                }

                // The service's result for the generated batch is returned unchanged.
                var res = await commissionServies.ProcessCommissionInfoCaptureData(orderHistoryDtos);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Builds max remote HBB history records, maps them to CommissionInfoCapture with
        /// AutoMapper and stores them. Nothing is random here, so repeated calls with the same max
        /// produce the same keys.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> HbbOrderHistoriesTest(int max = 1000)
        {
            try
            {
                var hbbOrderHistoryDtos = new List<AdministrationAPIs.ServiceHost.RemoteModels.HbbOrderHistory>();
                for (int i = 1; i <= max; i++)
                {
                    // DealerCode is i followed by "1", and BillNo repeats "1" + i twice, so i = 12
                    // gives dealer "121" and bill "112112".
                    hbbOrderHistoryDtos.Add(new AdministrationAPIs.ServiceHost.RemoteModels.HbbOrderHistory
                    {
                        RecordDate = DateTime.Now,
                        DealerCode = i + "1",
                        RecordId = i.ToString(),
                        Amount = 10,
                        BillNo = "1" + i + "1" + i,
                        FDN_MSISDN = "123",
                        PlanCode = "Code",
                        UserId = "User1",
                        PlanName = "ZN_FIBRENET_BASIC",
                        CreatedAt = DateTime.Now
                    });

                }
                // Depends on an AutoMapper map from the remote HbbOrderHistory type to
                // CommissionInfoCapture. Map throws when no such map exists, and the catch turns
                // that into a 400.
                var orderHistoryLocal = _mapper.Map<List<CommissionInfoCapture>>(hbbOrderHistoryDtos);
                
                // Stored through StoreCommissionInfoCaptureData, not through the process method
                // used by ProcessCommissionInfoCaptureTest.
                var res = await commissionServies.StoreCommissionInfoCaptureData(orderHistoryLocal);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Postpaid variant of HbbOrderHistoriesTest that uses the remote PostpaidHistory type.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> PostpaidHistoriesTest(int max = 1000)
        {
            try
            {
                var postpaidHistoryDtos = new List<AdministrationAPIs.ServiceHost.RemoteModels.PostpaidHistory>();
                for (int i = 1; i <= max; i++)
                {
                    // RecordId ends in "_2" and BillNo repeats "2" + i, so i = 5 gives "5_2" and
                    // "2525". The suffix keeps these ids apart from the HBB generator's plain "5".
                    postpaidHistoryDtos.Add(new AdministrationAPIs.ServiceHost.RemoteModels.PostpaidHistory
                    {
                        RecordId = i + "_" + 2,
                        FDN_MSISDN = "123",
                        DealerCode = i.ToString(),
                        UserId = "User1",
                        PlanName = "ZN_FIBRENET_BASIC",
                        PlanCode = "Code",
                        Amount = 10,
                        RecordDate = DateTime.Now,
                        BillNo = "2" + i + "2" + i,
                        CreatedAt = DateTime.Now
                    });

                }
                var orderHistoryLocal = _mapper.Map<List<CommissionInfoCapture>>(postpaidHistoryDtos);
                var res = await commissionServies.StoreCommissionInfoCaptureData(orderHistoryLocal);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Prepaid variant that runs the same build, map and store steps with the remote
        /// PrepaidHistory type.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> PrepaidHistoriesTest(int max = 1000)
        {
            try
            {
                var prepaidHistoryDtos = new List<AdministrationAPIs.ServiceHost.RemoteModels.PrepaidHistory>();
                for (int i = 1; i <= max; i++)
                {
                    // Uses the suffix "_3" and the BillNo prefix 3, so i = 5 gives "5_3" and
                    // "3535".
                    prepaidHistoryDtos.Add(new AdministrationAPIs.ServiceHost.RemoteModels.PrepaidHistory
                    {
                        RecordId = i + "_" + 3,
                        FDN_MSISDN = "123",
                        DealerCode = i.ToString(),
                        UserId = "User1",
                        PlanName = "ZN_FIBRENET_BASIC",
                        PlanCode = "Code",
                        Amount = 10,
                        RecordDate = DateTime.Now,
                        BillNo = "3" + i + "3" + i,
                        CreatedAt = DateTime.Now
                    });
                }
                var orderHistoryLocal = _mapper.Map<List<CommissionInfoCapture>>(prepaidHistoryDtos);
                var res = await commissionServies.StoreCommissionInfoCaptureData(orderHistoryLocal);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Builds upgrade rows directly as CommissionInfoCapture, so no AutoMapper step runs, and
        /// leaves CommissionInfoTypesRef unset on them.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> UpgradeHistoriesTest(int max = 1000)
        {
            try
            {
                var upgradeHistoryDtos = new List<CommissionInfoCapture>();
                for (int i = 1; i <= max; i++)
                {
                    // The "_4" suffix on RecordId separates these rows from the other generators.
                    // The old and new plan fields are fixed values, with OldPlanPrice 1 and Amount
                    // 10.
                    upgradeHistoryDtos.Add(new CommissionInfoCapture
                    {
                        RecordId = i + "_" + 4,
                        FDN_MSISDN = "123",
                        DealerCode = i.ToString(),
                        OldPlanName = "Old_One",
                        OldPlanCode = "55654",
                        OldPlanPrice = 1,
                        PlanName = "ZVA_FIBERNET_ULTRA",
                        PlanCode = "998",
                        Amount = 10,
                        RecordDate = DateTime.Now,
                        AccountId = "121314",
                        CreatedAt = DateTime.Now
                    });
                }
                var res = await commissionServies.StoreCommissionInfoCaptureData(upgradeHistoryDtos);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Calls the service's bulk delete for captured info records and returns its result.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteCommissionInfoCaptureTest()
        {
            try
            {
                var bulk = await commissionServies.DeleteCommissionInfoCapture();
                return Ok(bulk);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Calls the service's bulk delete for evaluation results and returns its result.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteEvaluationResultTest()
        {
            try
            {
                var bulk = await commissionServies.DeleteEvaluationResult();
                return Ok(bulk);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }


        /// <summary>
        /// Returns whatever SelectCommissionInfoCapture gives back.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SelectCommissionInfoCaptureTest()
        {
            try
            {
                var bulk = await commissionServies.SelectCommissionInfoCapture();
                return Ok(bulk);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        #endregion

        #region Online Sync task5
        /// <summary>
        /// Converts typed HBB order DTOs into CommissionInfoCapture rows tagged HBBAssignation and
        /// stores them. Each field is copied one to one except price and date, which are parsed
        /// with fallbacks instead of rejecting the row, so a bad price or date never fails the
        /// request.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddHbbHistoryData(List<HbbOrderHistoryDto> orderHistories)
        {
            try
            {
                // A null list makes Select throw ArgumentNullException, which the catch returns as
                // 400; an empty list reaches the service as an empty list.
                var infoCaptures = orderHistories.Select(x =>
                {
                    // The price falls back to 0 when double.TryParse fails under the server's
                    // current culture. The date falls back to SqlDateTime.MinValue, the earliest
                    // value a SQL Server datetime column accepts, when none of the four patterns
                    // match exactly. None of those patterns has a time part and
                    // DateTimeStyles.None rejects surrounding spaces, so either makes the date
                    // fall back.
                    return new CommissionInfoCapture()
                    {
                        CommissionInfoTypesRef = (long)CommissionType.HBBAssignation,
                        RecordId = x.OrderId,
                        FDN_MSISDN = x.FDN,
                        AccountId = x.AccountId,
                        DealerCode = x.UserId,
                        PlanName = x.PlanName,
                        PlanCode = x.PlanCode,
                        Amount = double.TryParse(x.PlanPrice, out double planPrice) ? planPrice : 0,
                        RecordDate = DateTime.TryParseExact(x.DateTime, new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registerDate) ? registerDate : System.Data.SqlTypes.SqlDateTime.MinValue.Value,
                        BillNo = x.BillAccountNo,
                    };


                }).ToList();
                // Stores the converted rows and returns the service's result.
                var res = await commissionServies.StoreCommissionInfoCaptureData(infoCaptures);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
        #endregion

        #region Online Sync task5

        /// <summary>
        /// Converts postpaid DTOs into rows tagged Migration; MSISDN fills FDN_MSISDN and
        /// BillAccountNo fills BillNo.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddPostpaidHistoryData(List<PostpaidHistoryDto> postpaidHistories)
        {
            try
            {
                var infoCaptures = postpaidHistories.Select(x =>
                {
                    // Uses the same price fallback and the same four date patterns as the HBB
                    // conversion.
                    return new CommissionInfoCapture()
                    {
                        CommissionInfoTypesRef = (long)CommissionType.Migration,
                        RecordId = x.OrderId,
                        FDN_MSISDN = x.MSISDN,
                        AccountId = x.AccountId,
                        DealerCode = x.UserId,
                        PlanName = x.PlanName,
                        PlanCode = x.PlanCode,
                        Amount = double.TryParse(x.PlanPrice, out double planPrice) ? planPrice : 0,
                        RecordDate = DateTime.TryParseExact(x.DateTime, new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registerDate) ? registerDate : System.Data.SqlTypes.SqlDateTime.MinValue.Value,
                        BillNo = x.BillAccountNo,

                    };


                }).ToList();
                var res = await commissionServies.StoreCommissionInfoCaptureData(infoCaptures);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Converts prepaid DTOs into rows tagged Prepaid, with SubscrNo stored in BillNo.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddPrepaidHistoryData(List<PrepaidHistoryDto> prepaidHistories)
        {
            try
            {
                var infoCaptures = prepaidHistories.Select(x =>
                {
                    // Its date patterns add yyyy-MM-dd HH:mm:ss, so a date with a time of day
                    // parses here but would fall back in the HBB and postpaid conversions.
                    return new CommissionInfoCapture()
                    {
                        CommissionInfoTypesRef = (long)CommissionType.Prepaid,
                        RecordId = x.OrderId,
                        FDN_MSISDN = x.MSISDN,
                        AccountId = x.AccountId,
                        DealerCode = x.UserId,
                        PlanName = x.PlanName,
                        PlanCode = x.PlanCode,
                        Amount = double.TryParse(x.PlanPrice, out double planPrice) ? planPrice : 0,
                        RecordDate = DateTime.TryParseExact(x.DateTime, new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registerDate) ? registerDate : System.Data.SqlTypes.SqlDateTime.MinValue.Value,
                        BillNo = x.SubscrNo,

                    };


                }).ToList();

                var res = await commissionServies.StoreCommissionInfoCaptureData(infoCaptures);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Converts upgrade DTOs into rows tagged Upgrade. TransactionId becomes the record id, the
        /// old plan fields are kept separately, and the new plan's name, code and price fill
        /// PlanName, PlanCode and Amount; no BillNo is set.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddUpgradeHistoryData(List<UpgradeHistoryDto> upgradeHistories)
        {
            try
            {
                var infoCaptures = upgradeHistories.Select(x =>
                {
                    // OldPlanPrice and Amount each fall back to 0 independently, so one bad price
                    // does not affect the other.
                    return new CommissionInfoCapture()
                    {
                        CommissionInfoTypesRef = (long)CommissionType.Upgrade,
                        RecordId = x.TransactionId,
                        FDN_MSISDN = x.MSISDN,
                        AccountId = x.AccountId,
                        OldPlanName = x.OldPlanName,
                        OldPlanCode = x.OldPlanCode,
                        OldPlanPrice = double.TryParse(x.OldPlanPrice, out double oldPlanPrice) ? oldPlanPrice : 0,
                        PlanName = x.NewPlanName,
                        PlanCode = x.NewPlanCode,
                        Amount = double.TryParse(x.NewPlanPrice, out double planPrice) ? planPrice : 0,
                        RecordDate = DateTime.TryParseExact(x.DateTime, new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registerDate) ? registerDate : System.Data.SqlTypes.SqlDateTime.MinValue.Value,
                        DealerCode = x.UserId
                    };


                }).ToList();

                var res = await commissionServies.StoreCommissionInfoCaptureData(infoCaptures);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Converts termination DTOs into rows tagged ClawBack that carry only the record id,
        /// account, termination date and subscription type, with no dealer, plan or amount.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddTerminationHistoryData(List<TerminationHistoryDto> terminationHistories)
        {
            try
            {
                var infoCaptures = terminationHistories.Select(x =>
                {
                    // TerminationDateTime goes through the five-pattern list with the same
                    // minimum-date fallback.
                    return new CommissionInfoCapture()
                    {
                        CommissionInfoTypesRef = (long)CommissionType.ClawBack,
                        RecordId = x.TransactionId,
                        AccountId = x.AccountId,
                        RecordDate = DateTime.TryParseExact(x.TerminationDateTime, new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registerDate) ? registerDate : System.Data.SqlTypes.SqlDateTime.MinValue.Value,
                        SubscriptionType = x.SubscriptionType

                    };


                }).ToList();

                var res = await commissionServies.StoreCommissionInfoCaptureData(infoCaptures);
                return Ok(res);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Accepts rows of loosely keyed strings for one commission type, picks out the keys that
        /// type needs and forwards only complete rows to ProcessCommissionInfoCaptureData. Missing
        /// keys are reported as messages in the 200 response instead of failing the request, and
        /// prices or dates that do not parse fall back as in the typed actions. Rows of a type with
        /// no case below are forwarded with only CommissionInfoTypesRef set.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcessHistoryData(CommissionType commissionType
                                                            , List<Dictionary<string, string>> data)
        {
            // Collects missing-key messages across all rows. The messages do not name their row,
            // so two rows that both lack PlanCode produce two identical entries.
            List<string> retrunResult = new List<string>();

            try
            {
                var infoCaptures = new List<CommissionInfoCapture>();
                // Rows are handled one at a time in request order, each with a fresh capture
                // object.
                foreach (var historyData in data)
                {
                    // Snapshot of the message count, so the check after the switch can tell
                    // whether this row added any messages.
                    int errorCountBefore = retrunResult.Count;
                    var infoCapture = new CommissionInfoCapture();
                    // Every row gets the requested type, whatever keys it holds.
                    infoCapture.CommissionInfoTypesRef = (long)commissionType;
                    switch (commissionType)
                    {
                        // ClawBack rows need TransactionId, AccountId, SubscriptionType and
                        // TerminationDateTime. Each absent key adds one message and leaves its
                        // field unset.
                        case CommissionType.ClawBack:
                            #region ProcessHistoryData TerminationHistory
                            if (historyData.ContainsKey("TransactionId"))
                            {
                                infoCapture.RecordId = historyData["TransactionId"];
                            }
                            else
                            {
                                retrunResult.Add("TransactionId Key is missing");
                            }
                            if (historyData.ContainsKey("AccountId"))
                            {
                                infoCapture.AccountId = historyData["AccountId"];
                            }
                            else
                            {
                                retrunResult.Add("AccountId Key is missing");
                            }
                            if (historyData.ContainsKey("SubscriptionType"))
                            {
                                infoCapture.SubscriptionType = historyData["SubscriptionType"];
                            }
                            else
                            {
                                retrunResult.Add("SubscriptionType Key is missing");
                            }
                            // A date that is present but does not parse adds no message; the row
                            // still passes, carrying the minimum SQL date.
                            if (historyData.ContainsKey("TerminationDateTime"))
                            {
                                infoCapture.RecordDate = DateTime.TryParseExact(historyData["TerminationDateTime"], new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime terminationDateTime) ? terminationDateTime : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                            }
                            else
                            {
                                retrunResult.Add("TerminationDateTime Key is missing");
                            }
                            #endregion
                            break;
                        // HBB rows need eight keys. Here AccountId fills BillNo, whereas
                        // AddHbbHistoryData puts AccountId into AccountId and BillAccountNo into
                        // BillNo.
                        case CommissionType.HBBAssignation:
                            #region ProcessHistoryData HBBHistory
                            if (historyData.ContainsKey("OrderId"))
                            {
                                infoCapture.RecordId = historyData["OrderId"];
                            }
                            else
                            {
                                retrunResult.Add("OrderId Key is missing");
                            }
                            if (historyData.ContainsKey("FDN"))
                            {
                                infoCapture.FDN_MSISDN = historyData["FDN"];
                            }
                            else
                            {
                                retrunResult.Add("FDN Key is missing");
                            }
                            if (historyData.ContainsKey("AccountId"))
                            {
                                //Converted BillAccountNo => AccountId

                                infoCapture.BillNo = historyData["AccountId"];
                            }
                            else
                            {
                                retrunResult.Add("AccountId Key is missing");
                            }
                            if (historyData.ContainsKey("UserId"))
                            {
                                infoCapture.DealerCode = historyData["UserId"];
                            }
                            else
                            {
                                retrunResult.Add("UserId Key is missing");
                            }
                            if (historyData.ContainsKey("PlanName"))
                            {
                                infoCapture.PlanName = historyData["PlanName"];
                            }
                            else
                            {
                                retrunResult.Add("PlanName Key is missing");
                            }
                            if (historyData.ContainsKey("PlanCode"))
                            {
                                infoCapture.PlanCode = historyData["PlanCode"];
                            }
                            else
                            {
                                retrunResult.Add("PlanCode Key is missing");
                            }
                            // A PlanPrice that does not parse becomes 0 without a message, so only
                            // a missing key rejects the row.
                            if (historyData.ContainsKey("PlanPrice"))
                            {
                                infoCapture.Amount = double.TryParse(historyData["PlanPrice"], out double planPrice) ? planPrice : 0;
                            }
                            else
                            {
                                retrunResult.Add("PlanPrice Key is missing");
                            }
                            if (historyData.ContainsKey("DateTime"))
                            {
                                //Date Time Format   "DateTime": "2022-03-15",
                                infoCapture.RecordDate = DateTime.TryParseExact(historyData["DateTime"], new string[] { "dd -MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime orderDateTime) ? orderDateTime : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                            }
                            else
                            {
                                retrunResult.Add("DateTime Key is missing");
                            }
                            #endregion
                            break;
                        // Upgrade rows need eleven keys: transaction, MSISDN, account, the old and
                        // new plan name, code and price, the date and the user.
                        case CommissionType.Upgrade:
                            #region ProcessHistoryData UpgradeHistory
                            if (historyData.ContainsKey("TransactionId"))
                            {
                                infoCapture.RecordId = historyData["TransactionId"];
                            }
                            else
                            {
                                retrunResult.Add("TransactionId Key is missing");
                            }
                            if (historyData.ContainsKey("MSISDN"))
                            {
                                infoCapture.FDN_MSISDN = historyData["MSISDN"];
                            }
                            else
                            {
                                retrunResult.Add("MSISDN Key is missing");
                            }
                            if (historyData.ContainsKey("AccountId"))
                            {
                                //Converted BillAccountNo => AccountId

                                infoCapture.AccountId = historyData["AccountId"];
                            }
                            else
                            {
                                retrunResult.Add("AccountId Key is missing");
                            }
                            if (historyData.ContainsKey("OldPlanName"))
                            {
                                infoCapture.OldPlanName = historyData["OldPlanName"];
                            }
                            else
                            {
                                retrunResult.Add("OldPlanName Key is missing");
                            }
                            if (historyData.ContainsKey("OldPlanCode"))
                            {
                                infoCapture.OldPlanCode = historyData["OldPlanCode"];
                            }
                            else
                            {
                                retrunResult.Add("OldPlanCode Key is missing");
                            }
                            // The old and new prices are parsed separately, each falling back to 0
                            // without adding a message.
                            if (historyData.ContainsKey("OldPlanPrice"))
                            {
                                infoCapture.OldPlanPrice = double.TryParse(historyData["OldPlanPrice"], out double oldPlanPrice) ? oldPlanPrice : 0;
                            }
                            else
                            {
                                retrunResult.Add("OldPlanPrice Key is missing");
                            }
                            if (historyData.ContainsKey("NewPlanName"))
                            {
                                infoCapture.PlanName = historyData["NewPlanName"];
                            }
                            else
                            {
                                retrunResult.Add("NewPlanName Key is missing");
                            }
                            if (historyData.ContainsKey("NewPlanCode"))
                            {
                                infoCapture.PlanCode = historyData["NewPlanCode"];
                            }
                            else
                            {
                                retrunResult.Add("NewPlanCode Key is missing");
                            }
                            if (historyData.ContainsKey("NewPlanPrice"))
                            {
                                infoCapture.Amount = double.TryParse(historyData["NewPlanPrice"], out double planPrice) ? planPrice : 0;
                            }
                            else
                            {
                                retrunResult.Add("NewPlanPrice Key is missing");
                            }
                            if (historyData.ContainsKey("DateTime"))
                            {
                                //Date Time Format   "DateTime": "2022-03-15",
                                infoCapture.RecordDate = DateTime.TryParseExact(historyData["DateTime"], new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime orderDateTime) ? orderDateTime : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                            }
                            else
                            {
                                retrunResult.Add("DateTime Key is missing");
                            }
                            if (historyData.ContainsKey("UserId"))
                            {
                                infoCapture.DealerCode = historyData["UserId"];
                            }
                            else
                            {
                                retrunResult.Add("UserId Key is missing");
                            }
                            #endregion
                            break;
                        // Prepaid rows need nine keys. AccountId goes to AccountId and the
                        // SUBSCR_NO key fills BillNo, which matches what AddPrepaidHistoryData
                        // does with SubscrNo.
                        case CommissionType.Prepaid:
                            #region ProcessHistoryData PrepaidHistory
                            if (historyData.ContainsKey("OrderId"))
                            {
                                infoCapture.RecordId = historyData["OrderId"];
                            }
                            else
                            {
                                retrunResult.Add("OrderId Key is missing");
                            }
                            if (historyData.ContainsKey("MSISDN"))
                            {
                                infoCapture.FDN_MSISDN = historyData["MSISDN"];
                            }
                            else
                            {
                                retrunResult.Add("MSISDN Key is missing");
                            }
                            if (historyData.ContainsKey("AccountId"))
                            {
                                infoCapture.AccountId = historyData["AccountId"];
                            }
                            else
                            {
                                retrunResult.Add("AccountId Key is missing");
                            }
                            if (historyData.ContainsKey("UserId"))
                            {
                                infoCapture.DealerCode = historyData["UserId"];
                            }
                            else
                            {
                                retrunResult.Add("UserId Key is missing");
                            }
                            if (historyData.ContainsKey("PlanName"))
                            {
                                infoCapture.PlanName = historyData["PlanName"];
                            }
                            else
                            {
                                retrunResult.Add("PlanName Key is missing");
                            }
                            if (historyData.ContainsKey("PlanCode"))
                            {
                                infoCapture.PlanCode = historyData["PlanCode"];
                            }
                            else
                            {
                                retrunResult.Add("PlanCode Key is missing");
                            }
                            if (historyData.ContainsKey("PlanPrice"))
                            {
                                infoCapture.Amount = double.TryParse(historyData["PlanPrice"], out double planPrice) ? planPrice : 0;
                            }
                            else
                            {
                                retrunResult.Add("PlanPrice Key is missing");
                            }
                            if (historyData.ContainsKey("DateTime"))
                            {
                                //Date Time Format   "DateTime": "2022-03-15",
                                infoCapture.RecordDate = DateTime.TryParseExact(historyData["DateTime"], new string[] { "dd -MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime orderDateTime) ? orderDateTime : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                            }
                            else
                            {
                                retrunResult.Add("DateTime Key is missing");
                            }
                            // SUBSCR_NO is the only key spelled in upper case with an underscore,
                            // so a row sending SubscrNo instead is reported as missing it.
                            if (historyData.ContainsKey("SUBSCR_NO"))
                            {
                                infoCapture.BillNo = historyData["SUBSCR_NO"];
                            }
                            else
                            {
                                retrunResult.Add("SUBSCR_NO Key is missing");
                            }
                            #endregion
                            break;
                        // Migration rows need eight keys and, like HBB rows, store AccountId in
                        // BillNo.
                        case CommissionType.Migration:
                            #region ProcessHistoryData PostpaidHistory
                            if (historyData.ContainsKey("OrderId"))
                            {
                                infoCapture.RecordId = historyData["OrderId"];
                            }
                            else
                            {
                                retrunResult.Add("OrderId Key is missing");
                            }
                            if (historyData.ContainsKey("MSISDN"))
                            {
                                infoCapture.FDN_MSISDN = historyData["MSISDN"];
                            }
                            else
                            {
                                retrunResult.Add("MSISDN Key is missing");
                            }
                            if (historyData.ContainsKey("AccountId"))
                            {
                                //Converted BillAccountNo => AccountId

                                infoCapture.BillNo = historyData["AccountId"];
                            }
                            else
                            {
                                retrunResult.Add("AccountId Key is missing");
                            }
                            if (historyData.ContainsKey("UserId"))
                            {
                                infoCapture.DealerCode = historyData["UserId"];
                            }
                            else
                            {
                                retrunResult.Add("UserId Key is missing");
                            }
                            if (historyData.ContainsKey("PlanName"))
                            {
                                infoCapture.PlanName = historyData["PlanName"];
                            }
                            else
                            {
                                retrunResult.Add("PlanName Key is missing");
                            }
                            if (historyData.ContainsKey("PlanCode"))
                            {
                                infoCapture.PlanCode = historyData["PlanCode"];
                            }
                            else
                            {
                                retrunResult.Add("PlanCode Key is missing");
                            }
                            if (historyData.ContainsKey("PlanPrice"))
                            {
                                infoCapture.Amount = double.TryParse(historyData["PlanPrice"], out double planPrice) ? planPrice : 0;
                            }
                            else
                            {
                                retrunResult.Add("PlanPrice Key is missing");
                            }
                            if (historyData.ContainsKey("DateTime"))
                            {
                                //Date Time Format   "DateTime": "2022-03-15",
                                infoCapture.RecordDate = DateTime.TryParseExact(historyData["DateTime"], new string[] { "dd-MM-yyyy", "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "dd-M-yyyy", "yyyy-M-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime registerDate) ? registerDate : System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                            }
                            else
                            {
                                retrunResult.Add("DateTime Key is missing");
                            }
                            #endregion
                            break;
                        // Any other type adds no message, so its rows pass with only their type
                        // set.
                        default:
                            break;
                    }


                    // For example, a row missing PlanCode and PlanPrice adds two messages, so the
                    // count no longer matches the snapshot and the row is dropped while later rows
                    // are still checked.
                    if (retrunResult.Count == errorCountBefore)
                    {
                        infoCaptures.Add(infoCapture);
                    }
                    infoCapture = null;
                }
                // Called even when every row was dropped, in which case the service receives an
                // empty list.
                var complated = await commissionServies.ProcessCommissionInfoCaptureData(infoCaptures);

                // Only a non-empty result triggers the background job; a null or empty result
                // skips it.
                if (complated != null && complated.Count > 0)
                {
                    // we will call ondemand 
                    string onDemandUrl = Environment.GetEnvironmentVariable("OnDemand_HangFire_URL");
                    // The target URL is OnDemand_HangFire_URL followed by the path. If the
                    // variable is unset, concatenating with null leaves just
                    // "/CommissionBackend/ProcessOndemand". The call is not awaited here.
                    this._hangefireTestService.AddFireAndForgetJob(onDemandUrl + "/CommissionBackend/ProcessOndemand", complated);
                }

                // Returns 200 with the missing-key messages, which is an empty list when every row
                // was complete.
                return Ok(retrunResult);
            }
            catch (Exception ex)
            {
                // Messages gathered before the failure stay in the list, so the 400 body shows
                // them with the exception text last.
                retrunResult.Add(ex.Message);
                return BadRequest(retrunResult);
            }
        }

        /// <summary>
        /// Pays the records whose ids are given, through PayOndemandRecords. Its action name
        /// matches the path that ProcessHistoryData puts into its background job URL.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcessOndemand(List<string> dataIds)
        {
            try
            {
                var res = await this.commissionServies.PayOndemandRecords(dataIds);
                return Ok(res);
            }
            catch (Exception ex)
            {
                // Like GetCommissionCycles, the failure text includes the stack trace.
                return BadRequest(ex.Message + " stack trace : " + ex.StackTrace);
            }
        }
        #endregion


        /// <summary>
        /// Synchronises channel members, passing the IsCommisisonElegeble flag to the service as
        /// given.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SyncChannelMembers(bool IsCommisisonElegeble)
        {
            try
            {
                var result = await commissionServies.SyncChannelMembers(IsCommisisonElegeble);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Stores a batch of recharge history records exactly as bound from the body, unlike the
        /// history actions above, which build CommissionInfoCapture rows first.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcessRechargeHistories(List<DMSRechargeHistory> listParameters)
        {
            try
            {
                var result = await commissionServies.StoreRechargeHistories(listParameters);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's list directly instead of an IActionResult, so the framework
        /// serialises a success and this method has no 400 path.
        /// </summary>
        [HttpPost]
        public async Task<List<CycleCalculationTemp>> ScheduledCycleCalculation()
        {
            try
            {
                var result = await commissionServies.ScheduledCycleCalculation();
                return result;
            }
            catch(Exception)
            {
                // throw; rethrows with the original stack, so the exception reaches ASP.NET Core's
                // pipeline and is handled there instead of becoming a 400 here.
                throw;
            }
        }

        /// <summary>
        /// Same shape as ScheduledCycleCalculation, returning the command strings from
        /// ScheduledCycleCalculationCommand.
        /// </summary>
        [HttpPost]
        public async Task<List<string>> ScheduledCycleCalculationCommand()
        {
            try
            {
                var result = await commissionServies.ScheduledCycleCalculationCommand();
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Stores the bill payment history list unchanged through StorBillPaymentHistory.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcessBillPaymentHistory(List<DMSBillPaymentHistory> listParameters)
        {
            try
            {
                var result = await commissionServies.StorBillPaymentHistory(listParameters);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Stores the given list through StoreHayyakHistory without conversion.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ProcessHayyakHistory(List<DMSHayyakPlus> listParameters)
        {
            try
            {
                var result = await commissionServies.StoreHayyakHistory(listParameters);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Reads the current cycle configuration list.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> GetCyclesConfigurations()
        {
            try
            {
                var result = await commissionServies.GetCyclesConfigurations();
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }

        /// <summary>
        /// Writes the posted list of Cycle objects through SetCyclesConfigurations and returns the
        /// service's result.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SetCyclesConfigurations(List<Cycle> cycles)
        {
            try
            {
                var result = await commissionServies.SetCyclesConfigurations(cycles);
                return Ok(result);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
        }
    }
}

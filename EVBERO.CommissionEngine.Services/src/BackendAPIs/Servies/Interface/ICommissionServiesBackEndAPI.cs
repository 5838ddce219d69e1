/*
 * Declares the asynchronous contract for the commission back end. It covers cycle and schema
 * queries, dealer and payout reports, lookups, point redemption, instant-commission processing,
 * storing and syncing of data, cycle configuration, and approving, rejecting and suspending cycle
 * transactions. Every member except ExecuteStoreProcedure returns a Task. The using static import
 * of InstantCommissionService brings its nested CycleCalculationTemp type into scope. The aliases
 * fix which namespace's cycle, schema, SIM pack, performance and report types the signatures mean.
 */
using EVBERO.CommissionEngine.BackendAPIs.DataContract;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using Npgsql;
using System.Data;
using static EVBERO.CommissionEngine.ExtentionServices.Services.Implementation.InstantCommissionService;
using CommissionCycleView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionCycleView;
using CommissionSchemaView = EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionSchemaView;
using CommissionSIMPack = EVBERO.CommissionEngine.Common.DataContract.CommissionSIMPack;
using ListCommissionReport = EVBERO.CommissionEngine.Common.DataContract.ListCommissionReport;
using ChannelMemberPerformanc = EVBERO.CommissionEngine.Common.DataContract.ChannelMemberPerformanc;
using CommissionReport = EVBERO.CommissionEngine.Common.DataContract.CommissionReport;

namespace EVBERO.CommissionEngine.BackendAPIs.Servies.Interface
{
    /// <summary>The backend API service (CommissionServiesBackEndAPI) that CommissionBackEndController calls.</summary>
    public interface ICommissionServiesBackEndAPI
    {
        Task<List<CommissionSumary>> GetCommissionCyclesTransactionsSumaryByCommissionCycleTranscationId(long commissionCycleTransactionId, long? schemaId);
        /// <summary>
        /// The dealer earnings, general and revenue share reports all take the same four arguments:
        /// an optional channel, a dealer code and an optional date range.
        /// </summary>
        Task<List<DealerEarningsReportItem>> GetDealerEarningsReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate);
        /// <summary>
        /// GetFailedPayoutCommissionReport and GetFailedPayoutCommissions take the same parameters
        /// in the same order and return the same item type. GetTotalAmountByStatusAsync and
        /// GetTotalPayoutCommissionsByStatus match each other in the same way.
        /// </summary>
        Task<List<FailedPayoutCommissionReport>> GetFailedPayoutCommissionReport( DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int requesterId);
        /// <summary>
        /// Unlike GetPayoutCommissions, this takes no requesterId and puts dealer and paymentStatus
        /// right after the dates. It also types cycleFrequencyId as int rather than long, so moving
        /// a call between the two means reordering its arguments.
        /// </summary>
        Task<List<PayoutCommissionReport>> GetCommissionPayout(DateTime? dateFrom, DateTime? dateTo, string dealer, int paymentStatus, string distributor, string area, int regionId, int segmentId, int cycleFrequencyId);
        Task<List<TotalPayoutCommissions>> GetTotalAmountByStatusAsync(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int paymentStatus, int requesterId, long cycleFrequencyId);
        Task<List<CommissionCycleView>> GetCommissionCycles(DateTime dateFrom, DateTime dateTo, int approvalStatus, int schemaIdFilter, string dealerCode, string distributor, string area, int regionId, int segmentId);
        Task<List<ListCommissionReport>> GetElementSummaryDetails(DateTime dateFrom, DateTime dateTo, long elementID, string dealerCode);
        Task<List<CommissionSchemaView>> GetAllSchemasPerCommissionCycle(long commissionCycleId, int schemaIdFilter, string dealerCode, bool includeNonAchived);
        Task<List<CommissionSumary>> GetCommissionSummary(long? schemaId, long columnsCount, long commissionCycleTransactionId, string dealerCode, bool includeNonAchived, bool isElemantID = false);
        Task<ElementView> GetCommissionSummaryColumns(long schemaId, bool includeNonAchived);
        Task<ElementView> GetCommissionSummaryDetailsColumns(long schemaId);
        Task<List<EvaluationDataDetails>> GetCommissionData(long commissionCycle, long schemaId, string channelMemberCode);
        Task<List<CommissionCycleView>> GetPendingCommissionCycles(string dealerCode);
        Task<List<CommissionSIMPack>> GetCommissionSimsPack(long commissionCycle, long schemaId, string dealerCode);
        Task<List<EVBERO.CommissionEngine.BackendAPIs.DataContract.CommissionDealerData>> GetDealerCommissionDetails(long commissionCycleTransactionID, long schemaID, string dealerCode, bool includeNonAchived);
        Task<List<SchemaView>> GetAllSchemas();
        /// <summary>
        /// Changes the evaluation result status of many dealers in one call. The change is scoped
        /// by a cycle-transaction schema ID and a schema ID, and the person making it is passed as
        /// changedBy.
        /// </summary>
        Task<bool> ChangeEvaluationResultStatus(long cycleTransactionSchemasId, long schemaID, List<string> dealerCodes, long status, string changedBy);
        Task<List<LookupView>> GetRequesterClasses();
        Task<List<LookupView>> GetRegions();
        Task<List<LookupView>> GetAreas();
        Task<List<DealerView>> GetRequesterDetails();
        Task<List<DealerEarningDetails>> GetCommissionEarningsDetails(long schemaId, long commissionCycleTransactionId, string dealerCode);
        Task<List<DealerGeneralReportItem>> GetDealerGeneralReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate);
        Task<List<DealerRevenueShareReportItem>> GetDealerRevenueShareReport(int? channel, string dealerCode, DateTime? fromDate, DateTime? toDate);
        Task<List<RedeemRequest>> GetRequestedToRedeemPointsList();
        Task<PointsInfo> GetPointsInfo(string dealerCode);
        Task<bool> SubmitPointRedemption(string agent, List<RedeemRequest> lstRequest);
        Task<List<FailedPayoutCommissionReport>> GetFailedPayoutCommissions(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int requesterId);
        Task<ResponseResult> ResubmitPayoutCommission(long payoutTransactionID);
        Task<List<DealerDailyReportItem>> GetDealerDailyReport(string distributor, string area, int regionId,int segmentId,string dealer,bool summary);
        Task<List<InstantCommissionDetails>> GetInstantCommissionReport(DateTime dateFrom, DateTime dateTo, string dealerCode, ReportGroupTypeEnum groupType);
        Task<List<CommissionSummary>> GetCommissionSummaryReport(DateTime dateFrom, DateTime dateTo, string dealerCode, ReportGroupTypeEnum groupType);
        Task<List<PayoutCommissionReport>> GetPayoutCommissions(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int paymentStatus, int requesterId, long cycleFrequencyId);
        Task<List<TotalPayoutCommissions>> GetTotalPayoutCommissionsByStatus(DateTime? dateFrom, DateTime? dateTo, string distributor, string area, int regionId, int segmentId, string dealer, int paymentStatus, int requesterId, long cycleFrequencyId);
        /// <summary>
        /// Returns object rather than a typed result, so callers must cast to whatever shape the
        /// implementation produces.
        /// </summary>
        Task<object> GetAllElement(string Name, long? Id);
        Task<RealTimeCalculationResult> RealTimeCalculation(DateTime dateform, DateTime dateto, string channelMemberCode);
        Task<ChannelMemberPerformanc> GetChannelMemberPerformanc(DateTime dateform, DateTime dateto, string channelMemberCode);
        Task<List<CommissionReport>> GetCommissionReport(DateTime dateform, DateTime dateto, string channelMemberCode, ActivityTypeEnums activityType);
        Task<List<DealerInstantCommissionDetails>> ProcessDealersCommissions(DateTime? fromDate, DateTime? toDate);
        /// <summary>
        /// isCommission is optional and is false unless given. Unlike ProcessDealersCommissions,
        /// this returns the details of the single dealer named by ChannelCode.
        /// </summary>
        Task<DealerInstantCommissionDetails> ProcessDealerCommissions(string ChannelCode, DateTime? fromDate, DateTime? toDate,bool isCommission=false);
        Task<List<DealerInstantCommissionDetails>> ProcessInstantCommission(DateTime? fromDate, DateTime? toDate);
        Task<bool> ProcessDealerTargetOfRange(DateTime? startDate, DateTime? endDate, string dealerCode);
        Task<List<CommissionInfoCapture>> StoreCommissionInfoCaptureData(List<CommissionInfoCapture> data);
        Task<List<string>> ProcessCommissionInfoCaptureData(List<CommissionInfoCapture> data);
        Task<bool> PayOndemandRecords(List<string> dataIds);
        Task<bool> DeleteCommissionInfoCapture();
        Task<bool> DeleteEvaluationResult();
        Task<List<CommissionInfoCapture>> SelectCommissionInfoCapture();
        Task<bool> SyncChannelMembers(bool isCommisisonElegeble);
        Task<bool> SyncHierarchyTypes();
        Task<bool> StoreHayyakHistory(List<DMSHayyakPlus> data);
        Task<bool> StoreRechargeHistories(List<DMSRechargeHistory> data);
        Task<bool> StorBillPaymentHistory(List<DMSBillPaymentHistory> data);
        /// <summary>
        /// These two share names and return types with the InstantCommissionService methods of the
        /// same names. CycleCalculationTemp is that class's nested type, reached through the using
        /// static import.
        /// </summary>
        Task<List<CycleCalculationTemp>> ScheduledCycleCalculation();
        Task<List<string>> ScheduledCycleCalculationCommand();
        Task<List<Cycle>> GetCyclesConfigurations();
        Task<bool> SetCyclesConfigurations(List<Cycle> cycles);
        /// <summary>
        /// This is the only synchronous member: it returns a DataTable rather than a Task. It takes
        /// raw Npgsql parameters, so callers build PostgreSQL parameter objects directly.
        /// </summary>
        DataTable ExecuteStoreProcedure(string storeProcedure, List<NpgsqlParameter> parameters);
        /// <summary>
        /// Approve, reject and suspend come in pairs: one acts on a whole cycle transaction and one
        /// on a single schema within it. Approving a schema takes cycleTransactionSchemasId, while
        /// rejecting or suspending a schema takes cycleTransactionID together with schemaId.
        /// </summary>
        Task<ResponseResult> ApproveCycleTransaction(long cycleTransactionID, string approvedBy, bool includeNonAchived);
        Task<ResponseResult> RejectCommissionTransaction(long cycleTransactionID);
        Task<ResponseResult> ApproveCycleTransactionSchema(long cycleTransactionSchemasId, long schemaId, string approvedBy, bool includeNonAchived);
        Task<ResponseResult> RejectCycleTransactionSchema(long cycleTransactionID, long schemaId);
        Task<ResponseResult> SuspendCycleTransaction(long cycleTransactionID);
        Task<ResponseResult> SuspendCycleTransactionSchema(long cycleTransactionID, long schemaId);
        Task<bool> CheckCycleEligiblility(long cycleTransactionID, long statusId);
    }
}

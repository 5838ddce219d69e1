// The calculator contracts, written from the calculator's implementations (CommissionHandler, the FrequencyHandler classes)
// and their callers (CommissionInstantManager, the joined CommissionCycleManager and CommissionCycleHandlerFactory).
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.DummyData;

namespace EVBERO.CommissionEngine.Core.Calculator.Interfaces
{
    /// <summary>
    /// Calculator entry points for one commission: a scheduled run over the valid channels, a
    /// stored instant request, a trial that hands its results back, and a batch over an
    /// achieved-event-type range.
    /// </summary>
    public interface ICommissionHandler
    {
        Task ProcessCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, List<RequesterDto> validChannels);
        /// <summary>
        /// Carries the same requester inputs as InstantSchemaHandler.ProcessCommission, plus the
        /// instant type, the transaction ID and the hierarchy type.
        /// </summary>
        Task ProcessInstantCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType);
        /// <summary>
        /// The only member of this interface that returns the evaluation results; the others return
        /// a bare Task.
        /// </summary>
        Task<List<EvaluationResult>> ProcessInstantCommissionTrial(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, string data);
        Task ProcessInstantCommission(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID);
    }

    public interface ICommissionCycleHandler
    {
        Task Process(long commissionCycleID, long commCycleTransactionID, DateTime commissionDataCycleStartDate, DateTime commissionDataCycleEndDate, List<RequesterDto> validChannels);
        /// <summary>
        /// The return value says whether the cycle may run at executionDateTime; isCycleExecuted is
        /// an out parameter and so is always assigned, which lets callers read it even when the
        /// result is false.
        /// </summary>
        bool IsEligibleForRun(DateTime executionDateTime, CommissionCycleView cycle, bool processExecutedCycle, out bool isCycleExecuted);
        DateTime GetCommissionDataCycleStartDate(CommissionCycleView commissionCycle, DateTime cuttOffDateTime);
        /// <summary>
        /// Takes the start date already derived, so callers compute the start before the end; the
        /// instant handler's asynchronous pair follows the same order.
        /// </summary>
        DateTime GetCommissionDataCycleEndDate(CommissionCycleView commissionCycle, DateTime cuttOffDateTime, DateTime commissionDataCycleStartDate);
        DateTime GetCommissionNextRunDate(CommissionCycleView commissionCycle, DateTime lastRunDate);
    }

    /// <summary>
    /// Instant counterpart of ICommissionCycleHandler; its date methods are asynchronous and take
    /// no cut-off time.
    /// </summary>
    public interface ICommissionInstantHandler
    {
        Task Process(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType);
        Task<List<EvaluationResult>> ProcessInstant(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? isMonthlyCommission, long instantCommissionRequestID, string data);
        Task Process(long commissionCycleID, long commCycleTransactionID, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID);
        Task<DateTime> GetCommissionDataCycleStartDate(CommissionCycleView commissionCycle, DateTime cycleRunDate);
        Task<DateTime> GetCommissionDataCycleEndDate(CommissionCycleView commissionCycle, DateTime commissionDataCycleStartDate);
        Task<DateTime> GetCommissionNextRunDate(CommissionCycleView commissionCycle, DateTime lastRunDate);
    }

    public interface ICommissionCycleHandlerFactory
    {
        /// <summary>
        /// Returns the cycle handler for one FrequencyEnum value.
        /// </summary>
        ICommissionCycleHandler Create(FrequencyEnum frequencyEnum);
    }
}

// The instant calculator manager contract, written from its implementation CommissionInstantManager
// and its caller, the services' InstantCommissionService.
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.BusinessLogic.CalculatorManager
{
    /// <summary>
    /// Declares three asynchronous entry points for instant commission processing, which differ in
    /// their inputs and in whether they return lists of long values or evaluation results.
    /// </summary>
    public interface ICommissionInstantManager
    {
        Task<List<long>> Process(InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, long activationCommissionID, string dealerParentCode, double dealerParentPercentage, string dealerHierarchyType);
        /// <summary>
        /// Unlike the first Process overload, this takes a data string and hands back the
        /// EvaluationResult entities themselves.
        /// </summary>
        Task<List<EvaluationResult>> ProcessInstant(InstantCommissionTypeEnum instantCommissionType, string IMSI, string dealerCode, int? dealerPrepaidTarget, int? dealerSegmentID, bool? dealerIsMonthlyCommission, long instantCommissionRequestID, string data);
        Task<List<long>> Process();
    }
}

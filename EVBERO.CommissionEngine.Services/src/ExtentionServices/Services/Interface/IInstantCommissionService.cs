// The extension service contract: the public methods of InstantCommissionService, called by the host's
// CommissionController, CommissionDataManagerController and the backend API service.
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using static EVBERO.CommissionEngine.ExtentionServices.Services.Implementation.InstantCommissionService;

namespace EVBERO.CommissionEngine.ExtentionServices.Services.Interface
{
    /// <summary>
    /// Every member returns a Task except VerfiyToken and ConvertDataTableToList, which are
    /// synchronous, so implementers must keep those two blocking and callers use them without
    /// awaiting.
    /// </summary>
    public interface IInstantCommissionService
    {
        Task<List<CycleCalculationTemp>> ScheduledCycleCalculation();
        Task<List<string>> ScheduledCycleCalculationCommand();
        Task<List<CycleTransactionSchema>> PayScheduledCommission(int cycleid);
        Task<List<CycleTransactionSchema>> PayDMSOndemadCommission();
        /// <summary>
        /// Ids defaults to an empty string, so callers may omit it entirely.
        /// </summary>
        Task<List<CycleTransactionSchema>> PayInstantCommission(string Ids = "");
        Task<List<EvaluationResult>> CalculateOrderCommission(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters);
        Task<bool> ConfirmCommission(long cycleTransactionID);
        Task<bool> UnlockCommission(long cycleTransactionID);
        Task<bool> ConfirmPayout(long cycleTransactionID);
        Task<bool> UnlockPayout(long cycleTransactionID);
        bool VerfiyToken(string user, string password);
        /// <summary>
        /// Takes a list of parameter dictionaries, where ValidateAndAddAddCommissionData below
        /// takes one dictionary; both return a PayInstantCommissionResult.
        /// </summary>
        Task<PayInstantCommissionResult> ValidateAndAddCommissionData(InstantCommissionTypeEnum instantCommissionType, List<Dictionary<string, string>> parametersList);
        Task<PayInstantCommissionResult> ValidateAndAddAddCommissionData(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters);
        /// <summary>
        /// Converts a System.Data.DataTable into CycleCalculationTemp items, the same element type
        /// that ScheduledCycleCalculation returns.
        /// </summary>
        List<CycleCalculationTemp> ConvertDataTableToList(System.Data.DataTable dataTable);
    }
}

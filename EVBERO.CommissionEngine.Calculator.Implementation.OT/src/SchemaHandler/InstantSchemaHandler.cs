/*
 * Defines the contract for instant commission handlers: an abstract CommissionSchemaHandler
 * subtype whose subclasses must supply three asynchronous operations. Each operation returns a
 * list of OT evaluation results for a commission cycle and date range, with data access passed in
 * through an IUnitOfWork.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    /// <summary>
    /// Holds no state or logic, so every call goes to whichever subclass was instantiated.
    /// </summary>
    public abstract class InstantSchemaHandler : CommissionSchemaHandler
    {
        /// <summary>
        /// Takes the instant request ID, a commission data ID and a RequesterDto dealer list
        /// alongside the generic inputs; the nullable int and bool inputs can be passed as null.
        /// </summary>
        public abstract Task<List<Domain.OT.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate,
                                                                                 DateTime endDate, string PrimaryInput,
                                                                                 string inputString1, int? inputInt1,
                                                                                 int? inputInt2, bool? inputBool1,
                                                                                 IUnitOfWork unitOfWork,
                                                                                 long instantCommissionRequestID,
                                                                                 long commissionDataID, 
                                                                                 List<RequesterDto> dealers);

        /// <summary>
        /// Takes a raw data string in place of the commission data ID and dealer list; parsing that
        /// string is left to the subclass.
        /// </summary>
        public abstract Task<List<Domain.OT.EvaluationResult>> ProcessInstantCommission(long commissionCycleId, DateTime startDate,
                                                                                        DateTime endDate, string PrimaryInput,
                                                                                        string inputString1, int? inputInt1,
                                                                                        int? inputInt2, bool? inputBool1,
                                                                                        IUnitOfWork unitOfWork,
                                                                                        long instantCommissionRequestID,
                                                                                        string data);

        /// <summary>
        /// The compiler tells this overload from the first by its parameter types: it takes two
        /// achieved event type IDs and none of the request inputs.
        /// </summary>
        public abstract Task<List<Domain.OT.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate,
                                                                                 DateTime endDate, long from_AchievedEventTypeID,
                                                                                 long to_AchievedEventTypeID, IUnitOfWork unitOfWork);
    }
}

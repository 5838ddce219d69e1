/*
 * Declares the three instant entry points that schema handlers add to the base commission handler:
 * a stored instant request, a trial on a JSON record, and a batch over an achieved-event-type
 * range, each returning evaluation results.
 */
using System;
using System.Collections.Generic;
using EVBERO.CommissionEngine.Common.DataContract;
using System.Dynamic;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using DomainSchema = EVBERO.CommissionEngine.Core.Domain.Schema;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.Manager;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
  public abstract class InstantSchemaHandler : CommissionSchemaHandler
  {
    /// <summary>
    /// The shown implementations read inputString1 as the requester's dealer code and
    /// commissionDataID as the stored record's ID; the other generic inputs are left to each
    /// handler.
    /// </summary>
    public abstract Task<List<Core.Domain.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, string PrimaryInput,string inputString1, int? inputInt1, int? inputInt2, bool? inputBool1, IUnitOfWork unitOfWork, long instantCommissionRequestID,long commissionDataID, string dealerParentCode, double dealerParentPercentage);
    public abstract Task<List<Core.Domain.EvaluationResult>> ProcessInstantCommission(long commissionCycleId, DateTime startDate, DateTime endDate,string PrimaryInput,string inputString1, int? inputInt1, int? inputInt2, bool? inputBool1, IUnitOfWork unitOfWork, long instantCommissionRequestID, string data);
    /// <summary>
    /// The shown implementations read the data for the range themselves rather than taking it from
    /// the caller.
    /// </summary>
    public abstract Task<List<Core.Domain.EvaluationResult>> ProcessCommission(long commissionCycleId, DateTime startDate, DateTime endDate, long from_AchievedEventTypeID, long to_AchievedEventTypeID, IUnitOfWork unitOfWork);
  }
}

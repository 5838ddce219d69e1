/*
 * Declares an abstract commission schema handler whose subclasses must supply an asynchronous
 * commission pass for one cycle and date range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using DomainSchema = EVBERO.CommissionEngine.Core.Domain.Schema;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.Manager;


namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
  /// <summary>
  /// Adds nothing to CommissionSchemaHandler beyond requiring the ProcessCommission override below.
  /// </summary>
  public abstract class ScheduledSchemaHandler : CommissionSchemaHandler
  {
    /// <summary>
    /// The caller supplies the unit of work and valid channels; implementations return evaluation
    /// results.
    /// </summary>
    public abstract Task<List<Core.Domain.EvaluationResult>> ProcessCommission(long commissionCycleId,DateTime startDate, DateTime endDate, IUnitOfWork unitOfWork,List<RequesterDto> validChannels);
  }
}

/*
 * Turns a cycle frequency into a scheduled cycle handler. Each call builds a new Daily, Weekly or
 * Monthly handler that shares the factory's commission handler and unit of work. Any other
 * frequency yields null, and callers check for that before using the result.
 */
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.BusinessLogic.FrequencyHandler;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic
{
    public class CommissionCycleHandlerFactory : ICommissionCycleHandlerFactory
    {
        private readonly IUnitOfWork unitOfWork;
        private ICommissionHandler _CommissionHandler { get; set; }

        public CommissionCycleHandlerFactory(ICommissionHandler commissionHandler, IUnitOfWork UnitOfWork)
        {
            _CommissionHandler = commissionHandler;
            unitOfWork = UnitOfWork;
        }
        public ICommissionCycleHandler Create(FrequencyEnum frequencyEnum)
        {
            switch (frequencyEnum)
            {
                case FrequencyEnum.Daily:
                    return new DailyCycleHandler(_CommissionHandler, unitOfWork);
                case FrequencyEnum.Weekly:
                    return new WeeklyCycleHandler(_CommissionHandler, unitOfWork);
                case FrequencyEnum.Monthly:
                    return new MonthlyCycleHandler(_CommissionHandler, unitOfWork);
                default:
                    return null;
            }
        }

    }
}

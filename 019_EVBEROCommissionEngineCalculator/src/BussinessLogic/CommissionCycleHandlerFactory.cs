using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.CommissionEngine.Calculator.Interfaces.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Calculator.Implementation.OT.FrequencyHandler;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic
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

// The instant-cycle handler factory and the element evaluation result, written from their callers
// (CommissionInstantManager, the schema handlers and the joined CommissionElementHandler).
using EVBERO.CommissionEngine.BusinessLogic.FrequencyHandler;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic
{
    public enum Result
    {
        NOT_PASSED,
        PASSED,
        ALREADY_EXISITS
    }

    public interface ICommissionInstantHandlerFactory
    {
        ICommissionInstantHandler Create(FrequencyEnum frequencyEnum, CycleTypeEnum cycleTypeEnum);
    }

    // On-demand cycles are handled by OnDemandCycleHandler (daily or monthly periods by FrequencyID); others have no instant handler.
    public class CommissionInstantHandlerFactory : ICommissionInstantHandlerFactory
    {
        private readonly ICommissionHandler commissionHandler;

        public CommissionInstantHandlerFactory(ICommissionHandler commissionHandler)
        {
            this.commissionHandler = commissionHandler;
        }

        public ICommissionInstantHandler Create(FrequencyEnum frequencyEnum, CycleTypeEnum cycleTypeEnum)
        {
            return cycleTypeEnum == CycleTypeEnum.OnDemand ? new OnDemandCycleHandler(commissionHandler) : null;
        }
    }
}

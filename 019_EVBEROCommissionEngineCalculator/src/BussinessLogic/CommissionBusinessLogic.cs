using System;
using System.Threading.Tasks;

using EVBERO.Utilities;
using EVBERO.CommissionEngine.Persistence.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Calculator.Interfaces.OT;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.CommissionEngine.Calculator.Implementation.OT.CalculatorManager;
using AutoMapper;
using System.Linq;
using EVBERO.CommissionEngine.Calculator.Implementation.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic
{
    public class CommissionBusinessLogic
    {
        private readonly ILogger logger;
        private readonly IUnitOfWork unitOfWork;
        private readonly CommissionContext context;
        private readonly CommissionCycleManager commissionCycleManager;
        private readonly CommissionInstantManager commissionInstantManager;
        private readonly Converters Converters;
        public CommissionBusinessLogic(ILogger Logger, IUnitOfWork unitOfWork, CommissionContext Context, CommissionCycleManager CommissionCycleManager, CommissionInstantManager CommissionInstantManager, IMapper Mapper, IServiceProvider serviceProvider)
        {
            logger = Logger;
            this.unitOfWork = unitOfWork;
            context = Context;
            commissionCycleManager = CommissionCycleManager;
            commissionInstantManager = CommissionInstantManager;
            Converters = new Converters(unitOfWork, Mapper, serviceProvider);
        }

        public async Task RunCommissionCaculation()
        {
            await unitOfWork.Logs.LogToDb(nameof(RunCommissionCaculation), LogType.Starting_Job);

            try
            {
                CommissionHandler commissionHandler = new CommissionHandler(logger, unitOfWork, Converters);
                CommissionCycleHandlerFactory commissionCycleHandlerFactory = new CommissionCycleHandlerFactory(commissionHandler, unitOfWork);
               

                var channels = await LopkupsIntegration.GetChannelMembers();

                var commissionCycles = await unitOfWork.Cycles.GetScheduledCycles();
                var commissionCyclesDC = Converters.ConvertToCommissionCycles(commissionCycles);

                await unitOfWork.Logs.LogToDb(nameof(RunCommissionCaculation), LogType.Starting_Job, "Cycles:" + string.Join(",", commissionCyclesDC.Select(x => x.Name).ToArray()));
                foreach (CommissionCycleView commCycle in commissionCyclesDC)
                {
                    var validChannels = channels.FindAll(x => !string.IsNullOrEmpty(x.HierarchyTypeId) && (x.HierarchyTypeId == commCycle.ChannelMemberSalesType || x.HierarchyTypeId == commCycle.ChannelMemberType));
                    if (!validChannels.Any())
                    {
                        await unitOfWork.Logs.LogToDb("Skip " + nameof(RunCommissionCaculation), LogType.Starting_Job, $"No Channels returned with ChannelMemberSalesType {commCycle.ChannelMemberSalesType} or ChannelMemberType {commCycle.ChannelMemberType}");
                        continue;
                    }

                    ICommissionCycleHandler commissionCycleHandler = commissionCycleHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID);
                    if (commissionCycleHandler != null)
                        await commissionCycleManager.Process(commCycle, commissionCycleHandler, validChannels);  
                }
                    
            }
            catch (Exception ex)
            {
                await unitOfWork.Logs.LogToDb(nameof(RunCommissionCaculation), ex);
            }
        }

        public async Task<RealTimeCalculationResult> RunRealTimeCommissionCaculation(RealTimeCalculationData data)
        {
            await unitOfWork.Logs.LogToDb(nameof(RunRealTimeCommissionCaculation), LogType.Starting_Job);
            RealTimeCalculationResult result = new RealTimeCalculationResult();
            try
            {
                CommissionHandler commissionHandler = new CommissionHandler(logger, unitOfWork, Converters);
                CommissionCycleHandlerFactory commissionCycleHandlerFactory = new CommissionCycleHandlerFactory(commissionHandler, unitOfWork);
                var commissionCycles = await unitOfWork.Cycles.GetScheduledCycles();
                var commissionCyclesDC = Converters.ConvertToCommissionCycles(commissionCycles);
                await unitOfWork.Logs.LogToDb(nameof(RunRealTimeCommissionCaculation), LogType.Starting_Job, "Cycles:" + string.Join(",", commissionCyclesDC.Select(x => x.Name).ToArray()));
                foreach (var commCycle in commissionCyclesDC)
                {
                    ICommissionCycleHandler commissionCycleHandler = commissionCycleHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID);
                    if (commissionCycleHandler != null)
                    {
                        await commissionCycleManager.ProcessRealTime(data, commCycle, commissionCycleHandler);
                    }
                }
            }
            catch (Exception ex)
            {
                await unitOfWork.Logs.LogToDb(nameof(RunRealTimeCommissionCaculation), ex);
            }
            return result;
        }
    }
}

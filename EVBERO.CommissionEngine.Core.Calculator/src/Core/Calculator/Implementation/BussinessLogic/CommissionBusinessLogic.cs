/*
 * Runs commission calculations over the scheduled cycles. The batch run fetches channel members
 * once. It loads and converts the scheduled cycles, keeps for each cycle only the members whose
 * hierarchy type matches, and asks CommissionCycleHandlerFactory for a frequency handler. It then
 * hands the cycle to CommissionCycleManager.Process. The real-time run follows the same loop
 * without channel filtering and calls ProcessRealTime with the request data. Both write a start
 * log entry first. The batch run logs failures and swallows them, while the real-time run logs
 * them and rethrows.
 */
using System;
using System.Threading.Tasks;

using EVBERO.Utilities;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Interfaces;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.BusinessLogic.CalculatorManager;
using AutoMapper;
using System.Linq;
using EVBERO.CommissionEngine.Core.Calculator.Implementation;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic
{
    public class CommissionBusinessLogic
    {
        private readonly ILogger logger;
        private readonly IUnitOfWork unitOfWork;
        private readonly CommissionContext context;
        private readonly CommissionCycleManager commissionCycleManager;
        private readonly CommissionInstantManager commissionInstantManager;
        private readonly Converters Converters;
        /// <summary>
        /// Mapper and serviceProvider are used only to build this instance's Converters, which
        /// shares the same unit of work.
        /// </summary>
        public CommissionBusinessLogic(ILogger Logger, IUnitOfWork unitOfWork, CommissionContext Context, CommissionCycleManager CommissionCycleManager, CommissionInstantManager CommissionInstantManager, IMapper Mapper, IServiceProvider serviceProvider)
        {
            logger = Logger;
            this.unitOfWork = unitOfWork;
            context = Context;
            commissionCycleManager = CommissionCycleManager;
            commissionInstantManager = CommissionInstantManager;
            Converters = new Converters(unitOfWork, Mapper, serviceProvider);
        }

        // Runs the scheduled cycles that are due (the host's daily job calls it): the cycle handlers decide what is due
        // from the cycle's LastRunDate and move it on with GetCommissionNextRunDate.
        public static async Task RunDueScheduledCycles(IServiceProvider serviceProvider)
        {
            // The resolved unit of work is also given to the new CommissionCycleManager.
            // ActivatorUtilities fills the remaining constructor parameters from the provider, and
            // the explicitly passed managers are matched by type.
            var unitOfWork = (IUnitOfWork)serviceProvider.GetService(typeof(IUnitOfWork));
            var businessLogic = Microsoft.Extensions.DependencyInjection.ActivatorUtilities.CreateInstance<CommissionBusinessLogic>(serviceProvider,
                new CommissionCycleManager(unitOfWork),
                Microsoft.Extensions.DependencyInjection.ActivatorUtilities.CreateInstance<CommissionInstantManager>(serviceProvider));
            await businessLogic.RunCommissionCaculation();
        }

        public async Task RunCommissionCaculation()
        {
            await unitOfWork.Logs.LogToDb(nameof(RunCommissionCaculation), LogType.Starting_Job);

            try
            {
                // A new handler and factory are built for each run, both sharing this instance's
                // unit of work and converters.
                CommissionHandler commissionHandler = new CommissionHandler(logger, unitOfWork, Converters);
                CommissionCycleHandlerFactory commissionCycleHandlerFactory = new CommissionCycleHandlerFactory(commissionHandler, unitOfWork);
               

                // Channel members are fetched once per run and then filtered for every cycle.
                var channels = await LopkupsIntegration.GetChannelMembers();

                var commissionCycles = await unitOfWork.Cycles.GetScheduledCycles();
                var commissionCyclesDC = Converters.ConvertToCommissionCycles(commissionCycles);

                await unitOfWork.Logs.LogToDb(nameof(RunCommissionCaculation), LogType.Starting_Job, "Cycles:" + string.Join(",", commissionCyclesDC.Select(x => x.Name).ToArray()));
                foreach (CommissionCycleView commCycle in commissionCyclesDC)
                {
                    // A member matches when its HierarchyTypeId equals the cycle's
                    // ChannelMemberSalesType or its ChannelMemberType. Members with an empty type
                    // are excluded first, so a cycle whose type fields are empty cannot pick them
                    // up.
                    var validChannels = channels.FindAll(x => !string.IsNullOrEmpty(x.HierarchyTypeId) && (x.HierarchyTypeId == commCycle.ChannelMemberSalesType || x.HierarchyTypeId == commCycle.ChannelMemberType));
                    if (!validChannels.Any())
                    {
                        await unitOfWork.Logs.LogToDb("Skip " + nameof(RunCommissionCaculation), LogType.Starting_Job, $"No Channels returned with ChannelMemberSalesType {commCycle.ChannelMemberSalesType} or ChannelMemberType {commCycle.ChannelMemberType}");
                        continue;
                    }

                    // The factory returns null for frequencies other than Daily, Weekly and
                    // Monthly, and such cycles are skipped without a log entry.
                    ICommissionCycleHandler commissionCycleHandler = commissionCycleHandlerFactory.Create((FrequencyEnum)commCycle.FrequencyID);
                    if (commissionCycleHandler != null)
                        await commissionCycleManager.Process(commCycle, commissionCycleHandler, validChannels);  
                }
                    
            }
            catch (Exception ex)
            {
                // An exception from any cycle ends the loop, so the remaining cycles are not
                // processed in this run. The exception is logged and not rethrown.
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
                // No channel filtering happens here; each cycle with a known frequency gets the
                // same request data.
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
                // Rethrows after logging so the caller of the real-time request sees the failure.
                throw;
            }
            return result;
        }
    }
}

/*
 * Repository for ChannelMembersCriteria entities that gets all its data access from
 * BaseRepository, given the shared context and its own logger.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    internal class ChannelMembersCriteriaRepository : BaseRepository<ChannelMembersCriteria>, IChannelMembersCriteriaRepository
    {
        public ChannelMembersCriteriaRepository(CommissionContext db, ILogger<ChannelMembersCriteriaRepository> log) : base(db, log) { }       
    }
}

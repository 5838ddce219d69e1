/*
 * DMSHayyakPlus repository that adds nothing to BaseRepository, so all access uses the generic
 * add, delete, find and query members.
 */
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    public class DMSHayyakPlusRepository : BaseRepository<DMSHayyakPlus>, IDMSHayyakPlusRepository
    {
        public DMSHayyakPlusRepository(CommissionContext db, ILogger<DMSHayyakPlusRepository> log) : base(db, log) { }
    }
}

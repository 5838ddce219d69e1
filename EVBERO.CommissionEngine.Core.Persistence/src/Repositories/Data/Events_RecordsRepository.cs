/*
 * Events_Records repository that adds nothing to BaseRepository, so callers use its generic add,
 * delete, find and query members.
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
    public class Events_RecordsRepository : BaseRepository<Events_Records>, IEvents_RecordsRepository
    {
        public Events_RecordsRepository(CommissionContext db, ILogger<Events_RecordsRepository> log) : base(db, log) { }
    }
}

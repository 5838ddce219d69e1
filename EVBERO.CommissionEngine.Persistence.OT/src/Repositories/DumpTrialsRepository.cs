/*
 * Repository for DumpTrials records that adds a way to find the latest trial of a given dump type
 * to the generic base repository.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.Extensions.Logging;
using System.Linq;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class DumpTrialsRepository : BaseRepository<DumpTrials>, IDumpTrialsRepository
    {
        private readonly CommissionContext db;
        public DumpTrialsRepository(CommissionContext db, ILogger<IDumpTrialsRepository> log) : base(db, log)
        {
            this.db = db;
        }

        /// <summary>
        /// Sorts by descending ID so the highest-ID row of that type is returned, or null when the
        /// type has none.
        /// </summary>
        public DumpTrials GetLastDumpTrial(int DumpType)
        {
            return db.DumpTrials.OrderByDescending(d => d.ID).FirstOrDefault(d => d.DumpTypeID == DumpType);
        }

    }
}

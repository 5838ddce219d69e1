/*
 * Adds one read of the Elements set on top of the shared BaseRepository, keeping its own reference
 * to the same context it passes to the base.
 */
using System.Collections.Generic;
using System.Linq;

using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using EVBERO.CommissionEngine.Domain.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class ElementRepository : BaseRepository<Element>, IElementRepository
    {
        private readonly CommissionContext db;

        public ElementRepository(CommissionContext Db, ILogger<ElementRepository> log) : base(Db, log)
        {
            db = Db;
        }
       

        /// <summary>
        /// Loads every Element row into memory, with no filter or paging. AsNoTracking means the
        /// context does not track the returned objects, so SaveChanges ignores any edits made to
        /// them.
        /// </summary>
        public List<EVBERO.CommissionEngine.Domain.OT.Element> ListOfElementAsNoTracking()
        {
            return db.Elements.AsNoTracking().ToList();
        }


    }
}

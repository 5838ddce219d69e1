/*
 * Element repository that keeps its own context reference for an untracked read of all elements.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class ElementRepository : BaseRepository<Element>, IElementRepository
    {
        private readonly CommissionContext db;
        /// <summary>
        /// Entities come back untracked, so changes made to them are not saved through this
        /// context.
        /// </summary>
        public List<Element> ListOfElementAsNoTracking() => db.Elements.AsNoTracking().ToList();
        public ElementRepository(CommissionContext Db,  ILogger<ElementRepository> log) : base(Db, log) => db = Db;
    }
}

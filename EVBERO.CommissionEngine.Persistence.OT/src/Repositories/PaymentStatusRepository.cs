/*
 * Finds a PaymentStatus row's ID by name, ignoring case, using the base repository's query.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class PaymentStatusRepository : BaseRepository<PaymentStatus>, IPaymentStatusRepository
    {
        public PaymentStatusRepository(CommissionContext db, ILogger<PaymentStatusRepository> log) : base(db, log)
        {

        }

        public async Task<long> GetIdByNameAsync(string name)
        {
            // Lowering both sides makes "Paid" and "PAID" match; 0 is returned when no row
            // matches, and the first row wins among duplicates.
            PaymentStatus t = await ListAllQuerableAsync().Where(r => r.Name.ToLower() == name.ToLower()).FirstOrDefaultAsync();
            return t != null ? t.ID : 0;
        }
    }
}

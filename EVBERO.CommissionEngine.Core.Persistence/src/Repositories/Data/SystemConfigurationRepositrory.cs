/*
 * Reads a single value from the system configuration table, using the name of an enum member as
 * the row key.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.Repositories.Data
{
    using EVBERO.CommissionEngine.Core.Domain.Data;
    using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
    using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data;
    using EVBERO.CommissionEngine.Common.DataContract;
    using EVBERO.Utilities;

    using Microsoft.Extensions.Logging;

    using System;
    using Microsoft.EntityFrameworkCore;
    using System.Linq;
    using System.Threading.Tasks;

    public class SystemConfigurationRepositrory : BaseRepository<SystemConfiguration>, ISystemConfigurationRepositrory
    {
        /// <summary>
        /// Keeps its own reference to the context so the query can reach the SystemConfigurations
        /// set directly.
        /// </summary>
        private readonly CommissionContext db;
        public SystemConfigurationRepositrory(CommissionContext Db, ILogger<SystemConfigurationRepositrory> log) : base(Db, log) 
        {
            db = Db;
        }

        public async Task<String> GetSystemConfigurationValue(SystemConfigurationEnums key)
        {
            // The Key column is compared with the enum member's name as produced by ToString, so
            // row keys must be spelled exactly like the members.
            var systemConfig = await db.SystemConfigurations.FirstOrDefaultAsync(x => x.Key == key.ToString());
            // Returns an empty string, not null, when no row has that key.
            return systemConfig != null ? systemConfig.Value : "";
        }
    }
}

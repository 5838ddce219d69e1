/*
 * Reads single configuration values from the SystemConfigurations table by key.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories.Data
{
    public class SystemConfigurationRepositrory : BaseRepository<SystemConfiguration>, ISystemConfigurationRepositrory
    {
        private readonly CommissionContext db;
        public SystemConfigurationRepositrory(CommissionContext Db, ILogger<SystemConfigurationRepositrory> log)
               : base(Db, log)
        {
            db = Db;
        }
        public async Task<string> GetSystemConfigurationValue(SystemConfigurationEnums key)
        {
            // The enum member's name is the text matched against the Key column, and the first
            // matching row wins; with no matching row the caller gets an empty string.
            var systemConfig = await db.SystemConfigurations.FirstOrDefaultAsync(x => x.Key == key.ToString());
            return systemConfig != null ? systemConfig.Value : "";
        }
    }
}

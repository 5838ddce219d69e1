/*
 * Saves one InstantCommissionRequestLog row for a request and its commission data and returns the
 * generated row ID. Failures never propagate: a type-load failure is written through the injected
 * logger with per-loader details, and every failure returns -1.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;

using EVBERO.CommissionEngine.Common.DataContract;

using EVBERO.CommissionEngine.Domain.OT;
using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class InstantCommissionRequestLogRepository : BaseRepository<InstantCommissionRequestLog>, IInstantCommissionRequestLogRepository
    {
        #region Public Constructors

        private readonly CommissionContext db;
        private readonly ILogger<InstantCommissionRequestLogRepository> logger;

        public InstantCommissionRequestLogRepository(CommissionContext db, ILogger<InstantCommissionRequestLogRepository> logger) : base(db, logger)
        {
            this.db = db;
            this.logger = logger;
        }
        #endregion Public Constructors
        /// <summary>
        /// source is stored in Text and message in Description. The type is stored as its enum
        /// name.
        /// </summary>
        public async Task<long> LogToDb(string source, LogType type, int instantCommissionRequestID, int commissionDataID, string message = "")
        {
            try
            {
                InstantCommissionRequestLog instantCommissionRequestLog = new InstantCommissionRequestLog
                {
                    Text = source,
                    CreationDate = DateTime.Now,
                    Description = message,
                    Type = type.ToString(),
                    InstantCommissionRequestID = instantCommissionRequestID,
                    MasterDatumID = commissionDataID
                };
                // The context picks the entity set from the object's type. The ID is read after
                // SaveChangesAsync, which fills it in.
                await db.AddAsync(instantCommissionRequestLog);
                await db.SaveChangesAsync();
                return instantCommissionRequestLog.ID;
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // A type-load failure carries one exception per type that could not load. Each
                // message is collected, plus the assembly binding log when the cause is a missing
                // file that has one, and a blank line separates the entries.
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    System.IO.FileNotFoundException exFileNotFound = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                logger.LogError(ex, "{LoaderDetails}", sb.ToString());
                return -1;
            }
            catch (Exception e)
            {
          
                // Any other failure returns -1 without recording anything.
                return -1;
            }
        }
    }
}

/*
 * Writes one InstantCommissionRequestLog row per call and returns the generated ID. It never
 * throws: any failure is written to the logger and -1 is returned instead. The save goes through
 * the shared context, so it also commits any other changes pending there.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class InstantCommissionRequestLogRepository : BaseRepository<InstantCommissionRequestLog>, IInstantCommissionRequestLogRepository
    {
        private readonly CommissionContext db;
        private readonly ILogger<InstantCommissionRequestLogRepository> logger;
        public InstantCommissionRequestLogRepository(CommissionContext db, ILogger<InstantCommissionRequestLogRepository> logger) : base(db, logger)
        {
            this.db = db;
            this.logger = logger;
        }
        public async Task<long> LogToDb(string source, LogType type, int instantCommissionRequestID, int commissionDataID, string message = "")
        {
            try
            {
                // The source goes into Text and the message into Description. The log type is
                // stored as its enum name, and commissionDataID is stored as MasterDatumID.
                // CreationDate uses local time.
                var log = new InstantCommissionRequestLog
                {
                    Text = source,
                    CreationDate = DateTime.Now,
                    Description = message,
                    Type = type.ToString(),
                    InstantCommissionRequestID = instantCommissionRequestID,
                    MasterDatumID = commissionDataID
                };
                // The context's own AddAsync picks the entity set from the object's type.
                await db.AddAsync(log);
                await db.SaveChangesAsync();
                // The ID is available only after the save, which fills in the store-generated key.
                return log.ID;
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // A type-load failure carries its own list of loader exceptions. Each message is
                // written on its own line, followed by the fusion log when a file-not-found
                // exception has one, and a blank line separates the entries, so everything is
                // logged as one entry.
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    var exFileNotFound = exSub as System.IO.FileNotFoundException;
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
                string errorMessage = sb.ToString();
                logger.LogError(ex, "{ErrorMessage}", errorMessage);
            }
            catch (Exception ex)
            {
                // Any other failure is logged as well, and the caller gets -1 rather than an
                // exception.
                logger.LogError(ex, "Failed to write instant commission request log.");
            }
            // Reached only after a caught exception; -1 tells the caller that no log row was
            // written.
            return -1;
        }
    }

}

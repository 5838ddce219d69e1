/*
 * Declares the repository contract for InstantCommissionRequestLog entities, with one extra
 * awaited method that yields a long.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IInstantCommissionRequestLogRepository : IAsyncRepository<InstantCommissionRequestLog>
    {
        /// <summary>
        /// Takes int ids, where the matching ILogRepository overload takes long ids, so a long
        /// value needs an explicit cast here.
        /// </summary>
        Task<long> LogToDb(string source, LogType type, int instantCommissionRequestID, int commissionDataID, string message = "");
    }
}

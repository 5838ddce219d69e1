/*
 * Declares a logging contract over Log entities, made up of several LogToDb overloads, some
 * awaited and some blocking, plus stored-procedure access. The alias on the using line makes Log
 * mean the Domain type throughout this file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Common.DataContract;
using Log = EVBERO.CommissionEngine.Core.Domain.Log;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface ILogRepository : IAsyncRepository<Log>
    {
        string SourceName { get; set; }
        Task<long> LogToDb(string source, LogType type, string description = "", string message = "");
        long LogToDbNONAsync(int? x, string source, LogType type, string description = "", string message = "");
        /// <summary>
        /// This overload has the same name but is synchronous. LogToDb(source, type, 5, 6) binds
        /// here, because int converts to long but not to string. LogToDb(source, type) picks the
        /// awaited overload above instead.
        /// </summary>
        long LogToDb(string source, LogType type, long instantCommissionRequestID, long commissionDataID, string message = "");
        Task<long> LogToDb(string source, long instantCommissionRequestID , long commissionDataID, Exception exception);
        Task LongRunningOperationAsync();
        Task<long> LogToDb(string source, Exception exception);
        void Error(Exception exception);
        void InsertIntoLog(string logMessage);
        void InsertIntoLog(string source, LogType type, string description = "", string message = "");
        /// <summary>
        /// Has the same signature as IUnitOfWork.ExecuteStoreProcedure and returns the whole result
        /// as a DataTable.
        /// </summary>
        DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters);
        int ReclaimInstantCommissionRequestLogss(long? instantCommissionRequestID, long? commissionDataID, long? startLogID);
        void ReclaimInstantCommissionRequestLogs(long instantCommissionRequestID, long commissionDataID, long startLogID);
    }
}

/*
 * Checks a bag of incoming upgrade history fields, keyed by string, and can copy each converted
 * value onto a target object by reflection. The named validator calls ValidateDictionaryBag for
 * each required field in a fixed order and returns at the first failure, so only that field's
 * error is logged and later fields go unchecked. Errors are logged to the database through the
 * passed log repository under the source name set at the start, and the log entry's ID is handed
 * back through logID.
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
    using System.Collections.Generic;
    using System.Text;

    internal class UpgradeHistoryRepository : BaseRepository<UpgradeHistory>, IUpgradeHistoryRepository
    {
        public UpgradeHistoryRepository(CommissionContext db, ILogger<UpgradeHistoryRepository> log) : base(db, log) { }

        /// <summary>
        /// Returns (true, empty) only when all seven fields are present and convert. logID is 0 on
        /// success, or the ID of the log entry for the failing field.
        /// </summary>
        public Tuple<bool, string> ValidatUpgradeHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Set first because every failure log entry in the checks below reads SourceName from
            // this same log repository.
            objLogManager.SourceName = "ProcessUpgradeHistoryDirectCall";

            var result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "UpgradeId", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "NewPrice", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "NewPlan", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "OldPlan", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "UpgradeBy", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            // UpgradeDate is the only field here converted to DateTime; NewPrice and the plan
            // fields are converted as String.
            result = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "UpgradeDate", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "SoldToParty", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            return Tuple.Create(true, string.Empty);
        }

        /// <summary>
        /// A missing key logs an error and fails. A value that converts passes with logID 0, and
        /// when obj is given it is assigned to obj's property of the same name, which must exist. A
        /// value that fails to convert passes silently when allowNull is true; otherwise the key
        /// and raw value are logged and the check fails.
        /// </summary>
        public Tuple<bool, string> ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false)
        {
            bool resultFlag;
            string errorDesc = string.Empty;
            if (!dicBag.ContainsKey(propertyName))
            {
                errorDesc = string.Format("Field not exist {0}", propertyName);
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.error, errorDesc);
                return Tuple.Create(false, errorDesc);
            }
            var no = GeneralUtils.Convert(dicBag[propertyName], type, out resultFlag);
            if (resultFlag)
            {
                if (obj != null)
                    obj.GetType().GetProperty(propertyName).SetValue(obj, no);
                logID = 0;
                return Tuple.Create(true, errorDesc);
            }

            if (allowNull)
            {
                logID = 0;
                return Tuple.Create(true, errorDesc);
            }

            errorDesc = string.Format("Conversion faild for {0} the comming value is {1}", propertyName, dicBag[propertyName]);
            logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.error, errorDesc);
            return Tuple.Create(false, errorDesc);
        }
    }
}

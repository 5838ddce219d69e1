/*
 * Checks a bag of incoming order history fields, keyed by string, before they are used, and can
 * copy each converted value onto a target object by reflection. The named validator runs
 * ValidateDictionaryBag once per required field in a fixed order and returns at the first failure,
 * so later fields are never checked and only one error is logged. Each failure is written to the
 * database through the passed log repository, tagged with the source name set at the start. The
 * new log entry's ID comes back through the out parameter.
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

    internal class OrderHistoryRepository : BaseRepository<OrderHistory>, IOrderHistoryRepository
    {
        public OrderHistoryRepository(CommissionContext db, ILogger<OrderHistoryRepository> log) : base(db, log) { }

        /// <summary>
        /// Returns (true, empty) only when all seven fields are present and convert. logID is 0 on
        /// success, or the ID of the log entry for the first failing field.
        /// </summary>
        public Tuple<bool, string> ValidatOrderHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Must be set before any check, because every failure log entry takes its source from
            // this repository's SourceName.
            objLogManager.SourceName = "ProcessOrderHistoryDirectCall";

            var result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "OrderId", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "ContractId", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "ServiceType", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "ServicePrice", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "CreatedBy", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            // StartDate is the only field here converted to DateTime; every other field is
            // converted as String.
            result = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "StartDate", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            result = ValidateDictionaryBag(objLogManager, typeof(String), dicBag, "SoldToParty", out logID, obj, false);
            if (result.Item1 == false)
                return result;

            return Tuple.Create(true, string.Empty);
        }

        /// <summary>
        /// A missing key logs an error and fails. A value that converts passes with logID 0, and
        /// when obj is given the value is written to obj's property of the same name, so obj must
        /// have that property. A value that fails to convert passes without logging only when
        /// allowNull is true; otherwise the key and its raw value are logged and the check fails.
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

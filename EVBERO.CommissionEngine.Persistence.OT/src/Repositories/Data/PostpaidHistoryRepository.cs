/*
 * Validates a string-keyed bag of incoming postpaid-history fields and, given a target object,
 * copies each converted value onto its same-named property by reflection.
 * ValidatPostpaidHistoryDictionaryBag sets the log source name, then checks eight keys in a fixed
 * order through ValidateDictionaryBag. It returns the first failure, with its log id in logID.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories.Data
{
    internal class PostpaidHistoryRepository:BaseRepository<PostpaidHistory>, IPostpaidHistoryRepository
    {
        public PostpaidHistoryRepository(CommissionContext db, ILogger<PostpaidHistoryRepository> log) : base(db, log)
        {

        }

        /// <summary>
        /// Returns (true, empty) only when all eight keys pass. A bag lacking Msisdn sets OrderID
        /// on obj and returns (false, "Field not exist Msisdn"), leaving later keys unchecked.
        /// </summary>
        public Tuple<bool, string> ValidatPostpaidHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Set before the checks because each failure is logged under SourceName; the value
            // remains on the log repository after return.
            objLogManager.SourceName = "ProcessPostpaidHistoryDirectCall";
            Tuple<bool, string> resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "OrderID", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "Msisdn", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "AccountID", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "UserID", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanName", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanCode", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            // PlanPrice is validated as a string, so only its presence and string conversion are
            // checked.
            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanPrice", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            // DateTime is the only key converted to a non-string type.
            resultValidation = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "DateTime", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// A missing key or failed conversion logs an error and returns false, with logID taking
        /// the log call's result; success returns true with logID 0.
        /// </summary>
        public Tuple<bool, string> ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false)
        {

            bool convertedValue;
            string msgRes = string.Empty;
            if (!dicBag.ContainsKey(propertyName))
            {
                msgRes = $"Field not exist {propertyName}";
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.ERROR, msgRes);
                return new Tuple<bool, string>(false, msgRes);
            }
            // The out flag decides the outcome; the converted object matters only when it is true.
            object convertedPropertyValue = GeneralUtils.Convert(dicBag[propertyName], type, out convertedValue);

            if (convertedValue)
            {
                // obj needs a public property named exactly like the key that accepts the
                // converted value.
                if (obj != null)
                    obj.GetType().GetProperty(propertyName).SetValue(obj, convertedPropertyValue);
                logID = 0;
                return new Tuple<bool, string>(true, msgRes);
            }
            else
            {
                // allowNull makes a failed conversion succeed without logging or touching obj; the
                // validator above does not pass it.
                if (allowNull)
                {
                    logID = 0;
                    return new Tuple<bool, string>(true, msgRes);
                }
                msgRes = $"Conversion faild for {propertyName} the comming value is {dicBag[propertyName]}";
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.ERROR, msgRes);
                return new Tuple<bool, string>(false, msgRes);
            }

        }
    }
}

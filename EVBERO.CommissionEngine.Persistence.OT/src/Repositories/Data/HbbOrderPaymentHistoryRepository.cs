/*
 * Validates a string-keyed bag of incoming payment-history fields and, when a target object is
 * given, copies each converted value onto its same-named property by reflection.
 * ValidatOrderPaymentHistoryDictionaryBag names the log source, then checks six keys in a fixed
 * order through ValidateDictionaryBag and returns at the first failure.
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
    internal class HbbOrderPaymentHistoryRepository : BaseRepository<HbborderPaymentHistory>, IHbbOrderPaymentHistoryRepository
    {
        public HbbOrderPaymentHistoryRepository(CommissionContext db, ILogger<HbbOrderPaymentHistoryRepository> log) : base(db, log)
        {

        }

        /// <summary>
        /// Returns (true, empty) only if all six keys pass. On failure obj already holds the
        /// earlier keys; for example, a bag without BillAccountNo sets TransactionId and
        /// TransactionBillingId, then returns (false, "Field not exist BillAccountNo").
        /// </summary>
        public Tuple<bool, string> ValidatOrderPaymentHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Must precede the checks, since each failure is logged under SourceName; the value
            // remains on the passed log repository after return.
            objLogManager.SourceName = "ProcessHbbPaymentOrderHistoryDirectCall";

            Tuple<bool, string> resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "TransactionId", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "TransactionBillingId", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "BillAccountNo", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            // TransactionAmount and SysCreationTime are validated as strings, so only their
            // presence and string conversion are checked.
            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "TransactionAmount", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "SysCreationTime", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            // SysCreationDate is the one key converted to DateTime.
            resultValidation = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "SysCreationDate", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// A missing key or failed conversion logs an error, sets logID from the log call and
        /// returns false with the message; success sets logID to 0.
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
            object convertedPropertyValue = GeneralUtils.Convert(dicBag[propertyName], type, out convertedValue);

            if (convertedValue)
            {
                if (obj != null)
                    obj.GetType().GetProperty(propertyName).SetValue(obj, convertedPropertyValue);
                logID = 0;
                return new Tuple<bool, string>(true, msgRes);
            }
            else
            {
                // allowNull turns a failed conversion into a silent success that leaves obj
                // unchanged; the caller above never sets it.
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

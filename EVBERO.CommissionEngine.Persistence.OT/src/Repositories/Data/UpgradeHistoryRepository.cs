/*
 * Validates a bag of upgrade fields describing a plan change before they populate an
 * UpgradeHistory record. ValidatUpgradeHistoryDictionaryBag checks a fixed list of keys, part of
 * them taken from DictionaryBag constants, through ValidateDictionaryBag and stops at the first
 * failure. Each check converts the raw string and optionally assigns it to the matching property
 * of a target object by reflection. It writes an error row through the log repository when the key
 * is missing or conversion fails.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories.Data
{
    public class UpgradeHistoryRepository : BaseRepository<UpgradeHistory>, IUpgradeHistoryRepository
    {
        public UpgradeHistoryRepository(CommissionContext db, ILogger<UpgradeHistoryRepository> log)
            : base(db, log)
        {

        }
        /// <summary>
        /// Ten keys are checked in order, from TransactionID through DateTime; a failure partway
        /// leaves earlier fields already written to obj.
        /// </summary>
        public Tuple<bool, string> ValidatUpgradeHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Source name for the errors logged below; it stays on the shared log repository after
            // return.
            objLogManager.SourceName = "ProcessUpgradeHistoryDirectCall";

            var ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "TransactionID", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "Msisdn", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "AccountID", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            // These keys come from DictionaryBag constants, so both the expected dictionary keys
            // and the property names on obj follow those constants.
            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, DictionaryBag.OldPlanName, out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, DictionaryBag.OldPlanCode, out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, DictionaryBag.OldPlanPrice, out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, DictionaryBag.NewPlanName, out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, DictionaryBag.NewPlanCode, out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, DictionaryBag.NewPlanPrice, out logID, obj, false);
            if (!ret.Item1)
                return ret;

            // The only check converting to DateTime; all keys before it are taken as strings.
            ret = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "DateTime", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            return new Tuple<bool, string>(true, string.Empty);
        }

        public Tuple<bool, string> ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false)
        {
            var outFlag = false;
            var errorMassage = string.Empty;

            // A missing key is always an error, logged with "Field not exist" and the key name,
            // whatever allowNull says.
            if (!dicBag.ContainsKey(propertyName))
            {
                errorMassage = string.Format("Field not exist {0}", propertyName);
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.Error, errorMassage);
                return new Tuple<bool, string>(false, errorMassage);
            }

            var value = GeneralUtils.Convert(dicBag[propertyName], type, out outFlag);
            if (outFlag)
            {
                // obj's type must declare a property named exactly like the key and able to take
                // the converted value.
                if (obj != null)
                    obj.GetType().GetProperty(propertyName).SetValue(obj, value);

                logID = 0;
                return new Tuple<bool, string>(true, errorMassage);

            }
            else
            {
                // allowNull makes a failed conversion a silent success; every caller in this class
                // passes false.
                if (allowNull)
                {
                    logID = 0;
                    return new Tuple<bool, string>(true, errorMassage);
                }
                else
                {
                    errorMassage = string.Format("Conversion faild for {0} the comming value is {1}", propertyName, dicBag[propertyName]);
                    logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.Error, errorMassage);
                    return new Tuple<bool, string>(false, errorMassage);
                }

            }
        }
    }
}

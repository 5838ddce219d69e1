/*
 * Validates an activation payload that arrives as a string dictionary, field by field. Each value
 * is converted to its expected type and, when a target object is given, written into the property
 * of the same name through reflection. ValidateActivationDictionaryBag sets the log source name,
 * then calls ValidateDictionaryBag for each field in a fixed order and stops at the first failure.
 * A failed check writes a warning to the log store and returns that entry's ID through logID.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using Microsoft.Extensions.Logging;
using EVBERO.Utilities;
using System;
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class ActivationRepository : BaseRepository<Activation>, IActivationRepository
    {
        public ActivationRepository(CommissionContext db, ILogger<ActivationRepository> log) : base(db, log)
        {
        }

        public bool ValidateActivationDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object? obj = null)
        {
            // This is set before any check runs because ValidateDictionaryBag reads it for every
            // log entry it writes.
            objLogManager.SourceName = "ProcessActivationDirectCall";

            // An AccountNumber failure does not stop validation. The target's property is set to
            // "-1" and checking goes on. Later checks overwrite logID, so a run that otherwise
            // passes ends with logID 0.
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "AccountNumber", out logID, obj, false)) obj?.GetType().GetProperty("AccountNumber").SetValue(obj, "-1");
            if (!ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "ActivationDate", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "OMSApprovalDate", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "IMSI", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "MSISDN", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(int), dicBag, "BrandId", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "ActivatedByDealerCode", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "DistributorCode", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "SalesPersonCode", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(int), dicBag, "ActivatedByClassId", out logID, obj, false)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(int), dicBag, "DistributorClassId", out logID, obj, false)) return false;
            // These last three fields pass allowNull true. A present value that fails conversion
            // is accepted without a log entry, and the target property is left unchanged. A
            // missing key still fails.
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "Product", out logID, obj, true)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "QualityOfActivation", out logID, obj, true)) return false;
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "ActivationProcessName", out logID, obj, true)) return false;
            return true;
        }


        /// <summary>
        /// A missing key logs a warning and returns false. A successful conversion sets the
        /// property on obj, if one is given, and returns true with logID 0. A failed conversion
        /// returns true with logID 0 when allowNull is set. Otherwise it logs the raw value and
        /// returns false.
        /// </summary>
        public bool ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object? obj = null, bool allowNull = false)
        {
            if (!dicBag.ContainsKey(propertyName))
            {
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.Warning, string.Format("Field not exist {0}", propertyName), "");
                return false;
            }

            // The "is var x" pattern always matches, so the branch depends only on the
            // conversionResult reported by the conversion.
            if (GeneralUtils.Convert(dicBag[propertyName], type, out bool conversionResult) is var x && conversionResult)
            {
                // obj must expose a public property named exactly like the dictionary key, with a
                // type that accepts the converted value.
                if (obj != null) obj.GetType().GetProperty(propertyName).SetValue(obj, x);
                logID = 0;
                return true;
            }
            else
            {
                if (allowNull)
                {
                    logID = 0;
                    return true;
                }
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.Warning, string.Format("Conversion faild for {0} the comming value is {1}", propertyName, dicBag[propertyName]), "");
                return false;
            }
        }
    }
}

/*
 * Checks that a string dictionary carries the fields an activation needs, converting each value to
 * its target type and optionally copying it onto a same-named property of a given object.
 * ValidateActivationDictionaryBag sets the log source name, then calls ValidateDictionaryBag once
 * per field in a fixed order and stops at the first failure. Failures are written to the database
 * through the supplied log repository, and the resulting log ID is handed back through the out
 * parameter.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class ActivationRepository : BaseRepository<Activation>, IActivationRepository
    {
        public ActivationRepository(CommissionContext db, ILogger<ActivationRepository> log) : base(db , log)
        {
        }

        public bool ValidateActivationDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Set before any check so every error row written by ValidateDictionaryBag carries
            // this source name.
            objLogManager.SourceName = "ProcessActivationDirectCall";

            // A missing or unconvertible AccountNumber does not end validation; the object's
            // AccountNumber, if it has one, becomes "-1", and this call's logID is overwritten by
            // the next check.
            if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "AccountNumber", out logID, obj))
                obj?.GetType().GetProperty("AccountNumber")?.SetValue(obj, "-1");
            // From here the first failing field returns false with its log ID. The last three
            // fields pass allowNull, so bad values there are accepted. A true result leaves logID
            // at 0.
            if (!ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "ActivationDate", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "OMSApprovalDate", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "IMSI", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "MSISDN", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(int), dicBag, "BrandId", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "ActivatedByDealerCode", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "DistributorCode", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "SalesPersonCode", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(int), dicBag, "ActivatedByClassId", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(int), dicBag, "DistributorClassId", out logID, obj))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "Product", out logID, obj, true))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "QualityOfActivation", out logID, obj, true))
                return false;
            else if (!ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "ActivationProcessName", out logID, obj, true))
                return false;
            else
                return true;

        }

        public bool ValidateDictionaryBag(ILogRepository objLogManager, System.Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false)
        {
            // A missing key fails even when allowNull is true.
            if (!dicBag.ContainsKey(propertyName))
            {
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.ERROR, string.Format("Field not exist {0}", propertyName), "");
                return false;
            }
            else
            {
                bool isConverted;
                // isConverted reports whether the raw string could be turned into the requested
                // type.
                object value = GeneralUtils.Convert(dicBag[propertyName], type , out isConverted );
                if (isConverted)
                {
                    // obj must expose a public property named exactly as the key and able to take
                    // the converted value; unlike the AccountNumber fallback, this lookup is not
                    // null-checked.
                    if (obj != null)
                        obj.GetType().GetProperty(propertyName).SetValue(obj, value);
                    logID = 0;
                    return true;
                }
                else
                {
                    // With allowNull, a failed conversion counts as success: nothing is logged and
                    // the object's property keeps its current value.
                    if (allowNull)
                    {
                        logID = 0;
                        return true;
                    }
                    else
                    {
                        // The message carries the raw incoming string so the rejected value can be
                        // seen in the log.
                        logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.ERROR, string.Format("Conversion faild for {0} the comming value is {1}", propertyName, dicBag[propertyName]), "");
                        return false;
                    }
                }
            }
        }
    }
}

/*
 * Reads HbborderPaymentHistorySchema data for commission processing and validates incoming
 * order-history bags. GetValidPaymentSchemas returns schema rows whose commission is not yet
 * calculated. GetByBillAcountNo returns MasterDatum rows whose linked schema has one of the given
 * bill account numbers. Both load untracked, so edits to the results are not saved by this
 * context. The validation pair checks eight order-history keys in order, logs the first failure
 * and fills obj by reflection.
 */
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories.Data
{
    public class HbbOrderPaymentHistorySchemaRepository : BaseRepository<HbborderPaymentHistorySchema>, IHbbOrderPaymentSchemaRepository
    {
        /// <summary>
        /// The same context handed to the base class, kept here to query its sets directly.
        /// </summary>
        private readonly CommissionContext db;
        public HbbOrderPaymentHistorySchemaRepository(CommissionContext db, ILogger<HbbOrderPaymentHistorySchemaRepository> log) : base(db, log)
        {
            this.db = db;
        }

        /// <summary>
        /// No filter beyond the flag, so every uncalculated row is loaded in one list.
        /// </summary>
        public async Task<List<HbborderPaymentHistorySchema>> GetValidPaymentSchemas()
        {
            return await db.HbborderPaymentHistoriesSchema
                .AsNoTracking()
                .Where(cc => cc.IsCommissionCalculated == false)
                .ToListAsync();
        }
        /// <summary>
        /// Loads the related schema with each MasterDatum. Rows without a schema are excluded, and
        /// the list's Contains becomes an IN test on BillAccountNo, so an empty list yields no
        /// rows.
        /// </summary>
        public async Task<List<MasterDatum>> GetByBillAcountNo(List<string> billAountNo)
        {
            return await db.MasterDatums
                .AsNoTracking()
                .Include(x => x.HbborderPaymentHistorySchema)
                .AsNoTracking()
                .Where(cc => cc.HbborderPaymentHistorySchema != null && billAountNo.Contains(cc.HbborderPaymentHistorySchema.BillAccountNo))
                .ToListAsync();
        }

        /// <summary>
        /// Returns (true, empty) only when OrderId, FDN, AccountID, UserID, PlanName, PlanCode,
        /// PlanPrice and DateTime all pass; earlier keys are already written to obj when a later
        /// one fails.
        /// </summary>
        public Tuple<bool, string> ValidatOrderHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Set first because failures are logged under SourceName; it stays on the shared log
            // repository afterwards.
            objLogManager.SourceName = "ProcessHbbOrderHistoryDirectCall";
            Tuple<bool, string> resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "OrderId", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "FDN", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "AccountID", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "UserID", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanName", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanCode", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            resultValidation = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanPrice", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            // DateTime is the only key converted to a non-string type.
            resultValidation = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "DateTime", out logID, obj);
            if (!resultValidation.Item1) return resultValidation;

            return new Tuple<bool, string>(true, string.Empty);
        }

        /// <summary>
        /// An absent key or failed conversion is logged as an error and returned as false with the
        /// message, with logID from the log call; success returns logID 0.
        /// </summary>
        public Tuple<bool, string> ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false)
        {

            bool convertedValue;
            string msgRes = string.Empty;
            if (!dicBag.ContainsKey(propertyName))
            {
                msgRes = $"Field not exist {propertyName}";
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, Common.DataContract.LogType.ERROR, msgRes);
                return new Tuple<bool, string>(false, msgRes);
            }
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
                // allowNull makes a failed conversion a success with no log and no change to obj;
                // the validator above does not pass it.
                if (allowNull)
                {
                    logID = 0;
                    return new Tuple<bool, string>(true, msgRes);
                }
                msgRes = $"Conversion faild for {propertyName} the comming value is {dicBag[propertyName]}";
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, Common.DataContract.LogType.ERROR, msgRes);
                return new Tuple<bool, string>(false, msgRes);
            }

        }
    }
}

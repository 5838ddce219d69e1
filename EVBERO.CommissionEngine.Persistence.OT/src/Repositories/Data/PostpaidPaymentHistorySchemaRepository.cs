/*
 * Validates incoming order fields for postpaid payment schema rows and reads those rows back from
 * the database. ValidatPostpaidPaymentSchemaDictionaryBag walks a fixed list of keys through
 * ValidateDictionaryBag. That method converts each value, optionally copies it onto a target
 * object by reflection, and logs an error row on the first missing or unconvertible field. The two
 * query methods read the PostpaidPaymentHistorySchema set without change tracking.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT.Data;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using EVBERO.Utilities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories.Data
{
    public class PostpaidPaymentHistorySchemaRepository : BaseRepository<PostpaidPaymentHistorySchema>, IPostpaidPaymentSchemaRepository
    {
        /// <summary>
        /// Kept alongside the base class so the query methods below can reach the
        /// PostpaidPaymentHistorySchema set; it is the same context passed to the base.
        /// </summary>
        private readonly CommissionContext db;
        public PostpaidPaymentHistorySchemaRepository(CommissionContext db, ILogger<PostpaidPaymentHistorySchemaRepository> log)
            : base(db, log)
        {
            this.db = db;
        }
        /// <summary>
        /// Checks OrderId, FDN, AccountID, UserID, PlanName, PlanCode, PlanPrice and DateTime in
        /// that order, returning the first failure's tuple and logID unchanged.
        /// </summary>
        public Tuple<bool, string> ValidatPostpaidPaymentSchemaDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null)
        {
            // Errors logged during these checks are tagged with this source name, which remains on
            // the passed-in log repository after the call.
            objLogManager.SourceName = "ProcessHbbOrderHistoryDirectCall";

            var ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "OrderId", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "FDN", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "AccountID", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "UserID", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanName", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanCode", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            ret = ValidateDictionaryBag(objLogManager, typeof(string), dicBag, "PlanPrice", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            // The DateTime key is the one value converted to DateTime rather than kept as a
            // string.
            ret = ValidateDictionaryBag(objLogManager, typeof(DateTime), dicBag, "DateTime", out logID, obj, false);
            if (!ret.Item1)
                return ret;

            return new Tuple<bool, string>(true, string.Empty);
        }

        public Tuple<bool, string> ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false)
        {
            var outFlag = false;
            var errorMassage = string.Empty;

            // A missing key fails at once and is logged; its value is never converted, so
            // allowNull does not apply here.
            if (!dicBag.ContainsKey(propertyName))
            {
                errorMassage = string.Format("Field not exist {0}", propertyName);
                logID = objLogManager.LogToDbNONAsync(null, objLogManager.SourceName, LogType.Error, errorMassage);
                return new Tuple<bool, string>(false, errorMassage);
            }

            var value = GeneralUtils.Convert(dicBag[propertyName], type, out outFlag);
            if (outFlag)
            {
                if (obj != null)
                    obj.GetType().GetProperty(propertyName).SetValue(obj, value);

                // Success returns an empty message and logID 0; only failures write a log row.
                logID = 0;
                return new Tuple<bool, string>(true, errorMassage);

            }
            else
            {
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
        public async Task<List<PostpaidPaymentHistorySchema>> GetValidPaymentSchemas()
        {
            // Returns every row whose IsCommissionCalculated is false, as untracked entities, or
            // an empty list when none remain.
            return await db.PostpaidPaymentHistorySchema.Where(cc => cc.IsCommissionCalculated == false).AsNoTracking().ToListAsync();
        }

        public async Task<List<PostpaidPaymentHistorySchema>> GetByBillAcountNo(string billAountNo)
        {
            // Matches BillAccountNo exactly and loads each row's MasterDatum with it; the result
            // is untracked, so changes to it are not saved by this context unless the entities are
            // attached again.
            return await db.PostpaidPaymentHistorySchema.Include(m => m.MasterDatum).Where(cc => cc.BillAccountNo == billAountNo).AsNoTracking().ToListAsync();
        }
    }
}

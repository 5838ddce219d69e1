/*
 * Declares the repository contract for PaymentHistory entities. It adds two dictionary validators
 * that return a Tuple<bool, string> and hand back a long through out logID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IPaymentHistoryRepository : IAsyncRepository<PaymentHistory>
    {
        Tuple<bool, string> ValidatPaymentHistoryDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object obj = null);
        /// <summary>
        /// Matches ValidateDictionaryBag in the order and upgrade history repositories. The out
        /// logID must be assigned on every normal return of an implementation.
        /// </summary>
        Tuple<bool, string> ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object obj = null, bool allowNull = false);
    }
}

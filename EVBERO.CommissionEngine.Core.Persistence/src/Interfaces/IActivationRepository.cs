/*
 * Adds to the Activation repository two validators over a string dictionary bag; each takes an
 * ILogRepository, returns a bool and hands back a long logID as an out parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IActivationRepository : IAsyncRepository<Activation>
    {
        bool ValidateActivationDictionaryBag(ILogRepository objLogManager, Dictionary<string, string> dicBag, out long logID, object? obj = null);
        bool ValidateDictionaryBag(ILogRepository objLogManager, Type type, Dictionary<string, string> dicBag, string propertyName, out long logID, object? obj = null, bool allowNull = false);
    }
}

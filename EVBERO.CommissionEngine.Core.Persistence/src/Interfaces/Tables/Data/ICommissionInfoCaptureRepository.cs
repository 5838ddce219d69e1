/*
 * Declares the repository contract for CommissionInfoCapture entities, the table that the seeded
 * CommissionInfoTypes commands select from as "CIC". It adds one awaited method that takes a query
 * string and returns an int.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces.Tables.Data
{
    public interface ICommissionInfoCaptureRepository : IAsyncRepository<CommissionInfoCapture>
    {
        Task<int> GetByQuery(string query);
    }
}

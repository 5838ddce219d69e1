/*
 * Declares the repository contract for ProductSellingException entities, inheriting the generic
 * async contract with no members added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Core.Domain;

namespace EVBERO.CommissionEngine.Core.Persistence.Interfaces
{
    public interface IProductSellingExceptionRepository : IAsyncRepository<ProductSellingException>
    {
    }
}

/*
 * Exposes two operations: one returns an HttpClient and one asynchronously yields a single
 * SubscriptionPlan rather than a list.
 */
using EVBERO.CommissionEngine.Common.DataContract;
using System.Net.Http;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Administration.Web.Helper
{
    /// <summary>The instance members of <see cref="CacheHelper"/>.</summary>
    public interface ICacheHelper
    {
        HttpClient GetAPIClient();
        Task<SubscriptionPlan> GetSubscriptionPlans();
    }
}

/*
 * ConfigureAudit takes a connection string but adds no registration, and hands the same service
 * collection back so calls can be chained.
 */
using Audit.Core;
using Audit.EntityFramework;
using Microsoft.Extensions.DependencyInjection;

namespace EVBERO.CommissionEngine.Core.Persistence
{
    public static class AuditConfiguration
    {
        public static IServiceCollection ConfigureAudit(this IServiceCollection serviceCollection, string connString)
        {
            return serviceCollection;
        }
    }
}

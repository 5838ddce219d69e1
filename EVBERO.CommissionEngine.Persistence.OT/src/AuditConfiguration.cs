/*
 * Provides a service-collection extension that takes a connection string and returns the same
 * collection for chaining.
 */
using Audit.Core;
using Microsoft.Extensions.DependencyInjection;

namespace EVBERO.CommissionEngine.Persistence.OT;

public static class AuditConfiguration
{
    public static IServiceCollection ConfigureAudit(this IServiceCollection serviceCollection, string connString)
    {
        return serviceCollection;
    }

}

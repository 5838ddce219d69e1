// The schema-handler plug-in loader contract, written from its implementation SchemaHandlerCustomManager.
using DomainSchema = EVBERO.CommissionEngine.Core.Domain.Schema;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.Manager
{
    public interface ISchemaHandlerCustomManager
    {
        List<ScheduledSchemaHandler> GetActivePlugins();
        T GetCustomHandlerPlugin<T>(string assemblyPath, string className, DomainSchema schema);
    }
}

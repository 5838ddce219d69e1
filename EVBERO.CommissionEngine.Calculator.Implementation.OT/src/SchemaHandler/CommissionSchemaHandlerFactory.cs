/*
 * Builds a CommissionSchemaHandler for a handler type by reading its calculation specification
 * through the unit of work and loading the named class from an assembly path.
 */
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public class CommissionSchemaHandlerFactory
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IServiceProvider serviceProvider;
        public CommissionSchemaHandlerFactory(IUnitOfWork UnitOfWork, IServiceProvider serviceProvider)
        {
            unitOfWork = UnitOfWork;
            this.serviceProvider = serviceProvider;
        }

        public async Task<CommissionSchemaHandler> Create(string type, Domain.OT.Schema schema)
        {
            SchemaHandlerCustomManager schemaCustomManager = new SchemaHandlerCustomManager(serviceProvider, schema);
            var schemaCalculationSpecifications = await this.unitOfWork.SchemaCalculationSpecifications.ListAllAsync(x => x.SchemaHandlerType == type);
            // Only the first specification matching the type is used.
            var schemaCS = schemaCalculationSpecifications.FirstOrDefault();

            var fullPath = "";
            // Paths join by plain concatenation with no separator added, e.g. "plugins/" plus
            // "Calc.dll" gives "plugins/Calc.dll"; a null or empty BasePath leaves AssemblyPath
            // unchanged.
            if (!string.IsNullOrEmpty(schemaCS.BasePath))
            {
                fullPath = schemaCS.BasePath + schemaCS.AssemblyPath;

            }
            else
            {
                fullPath = schemaCS.AssemblyPath;
            }
            // The manager, built from the service provider and schema, loads ClassName from that
            // path as a CommissionSchemaHandler.
            var objCommissionSchemaHandler = schemaCustomManager.GetCustomHandlerPlugin<CommissionSchemaHandler>(fullPath, schemaCS.ClassName, schema);
            return objCommissionSchemaHandler;
        }
    }
}

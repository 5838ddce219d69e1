/*
 * Defines the common base for schema handlers, which holds the schema's commission elements and
 * forwards rule loading and the trial flag to each of them. It also defines a factory that builds
 * a concrete handler by loading, through SchemaHandlerCustomManager, the class named in the
 * schema's calculation specification from that specification's assembly.
 */
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.Activities.Rules;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler
{
    public abstract class CommissionSchemaHandler : EVBERO.CommissionEngine.Common.DataContract.Schema
    {
        /// <summary>
        /// Read from the environment each time a handler is built. The derived handlers pass it to
        /// their base query as the dealer extension.
        /// </summary>
        protected readonly string SchemaSpecificDealersQueryExtension = System.Environment.GetEnvironmentVariable("BaseQueryExtension.SchemaSpecificDealers");
        #region -------------REGION CONSTRUCTOR-------

        public CommissionSchemaHandler()
        {

        }

        public CommissionSchemaHandler(List<CommissionElementHandler> commissionElements)
        {
            this.CommissionElements = commissionElements;
        }

        #endregion

        #region ------------REGION PROPERTIES---------

        public List<CommissionElementHandler> CommissionElements { get; set; }
        #endregion

        #region -------------RULES & METHODS----------

        /// <summary>
        /// CommissionElements must be set first, because iterating a null list throws.
        /// </summary>
        public void LoadRules()
        {
            foreach (var commissionElement in CommissionElements)
            {
                commissionElement.LoadRules();
            }
        }

        protected bool IsTrail { get; set; }

        /// <summary>
        /// Unlike LoadRules, this tolerates a null element list and then only stores the flag.
        /// </summary>
        public void SetTrial(bool _isTrail)
        {
            IsTrail = _isTrail;
            if (CommissionElements != null)
                CommissionElements.ForEach(item => item.SetTrial(IsTrail));
        }

        public abstract RuleValidation GetRuleValidation();
        #endregion

    }

    public class CommissionSchemaHandlerFactory
    {
        private readonly IUnitOfWork unitOfWork;
        private readonly IServiceProvider serviceProvider;
        public CommissionSchemaHandlerFactory(IUnitOfWork UnitOfWork, IServiceProvider serviceProvider)
        {
            this.unitOfWork = UnitOfWork;
            this.serviceProvider = serviceProvider;
        }

        public async System.Threading.Tasks.Task<CommissionSchemaHandler> Create(string type, CommissionEngine.Core.Domain.Schema schema)
        {
            SchemaHandlerCustomManager schemaCustomManager = new SchemaHandlerCustomManager(serviceProvider, schema);
            var schemaCalculationSpecifications = await unitOfWork.SchemaCalculationSpecifications.ListAllAsync(x => x.ID == schema.CalculationSpecificationID);
            // If no specification matches the ID, schemaCS is null and the next line throws.
            var schemaCS = schemaCalculationSpecifications.FirstOrDefault();

            string fullPath = "";

            // The two parts are joined as plain strings, so BasePath must end with its own
            // separator. An empty or null BasePath leaves AssemblyPath unchanged.
            if (!string.IsNullOrEmpty(schemaCS.BasePath))
            {
                fullPath = schemaCS.BasePath + schemaCS.AssemblyPath;
            }
            else
            {
                fullPath = schemaCS.AssemblyPath;
            }

            CommissionSchemaHandler objCommissionSchemaHandler = schemaCustomManager.GetCustomHandlerPlugin<CommissionSchemaHandler>(fullPath, schemaCS.ClassName, schema);

            return objCommissionSchemaHandler;

        }

    }
}

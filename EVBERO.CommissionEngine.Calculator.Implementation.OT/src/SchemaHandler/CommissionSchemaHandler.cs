/*
 * Serves as the shared base for the schema handlers, holding the list of commission elements and
 * fanning calls out to them. LoadRules and SetTrial forward to every element. Subclasses supply
 * rule validation and read SchemaSpecificDealersQueryExtension in their constructors.
 */
using EVBERO.CommissionEngine.Calculator.Implementation.OT.BussinessLogic;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using System.Workflow.Activities.Rules;
using System.Xml.Serialization;

namespace EVBERO.CommissionEngine.Calculator.Implementation.OT.SchemaHandler
{
    public abstract class CommissionSchemaHandler : Common.DataContract.Schema
    {
        public abstract RuleValidation GetRuleValidation();

        #region Parameters



        public List<CommissionElementHandler> CommissionElements { get; set; }

        #endregion
        

        /// <summary>
        /// Read from the environment each time a handler is constructed. The value can be null,
        /// which string.Format then renders as empty.
        /// </summary>
        protected readonly string SchemaSpecificDealersQueryExtension = Environment.GetEnvironmentVariable("BaseQueryExtension.SchemaSpecificDealers");


        #region Constructors

        public CommissionSchemaHandler()
        {
        }

        public CommissionSchemaHandler(List<CommissionElementHandler> commissionElements)
        {
            CommissionSchemaHandler sch = this;
            sch.CommissionElements = commissionElements;
        }

        #endregion

        /// <summary>
        /// CommissionElements must be set before this call. Unlike SetTrial, this method does not
        /// check for null.
        /// </summary>
        public void LoadRules()
        {
            var sch = this;
            foreach (var ele in sch.CommissionElements)
            {
                ele.LoadRules();
            }

        }

        protected bool IsTrail { get; set; }
        /// <summary>
        /// Stores the flag and pushes it to each element that exists at the time of the call.
        /// Elements assigned afterwards do not receive it.
        /// </summary>
        public void SetTrial(bool _isTrail)
        {
            IsTrail = _isTrail;
            if (CommissionElements != null)
                CommissionElements.ForEach(item => item.SetTrial(IsTrail));
        }

    }
}

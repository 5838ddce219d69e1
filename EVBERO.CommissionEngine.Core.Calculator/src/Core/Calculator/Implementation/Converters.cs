/*
 * Turns persisted commission records (elements, cycles, schemas and dealer suspensions) into
 * data-contract views and the handler objects that run calculations. Plain conversions map each
 * item with AutoMapper, keeping input order. Schema conversion asks the factory for a handler
 * chosen by the schema's calculation specification, then attaches element handlers and a
 * suspension list to it. Element handlers point back to their schema handler and carry a rule set
 * read from workflow markup. The factory and every element handler use the same unit of work.
 */
using AutoMapper;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic;
using EVBERO.CommissionEngine.Core.Calculator.Implementation.SchemaHandler;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace EVBERO.CommissionEngine.Core.Calculator.Implementation
{
    public class Converters
    {
        /// <summary>
        /// Built in the constructor from the same unit of work, so handlers it creates share that
        /// unit of work.
        /// </summary>
        public readonly CommissionSchemaHandlerFactory _CommissionSchemaHandlerFactory;
        private readonly IUnitOfWork unitOfWork;

        private readonly IMapper mapper;

        public Converters(IUnitOfWork UnitOfWork, IMapper Mapper, IServiceProvider serviceProvider)
        {
            unitOfWork = UnitOfWork;
            mapper = Mapper;
            _CommissionSchemaHandlerFactory = new CommissionSchemaHandlerFactory(unitOfWork, serviceProvider);
        }

        /// <summary>
        /// Maps one contract object per element in input order; an empty list gives an empty
        /// result.
        /// </summary>
        public List<CommissionElement> ConvertToCommissionElements(List<EVBERO.CommissionEngine.Core.Domain.Element> elements)
        {
            var retVal = new List<EVBERO.CommissionEngine.Common.DataContract.CommissionElement>();
            foreach (var element in elements)
            {
                retVal.Add(mapper.Map<EVBERO.CommissionEngine.Core.Domain.Element, EVBERO.CommissionEngine.Common.DataContract.CommissionElement>(element));
            }
            return retVal;
        }

        public List<CommissionCycleView> ConvertToCommissionCycles(List<EVBERO.CommissionEngine.Core.Domain.Cycle> cycles)
        {
            var retVal = new List<EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView>();
            foreach (var element in cycles)
            {
                retVal.Add(mapper.Map<EVBERO.CommissionEngine.Core.Domain.Cycle, EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView>(element));
            }
            return retVal;
        }

        /// <summary>
        /// Schemas are handled one at a time, each awaited before the next, so the result keeps
        /// input order.
        /// </summary>
        public async Task<List<CommissionSchemaHandler>> ConvertToCommissionSchemaHandlers(List<EVBERO.CommissionEngine.Core.Domain.Schema> schemas)
        {
            var commissionSchemaHandlers = new List<CommissionSchemaHandler>();
            foreach (var schema in schemas)
            {
                var commSchemaHandler = await _CommissionSchemaHandlerFactory.Create(schema.CalculationSpecification.SchemaHandlerType, schema);
                // Element handlers are built only after the schema handler exists, because each
                // stores it as Schema and takes its rule validation from it.
                commSchemaHandler.CommissionElements = ConvertToCommissionElementHandlers(schema.Elements.ToList(), commSchemaHandler);
                commSchemaHandler.Suspensions = ConvertToCommissionSuspensionListHandlers(schema.DealerSuspensions.ToList());
                commissionSchemaHandlers.Add(commSchemaHandler);
            }
            return commissionSchemaHandlers;
        }

        public List<EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic.CommissionElementHandler> ConvertToCommissionElementHandlers(List<EVBERO.CommissionEngine.Core.Domain.Element> elements, CommissionSchemaHandler schema)
        {
            var commisisonElements = new List<EVBERO.CommissionEngine.Core.Calculator.Implementation.BussinessLogic.CommissionElementHandler>();
            foreach (var element in elements)
            {
                // Collects one message per language text; with no message or no texts the element
                // gets an empty list rather than null.
                List<NotificationMessages> notificationMessage = new List<NotificationMessages>();
                if (element.NotificationMessage != null && element.NotificationMessage.NotificationMessageTexts != null)
                {
                    element.NotificationMessage.NotificationMessageTexts.ToList().ForEach(item => notificationMessage.Add(new NotificationMessages
                    {
                        LanguageId = item.LanguageId,
                        MessageText = item.Text
                    }));
                }

                // The context returned by the unit of work must be a CommissionContext, or this
                // cast throws InvalidCastException.
                var newCommissionElement = new CommissionElementHandler((EVBERO.CommissionEngine.Core.Persistence.CommissionContext)unitOfWork.Context())
                {
                    ID = element.ID,
                    EnableNotifications = element.EnableNotifications,
                    ForeignName = element.ForeignName,
                    Name = element.Name,
                    IsEssential = element.IsEssential,
                    AllowMultiEvaluation = element.AllowMultiEvaluation,                                        
                    NotificationMessageId = element.NotificationMessageId,
                    NotificationMessage = notificationMessage,
                    Ordinal = element.Ordinal,
                    Rules = element.Rules,
                    SchemaID = element.SchemaId,
                    Weight = element.Weight,
                    MaxWeight = element.MaxWeight,
                    Schema = schema
                };
                System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer serializer = new System.Workflow.ComponentModel.Serialization.WorkflowMarkupSerializer();
                // The Rules value's string form is read as a whole XML document of workflow
                // markup.
                var stringReader = new System.Xml.XmlTextReader(newCommissionElement.Rules.ToString(), System.Xml.XmlNodeType.Document, null);
                // With no resolver, references in the markup to external resources are not fetched
                // while it is read.
                stringReader.XmlResolver = null;
                // The markup's root must deserialize to a RuleSet, or the cast throws.
                newCommissionElement.RuleSet = (System.Workflow.Activities.Rules.RuleSet)serializer.Deserialize(stringReader);
                stringReader.Close();
                // Every element of one schema gets its validation from the same schema handler.
                newCommissionElement.Validation = schema.GetRuleValidation();
                commisisonElements.Add(newCommissionElement);
            }
            return commisisonElements;
        }

        /// <summary>
        /// Maps each dealer suspension to one SuspensionList entry, keeping input order.
        /// </summary>
        public List<SuspensionList> ConvertToCommissionSuspensionListHandlers(List<EVBERO.CommissionEngine.Core.Domain.DealerSuspension> suspensions)
        {
            var dealerSuspensionList = new List<SuspensionList>();
            foreach (var suspension in suspensions)
            {
                dealerSuspensionList.Add(mapper.Map<EVBERO.CommissionEngine.Core.Domain.DealerSuspension, EVBERO.CommissionEngine.Common.DataContract.SuspensionList>(suspension));
            }
            return dealerSuspensionList;            
        }
    }
}

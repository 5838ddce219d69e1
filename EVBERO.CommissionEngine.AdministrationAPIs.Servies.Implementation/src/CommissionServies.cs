/*
 * Runs the administration side of the commission engine: it turns incoming cycle, schema, element,
 * suspension and notification view models into domain entities and saves them through the injected
 * unit of work, and maps stored entities back to view models. Add and update paths first normalise
 * a schema by turning its commission target id into the target name from Enums and rebuilding its
 * Query filter text from activation dates. They then validate through the IsValidCycle,
 * IsValidSchema, IsValidElement chain before mapping. Read paths reverse the mapping, including
 * parsing channel, product and date filters back out of the stored Query string. Static fields
 * hold lookup lists shared by every instance, and most write methods report exceptions inside a
 * BusinessResponse instead of throwing.
 */
using EVBERO.CommissionEngine.AdministrationAPIs.DataContract;
using EVBERO.CommissionEngine.AdministrationAPIs.Servies.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT.Tables.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using dc = EVBERO.CommissionEngine.AdministrationAPIs.DataContract;
using domain = EVBERO.CommissionEngine.Domain.OT;
using CommissionCycleView = EVBERO.CommissionEngine.Common.DataContract.CommissionCycleView;
namespace EVBERO.CommissionEngine.AdministrationAPIs.Servies.Implementation
{
    /// <summary>
    /// Every repository access goes through the single unit of work given to the constructor. The
    /// static fields below are shared across all instances, so whatever they hold outlives any one
    /// request.
    /// </summary>
    public class CommissionServies : ICommissionServies
    {
        private static readonly object calcSpecificationListLocker = new object();
        private static readonly object subscriptionTypesListLocker = new object();
        /// <summary>
        /// Static, so shared by every instance; GetSchemaCalculationSpecifications tests it for
        /// null before reading specifications from the repository.
        /// </summary>
        private static List<SchemaCalculationSpecification> calcSpecificationList;
        /// <summary>
        /// Static list returned by GetSubscriptionPlans and filtered by GetProductsFromQuery when
        /// rebuilding a schema's product selection.
        /// </summary>
        private static List<SubscriptionPlan> subscriptionPlansList = null;
        /// <summary>
        /// Static list that GetCommissionableEventList fills on first use and returns on later
        /// calls; nothing in this class clears it, so event types added afterwards are not seen
        /// until the process restarts.
        /// </summary>
        private static List<CommissionableEvent> eventTypeList;
        /// <summary>
        /// Source of every repository used here: Cycles, Schemas, Elements, DealerSuspensions,
        /// NotificationMessages, NotificationMessageTexts, SchemaCalculationSpecifications,
        /// EventTypes and Logs.
        /// </summary>
        private readonly IUnitOfWork unityOfWork;

        public CommissionServies(IUnitOfWork unityOfWork)
        {
            this.unityOfWork = unityOfWork;
        }

        #region Commission Cycles
        /// <summary>
        /// Creates a cycle together with its schemas, their elements and their dealer suspensions
        /// in one AddAsync call on the cycle repository. Each schema is normalised first, then the
        /// whole request is validated, then everything is mapped to domain objects attached to the
        /// new cycle.
        /// </summary>
        public async Task<BusinessResponse> AddCycle(CommissionCycleView oCycle, List<SchemaModel> cycleSchemas)
        {
           
            var validationMsg = string.Empty;

            // Normalisation runs over cycleSchemas before the null check in the try block, so
            // exceptions raised here are not turned into a BusinessResponse and reach the caller.
            foreach (var schema in cycleSchemas)
            {
                // Looks up the handler type of the schema's calculation specification; an unknown
                // specification ID yields an empty string and takes the else branch.
                var schemaHandlerType = GetSchemaCalculationHandler(schema.CalculationSpecificationID);
                // Schemas handled as InstantProductSelling always have their commission target
                // forced to the dealer class entry, whatever the caller sent. The class id is
                // reset to 0.
                if (schemaHandlerType == "InstantProductSelling")
                {
                    // FirstOrDefault returns null if Enums has no entry whose id is
                    // "dealerclassid", and reading .name then throws NullReferenceException.
                    schema.CommissionMerited = Enums.GetCommissionTargetList().FirstOrDefault(x => x.id.ToLower() == "dealerclassid").name;
                    schema.CommissionMeritedClassId = 0;
                }
                else
                {
                    // The caller sends a target id. It is matched case-insensitively, so
                    // "DealerClassId" and "dealerclassid" find the same entry. A null
                    // CommissionMerited makes ToLower throw here.
                    var CM = Enums.GetCommissionTargetList().FirstOrDefault(x => x.id.ToLower() == schema.CommissionMerited.ToLower());

                    // The stored value is the target's name, not its id; an id that matches
                    // nothing is stored as null. GetCycleSchemas maps the name back to the id when
                    // reading.
                    schema.CommissionMerited = CM != null ? CM.name :  null;
                }
                // Replaces whatever Query the caller sent with conditions built only from the
                // activation date range.
                SetSchemaQuery(schema);

                // An empty list keeps the later suspension mapping free of null checks; the
                // mapping loop also skips empty lists.
                if (schema.Suspensions == null)
                {
                    schema.Suspensions = new List<SuspensionList>();
                }
            }
            try
            {
                // A cycle without schemas is rejected with a bare Fail and no message.
                if (oCycle == null || cycleSchemas==null || cycleSchemas.Count == 0)
                {
                    return new BusinessResponse(ResponseCode.Fail);
                }

                // Because a new cycle has ID <= 0, IsValidCycle also validates every schema and,
                // through it, every element; the first failure message is returned to the caller.
                if (!IsValidCycle(oCycle, cycleSchemas, out validationMsg))
                {
                    return new BusinessResponse(ResponseCode.Fail, validationMsg);
                }

                // Builds the domain graph: one domain.Schema per SchemaModel, each owning its
                // mapped elements and suspensions, so the single AddAsync on the cycle receives
                // the whole tree.
                var Schemas = new List<domain.Schema>();
                foreach (var _schema in cycleSchemas)
                {
                    var elements = new List<domain.Element>();
                    // A schema with no elements would already have failed IsValidSchema. The guard
                    // still lets this mapping work if that validation changes.
                    if (_schema.CommissionElements != null && _schema.CommissionElements.Count > 0)
                    {
                        foreach (var element in _schema.CommissionElements)
                        {
                            var _element = new domain.Element
                            {
                                Name = element.Name,
                                ForeignName = element.ForeignName,
                                Weight = element.Weight,
                                AllowMultiEvaluation = element.AllowMultiEvaluation,
                                EnableNotifications = element.EnableNotifications,
                                IsEssential = element.IsEssential,
                                IsHidden = element.IsHidden,
                                MaxWeight = element.MaxWeight,
                                RuleBuilderData = element.RuleBuilderData,
                                Ordinal = element.Ordinal,
                                Rules = element.Rules,
                                CreatedBy = "User.Identity.Name"
                            };
                            elements.Add(_element);
                        }
                    }

                    var suspensions = new List<domain.DealerSuspension>();
                    if (_schema.Suspensions != null && _schema.Suspensions.Count > 0)
                    {
                        foreach (var suspension in _schema.Suspensions)
                        {
                            var _suspension = new domain.DealerSuspension
                            {
                                IsActive = suspension.IsActive,
                                DealerCode = suspension.DealerCode,
                                EndDate = suspension.EndDate,
                                Reason = suspension.Reason,
                                StartDate = suspension.StartDate,
                                CreatedBy = "User.Identity.Name"
                            };
                            suspensions.Add(_suspension);
                        }
                    }
                    // CommissionMeritedClassId is a number on the view model but a string on the
                    // entity, hence ToString; with the InstantProductSelling branch it becomes
                    // "0".
                    var _schema1 = new domain.Schema
                    {
                        CalculationSpecificationID = _schema.CalculationSpecificationID,
                        Active = _schema.Active,
                        BrandId = _schema.BrandId,
                        Elements = elements,
                        CommissionMerited = _schema.CommissionMerited,
                        CommissionMeritedClassId = _schema.CommissionMeritedClassId.ToString(),
                        ForeignName = _schema.ForeignName,
                        ID = _schema.ID,
                        Name = _schema.Name,
                        Query = _schema.Query,
                        DealerSuspensions = suspensions,
                        NotificationID = _schema.NotificationId,
                        ApplicableFrom = _schema.ApplicableFrom,
                        ApplicableTo = _schema.ApplicableTo,
                        CreatedBy = "User.Identity.Name",
                        CreationDate = DateTime.Now
                    };
                    Schemas.Add(_schema1);
                }
                // One timestamp is captured so CreationDate and UpdatedDate of a new cycle are
                // equal; CreatedAt reads the clock again and can differ by a few ticks.
                DateTime currentTime = DateTime.Now;
                var cycleDC = new domain.Cycle
                {
                    CreationDate = currentTime,
                    CuttOffTime = oCycle.CuttOffTime,
                    DayOfMonth = oCycle.DayOfMonth,
                    FrequencyId = oCycle.FrequencyID,
                    Lateness = oCycle.Lateness,
                    DayOfWeek = oCycle.DayOfWeek,
                    ForeignName = oCycle.ForeignName,
                    Name = oCycle.Name,
                    ChannelMemberType = oCycle.ChannelMemberType,
                    ChannelMemberSalesType = oCycle.ChannelMemberSalesType,
                    UpdatedDate = currentTime,
                    IsEnabled = oCycle.IsEnabled,
                    CycleTypeId = oCycle.CycleTypeID,
                    ExecutionTime = ParseTimeString(oCycle.ExecutionTimeString),
                    CreatedBy = "User.Identity.Name",
                    CreatedAt = DateTime.Now,
                    Schemas = Schemas

                };

                // The saved entity is not used; the caller gets only a success message and no new
                // cycle ID.
                var savedCycle = await unityOfWork.Cycles.AddAsync(cycleDC);
                return new BusinessResponse(ResponseCode.Success, "Cycle saved successfully.");
            }
            catch (Exception ex)
            {
                // Any exception from mapping or persistence is wrapped into a BusinessResponse.
                return new BusinessResponse(ex);
            }
        }
        /// <summary>
        /// Synchronous lookup of a specification's SchemaHandlerType. It blocks on the async
        /// specification list with .Result and returns an empty string when no specification has
        /// the given ID.
        /// </summary>
        private string GetSchemaCalculationHandler(long CalcSpecID)
        {
            string result = string.Empty;
            var handler = GetSchemaCalculationSpecifications().Result.FirstOrDefault(scs => scs.ID == CalcSpecID);
            if (handler != null)
            {
                result = handler.SchemaHandlerType;
            }
            return result;
        }
        /// <summary>
        /// Maps each stored specification to the data-contract type. The entity's BaseQuery becomes
        /// Query, and ID, Name and SchemaHandlerType are copied unchanged. The repository is read
        /// only when the static calcSpecificationList is null.
        /// </summary>
        public async Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {
            List<SchemaCalculationSpecification> schemaCalculationSpecification = new List<SchemaCalculationSpecification>();
            
            if (calcSpecificationList == null)
            {
                var schemaCalculationSpecifications = await unityOfWork.SchemaCalculationSpecifications.ListAllAsync();
                foreach (var calculationSpecification in schemaCalculationSpecifications)
                {
                    var specification = new SchemaCalculationSpecification();
                    specification.ID = calculationSpecification.ID;
                    specification.Name = calculationSpecification.Name;
                    specification.Query = calculationSpecification.BaseQuery;
                    specification.SchemaHandlerType = calculationSpecification.SchemaHandlerType;
                    schemaCalculationSpecification.Add(specification);
                }
                 
            }
            // Returns the freshly built local list; the static calcSpecificationList is only
            // tested here and is not assigned.
            return schemaCalculationSpecification;
        }
        /// <summary>
        /// Lists channel member codes from the lookups integration as generic Lookup items, with ID
        /// as Id and DealerCode as Name. GetChannelFromQuery filters this list against the ids
        /// found in a schema query.
        /// </summary>
        public async Task<List<Lookup>> GetChannelTypes()
        {
            var channelDealerCodes = await LopkupsIntegration.GetSystemChannelMemberCode();
            return channelDealerCodes.Select(x => new Lookup
            {
                Id = x.ID,
                Name = x.DealerCode
            }).ToList();

        }
        
        /// <summary>
        /// Same projection as GetChannelTypes but for channel member classes, copying Id and Name
        /// directly.
        /// </summary>
        public async Task<List<Lookup>> GetChannelMemberClass()
        {
            var channelDealerCodes = await LopkupsIntegration.GetChannelMemberClass();
            return channelDealerCodes.Select(x => new Lookup
            {
                Id = x.Id,
                Name = x.Name
            }).ToList();

        }
        #region Methods

        private bool IsValidChannel(SchemaModel Schema, out string validationMsg)
        {
            if (Schema.RequesterClasses != null)
            {
                if (Schema.RequesterClasses.Count > 0)
                {
                    validationMsg = string.Empty;
                    return true;
                }
            }
            validationMsg = "Schema : " + Schema.Name + " Channel is mandatory";
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: cycle name and foreign name,
        /// then sales type, then member type, then the schemas. Schemas are checked only when the
        /// cycle is new (ID &lt;= 0). UpdateCycle passes null schemas with a positive ID and so
        /// never reaches that branch.
        /// </summary>
        private bool IsValidCycle(CommissionCycleView oCycle, List<SchemaModel> cycleSchemas, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oCycle.Name) || string.IsNullOrWhiteSpace(oCycle.ForeignName))
            {
                validationMsg = "Commission cycle name and foreign name are mandatory";
                return false;
            }
            // IsNullOrEmpty rather than IsNullOrWhiteSpace, so a sales type or member type made
            // only of spaces passes, while a blank name does not.
            if (string.IsNullOrEmpty(oCycle.ChannelMemberSalesType))
            {
                validationMsg = "Channel Member SalesType are mandatory";
                return false;
            }
            if (string.IsNullOrEmpty(oCycle.ChannelMemberType))
            {
                validationMsg = "Channel Member Type are mandatory";
                return false;
            }
            if (oCycle.ID <= 0)
            {
                // A new cycle must carry at least one schema; AddCycle also rejects this case
                // before calling here.
                if (cycleSchemas == null || cycleSchemas.Count == 0)
                {
                    validationMsg = "Schema should be added first";
                    return false;
                }
                foreach (var schema in cycleSchemas)
                {
                    if (!IsValidSchema(schema, out validationMsg))
                    {
                        return false;
                    }
                }
            }
            validationMsg = "";
            return true;
        }

        /// <summary>
        /// Turns a UI time string into a time of day using Constants.UITimeFormat in the current
        /// culture. The date part that ParseExact produces is discarded. The AM/PM designator must
        /// match the server's culture, so "02:30 PM" parses only where "PM" is that culture's
        /// designator. Blank input yields zero.
        /// </summary>
        private TimeSpan ParseTimeString(string timeString)
        {
            TimeSpan timeSpan = new TimeSpan();
            if (!string.IsNullOrWhiteSpace(timeString))
            {
                var date = DateTime.ParseExact(timeString, Constants.UITimeFormat, System.Globalization.CultureInfo.CurrentCulture);
                timeSpan = new TimeSpan(date.Hour, date.Minute, date.Second);
            }

            return timeSpan;
        }
        /// <summary>
        /// Order of checks: names, notification id, at least one element, the applicable date
        /// range, then each element. The first failure sets the message and returns false.
        /// </summary>
        private bool IsValidSchema(SchemaModel oSchema, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oSchema.Name) || string.IsNullOrWhiteSpace(oSchema.ForeignName))
            {
                validationMsg = "Commission schema name and foreign name are mandatory";
                return false;
            }
            if (string.IsNullOrEmpty(oSchema.NotificationId))
            {
                validationMsg = "Commission Notification are mandatory";
                return false;
            }
            if (oSchema.CommissionElements == null || oSchema.CommissionElements.Count == 0)
            {
                validationMsg = "Element should be added first";
                return false;
            }
            DateTime? from = oSchema.ApplicableFrom;
            DateTime? to = oSchema.ApplicableTo;

            // The range is checked only when both ends are set, and equal dates are allowed. Only
            // a From strictly later than To fails, even by one second.
            if (from.HasValue && to.HasValue && from.GetValueOrDefault() > to.GetValueOrDefault())
            {
                validationMsg = "Applicable From can't be greater than Applicable To";
                return false;
            }
            // Elements are validated in list order, and the message of the first invalid one is
            // returned as the schema's message.
            foreach (CommissionElement element in oSchema.CommissionElements)
            {
                if (!IsValidElement(element, out validationMsg))
                {
                    return false;
                }
            }
            validationMsg = "";
            return true;
        }

        /// <summary>
        /// An element needs a name, a foreign name and a non-blank Rules text; Weight, MaxWeight
        /// and Ordinal are not range-checked here.
        /// </summary>
        private bool IsValidElement(CommissionElement oElement, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oElement.Name) || string.IsNullOrWhiteSpace(oElement.ForeignName))
            {
                validationMsg = "Commission element name and foreign name are mandatory";
                return false;
            }
            if (string.IsNullOrWhiteSpace(oElement.Rules))
            {
                validationMsg = "The rules must be defined for each element.";
                return false;
            }
            validationMsg = "";
            return true;
        }

        /// <summary>
        /// Rebuilds the schema's filter text from the activation date range alone. With both dates
        /// set the result is "ACD.ActivationDate &gt;= 'yyyy-MM-dd' AND ACD.ActivationDate &lt;=
        /// 'yyyy-MM-dd'" with the two dates filled in. With neither set it is an empty string. Any
        /// channel or product condition previously in Query is dropped.
        /// </summary>
        private void SetSchemaQuery(SchemaModel schema)
        {
            schema.Query = "";
            List<string> conditions = new List<string>();
            if (schema.ActivationApplicableFrom != null)
            {
                // The null-check flag is false, so no "IS NOT NULL" clause is added for activation
                // dates.
                conditions.Add(SetDatesIntoQuery(schema.ActivationApplicableFrom.Value, "ActivationDate", ">=", false));
            }
            if (schema.ActivationApplicableTo != null)
            {
                conditions.Add(SetDatesIntoQuery(schema.ActivationApplicableTo.Value, "ActivationDate", "<=", false));
            }
            // Joining with " AND " means a single condition carries no leading or trailing AND,
            // and an empty list gives an empty string.
            schema.Query = string.Join(" AND ", conditions);
        }

        private string SetChannelsIntoQuery(List<Lookup> channels, string CommissionMerited)
        {
            string result = "";
            for (int i = 0; i < channels.Count(); i++)
            {

                if (i == 0)
                    result = GetSchemaCommissionMeritedCondition(CommissionMerited) + channels[i].Id;
                else
                    result = result + ',' + channels[i].Id.ToString();
            }
            if (!string.IsNullOrEmpty(result))
                result = result + ")";
            return result;
        }

        private string SetProductsIntoQuery(List<SubscriptionPlan> products)
        {
            string result = "";
            for (int i = 0; i < products.Count(); i++)
            {
                if (i == 0)
                    result = "AND ACD.Product in ('" + products[i].Msisdn + "'";
                else
                    result = result + ",'" + products[i].Msisdn + "'";
            }
            if (!string.IsNullOrEmpty(result))
                result = result + ")";
            return result;
        }

        /// <summary>
        /// Formats one comparison against an ACD column, keeping only the date part in yyyy-MM-dd
        /// form. With addNullValidation the result is "ACD.Col IS NOT NULL AND ACD.Col &gt;=
        /// '&lt;date&gt;'". The spacing written here, with a space on each side of the operator, is
        /// the first pattern GetDateFromQuery tries when parsing it back.
        /// </summary>
        private string SetDatesIntoQuery(DateTime dateTime, string operand, string _operator, bool addNullValidation)
        {
            string result = string.Empty;
            List<string> conditions = new List<string>();
            if (addNullValidation)
                conditions.Add(string.Format("ACD.{0} IS NOT NULL", operand));
            conditions.Add(string.Format("ACD.{0} {1} '{2}'", operand, _operator, dateTime.ToString("yyyy-MM-dd")));
            result = string.Join(" AND ", conditions);
            return result;
        }
        private string GetSchemaCommissionMeritedCondition(string commissionMerited)
        {
            switch (commissionMerited)
            {
                default:
                    return "";
                case "Distributor":
                    return "ACD.SoldToClassId in (";
                case "Activator":
                    return "ACD.ActivatedByClassId in (";
                case "Dealer":
                    return "PS.DealerClassID in (";

            }
        }
        #endregion Method
        #region GetAllCycles
        /// <summary>
        /// Inverse of ParseTimeString for display. Only the hours, minutes and seconds of the span
        /// go into a fixed date, so 14:30:00 becomes "02:30 PM" under a culture using PM. Any whole
        /// days in the span are dropped.
        /// </summary>
        private string FormatTimeSpan(TimeSpan timespan)
        {
            return new DateTime(1970, 1, 1, timespan.Hours, timespan.Minutes, timespan.Seconds).ToString(Constants.UITimeFormat);
        }
        #endregion GetAllCycles
        #region GetCycleSchemas
        #region Methods
        /// <summary>
        /// Recovers the channel list from a stored query. It picks the column key by which class-id
        /// column appears, falling back to PS.DealerClassID, then takes the text between "in (" and
        /// the next ")". For "ACD.SoldToClassId in (3, '7')" the ids are "3" and "7". Channel types
        /// whose Id string equals one of them are returned. A query without the key gives an empty
        /// list.
        /// </summary>
        private List<Lookup> GetChannelFromQuery(string query)
        {
            string[] channelArray = null;
            string key;
            // The first test matches the column name without the " in (" suffix, so any mention of
            // ACD.ActivatedByClassId selects that key, even if the IN list is written differently;
            // IndexOf below then returns -1 and an empty list results.
            if (query.Contains("ACD.ActivatedByClassId"))
            {
                key = "ACD.ActivatedByClassId in (";
            }
            else if (query.Contains("ACD.SoldToClassId in ("))
            {
                key = "ACD.SoldToClassId in (";
            }
            else
            {
                key = "PS.DealerClassID in (";
            }
            // A null query throws on Contains above; GetCycleSchemas catches that and returns null
            // for the whole result.
            int pFrom = query.IndexOf(key);

            if (pFrom == -1)
                return new List<Lookup>();
            pFrom += key.Length;

            string substring = query.Substring(pFrom);
            int pTo = substring.IndexOf(")");
            if (pTo == -1)
                return new List<Lookup>();
            substring = substring.Substring(0, pTo);
            Console.WriteLine(substring);
            // Spaces and single quotes are stripped before splitting, so quoted and unquoted
            // numeric ids compare the same way against Id.ToString().
            channelArray = substring.Replace(" ", "").Replace("'", "").Split(',');
            // Blocks on GetChannelTypes with .Result and calls the lookups integration once per
            // parsed query.
            return GetChannelTypes().Result.Where(x => channelArray.Any(i => i == x.Id.ToString())).ToList();
        }

        /// <summary>
        /// Recovers product selections from a query by reading the values inside "Product in (...)"
        /// the same way GetChannelFromQuery does. Each value is compared against a plan's
        /// ModifiedBy. Returns null, not an empty list, when the query has no such clause or the
        /// list has no closing parenthesis.
        /// </summary>
        private List<SubscriptionPlan> GetProductsFromQuery(string query)
        {
            string[] productArray = null;

            string key = "Product in (";
            int pFrom = query.IndexOf(key);

            if (pFrom == -1)
                return null;
            pFrom += key.Length;

            string substring = query.Substring(pFrom);
            int pTo = substring.IndexOf(")");
            if (pTo == -1)
                return null;
            substring = substring.Substring(0, pTo);
            Console.WriteLine(substring);
            productArray = substring.Replace(" ", "").Replace("'", "").Split(',');
            return GetSubscriptionPlans().Result.Where(x => productArray.Any(i => i == x.ModifiedBy)).ToList();
        }

        /// <summary>
        /// Finds the date compared against a column by trying eight spellings of "operand operator=
        /// '" with and without spaces around the operator and the equals sign. The first spelling
        /// found wins. Called with "&gt;" it finds "ACD.ActivationDate &gt;= '" as SetSchemaQuery
        /// writes it, and with "&lt;" it finds the "&lt;=" form. Returns null when no spelling
        /// matches.
        /// </summary>
        private DateTime? GetDateFromQuery(string query, string operand, string _operator)
        {
            DateTime? result = GetDateFromQuery(query, string.Format("{0} {1}= '", operand, _operator));
            if (result.HasValue)
                return result;
            result = GetDateFromQuery(query, string.Format("{0} {1}='", operand, _operator));
            if (result.HasValue)
                return result;
            result = GetDateFromQuery(query, string.Format("{0} {1} '", operand, _operator));
            if (result.HasValue)
                return result;
            result = GetDateFromQuery(query, string.Format("{0} {1}'", operand, _operator));
            if (result.HasValue)
                return result;
            result = GetDateFromQuery(query, string.Format("{0}{1}= '", operand, _operator));
            if (result.HasValue)
                return result;
            result = GetDateFromQuery(query, string.Format("{0}{1}='", operand, _operator));
            if (result.HasValue)
                return result;
            result = GetDateFromQuery(query, string.Format("{0}{1} '", operand, _operator));
            if (result.HasValue)
                return result;
            return GetDateFromQuery(query, string.Format("{0}{1}'", operand, _operator));
        }
        /// <summary>
        /// Takes the text after the first occurrence of the given prefix up to the next single
        /// quote and parses it as an invariant-culture yyyy-MM-dd date. A value in any other form
        /// throws FormatException rather than returning null. A prefix with no closing quote after
        /// it returns null.
        /// </summary>
        private DateTime? GetDateFromQuery(string query, string operand)
        {
            int pFrom = -1;
            int pTo = -1;
            string substring = string.Empty;
            string[] channelArray = null;
            pFrom = query.IndexOf(operand);
            if (pFrom != -1)
            {
                pFrom += operand.Length;
                substring = query.Substring(pFrom);
                pTo = substring.IndexOf("'");
                if (pTo != -1)
                {
                    substring = substring.Substring(0, pTo);

                    DateTime parsedDate = DateTime.ParseExact(substring, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

                    return parsedDate;
                }
            }

            return null;
        }

        /// <summary>
        /// Int overload of the handler lookup. It runs the same blocking lookup, then awaits
        /// LongRunningOperationAsync before returning the handler type or an empty string.
        /// </summary>
        private async Task<string> GetSchemaCalculationHandler(int CalcSpecID)
        {
            string result = string.Empty;
            var handler = GetSchemaCalculationSpecifications().Result.FirstOrDefault(scs => scs.ID == CalcSpecID);
            if (handler != null)
            {
                result = handler.SchemaHandlerType;
            }
            await LongRunningOperationAsync();
            return result;
        }

        private void LogSchemaUpdateReason(string updateReason, dc.SchemaModel schemaDC)
        {
            List<dc.ChangeLogEntry> changeLog = null;
            if (string.IsNullOrWhiteSpace(schemaDC.ChangeLog))
                changeLog = new List<dc.ChangeLogEntry>();
            else
                changeLog = JsonConvert.DeserializeObject<List<dc.ChangeLogEntry>>(schemaDC.ChangeLog);
            DateTime date = DateTime.Now;
            SchemaModel old = new SchemaModel();
            SchemaModel _new = new SchemaModel();
            _new = schemaDC;
            domain.Schema oldSchema = unityOfWork.Schemas.GetScheduledSchemas(schemaDC.CommissionCycleID).Where(x => x.ID == schemaDC.ID).FirstOrDefault();
            var _oldschema = new SchemaModel
            {
                ID = oldSchema.ID,
                Active = oldSchema.Active,
                BrandId = oldSchema.BrandId,
                ForeignName = oldSchema.ForeignName,
                Name = oldSchema.Name,
                Query = oldSchema.Query,
                CalculationSpecificationID = oldSchema.CalculationSpecificationID,
                ApplicableFrom = oldSchema.ApplicableFrom,
                ApplicableTo = oldSchema.ApplicableTo,
                CreationDate = oldSchema.CreationDate,
                CreatedBy = oldSchema.CreatedBy,
                LastUpdateDate = DateTime.Now,
                ChangeLog = oldSchema.ChangeLog
            };


            List<string> changes = FindChanges(_oldschema, _new);
            changeLog.Add(new dc.ChangeLogEntry
            {
                Time = date,
                Reason = updateReason,
                Changes = changes
            });
            schemaDC.ChangeLog = JsonConvert.SerializeObject(changeLog);
            schemaDC.LastUpdateDate = date;
        }

        private List<string> FindChanges(SchemaModel oldValues, SchemaModel newValues)
        {
            List<string> changeLog = new List<string>();
            Type type = oldValues.GetType();

            foreach (PropertyInfo prop in type.GetProperties())
            {
                object oldValue = prop.GetValue(oldValues);
                object newValue = prop.GetValue(newValues);

                if (!object.Equals(oldValue, newValue))
                {
                    
                    if (prop.PropertyType == typeof(List<CommissionElement>))
                    {
                        if (prop.Name == "ChangeLog" || prop.Name == "UpdateReason")
                        {
                            continue;
                        }
                        else if (oldValue != null)
                        {
                            int j = 0;
                            foreach (CommissionElement oldVal2 in (List<CommissionElement>)oldValue)
                            {
                                string elName = oldVal2.Name;
                                foreach (PropertyInfo prop2 in oldVal2.GetType().GetProperties())
                                {
                                    if (prop2.Name == "UpdateReason")
                                    {
                                        continue;
                                    }
                                    if (prop2.PropertyType == typeof(List<NotificationMessages>))
                                    {
                                        int x = 0;
                                        foreach (NotificationMessages oldValue3 in oldVal2.NotificationMessage)
                                        {
                                            foreach (var ele in oldValue3.GetType().GetProperties())
                                            {
                                                var old = ele.GetValue(oldValue3);
                                                var _new = ele.GetValue(newValues.CommissionElements.ToList()[j].NotificationMessage[x]);
                                                if (!object.Equals(old, _new))
                                                {
                                                    changeLog.Add(elName + "\nElement " + prop2.Name + "-" + ele.Name + ":" + "\nFrom: " + old.ToString() + "\nTo: " + _new.ToString());
                                                }
                                            }
                                            x++;
                                        }
                                    }
                                    else
                                    {
                                        var oldVal3 = prop2.GetValue(oldVal2);
                                        var newValue3 = prop2.GetValue(newValues.CommissionElements.ToList()[j]);
                                        if (!object.Equals(oldVal3, newValue3))
                                        {
                                            if (prop2.Name == "RuleBuilderData" || prop2.Name == "Rules")
                                            {
                                                changeLog.Add(elName + "\nChange in rules");
                                            }
                                            else
                                            {
                                                oldVal3 = oldVal3 == null ? string.Empty : oldVal3;
                                                newValue3 = newValue3 == null ? string.Empty : newValue3;
                                                changeLog.Add(elName + "\nElement " + prop2.Name + ":" + "\nFrom: " + oldVal3.ToString() + "\nTo: " + newValue3.ToString());
                                            }
                                        }
                                    }
                                }
                                j++;
                            }
                            continue;
                        }
                    }
                    else if (prop.PropertyType == typeof(List<SuspensionList>))
                    {
                        if (oldValue != null)
                        {
                            int x = 0;
                            foreach (SuspensionList oldVal2 in (List<SuspensionList>)oldValue)
                            {
                                foreach (PropertyInfo prop2 in oldVal2.GetType().GetProperties())
                                {
                                    var oldVal3 = prop2.GetValue(oldVal2);
                                    var newValue3 = prop2.GetValue(newValues.Suspensions[x]);
                                    if (!object.Equals(oldVal3, newValue3))
                                    {
                                        changeLog.Add("Suspension " + prop2.Name + ":\nFrom: " + oldVal3.ToString() + "\nTo: " + newValue3.ToString());

                                    }
                                }
                                x++;
                            }
                        }
                        continue;
                    }
                    else if (prop.PropertyType == typeof(List<NotificationMessages>))
                    {
                        if (oldValue != null)
                        {
                            int x = 0;
                            foreach (NotificationMessages oldVal2 in (List<NotificationMessages>)oldValue)
                            {
                                foreach (var ele in oldVal2.GetType().GetProperties())
                                {
                                    var oldVal3 = ele.GetValue(oldVal2);
                                    var newValue3 = ele.GetValue(newValues.NotificationMessages[x]);
                                    if (!object.Equals(oldVal3, newValue3))
                                    {
                                        changeLog.Add("Schema " + ele.Name + ":\nFrom:" + oldVal3.ToString() + "\nTo: " + newValue3.ToString());

                                    }
                                }
                                x++;
                            }
                            continue;
                        }
                    }
                    var oldString = oldValue == null ? "null" : oldValue.ToString();
                    var newString = newValue == null ? "null" : newValue.ToString();
                    if (!string.IsNullOrEmpty(oldString) && !string.IsNullOrEmpty(newString))
                    {
                        changeLog.Add("Schema " + prop.Name + ":" + "\nFrom: " + oldString + "\nTo: " + newString);
                    }
                }
            }

            return changeLog;
        }
        #endregion Methods
        #endregion GetCycleSchemas
        #endregion Commission Cycles

        #region SubscriptionPlans
        /// <summary>
        /// Returns the static subscriptionPlansList as it stands. When it is null, the method only
        /// awaits LongRunningOperationAsync first and then still returns null.
        /// </summary>
        public async Task<List<SubscriptionPlan>> GetSubscriptionPlans()
        {
            if (subscriptionPlansList == null)
            {
                await LongRunningOperationAsync();
            }

            return subscriptionPlansList;
        }

        /// <summary>
        /// Awaits a one-millisecond Task.Delay, so callers resume asynchronously after a short
        /// timer wait.
        /// </summary>
        public async Task LongRunningOperationAsync()
        {
            await Task.Delay(1);
        }
        #endregion SubscriptionPlans

        #region Elements
        /// <summary>
        /// Adds one element to an existing schema, linked through SchemaID. A null element returns
        /// Fail without a message, and an invalid one returns Fail with the validation message.
        /// Unlike most methods here, exceptions come back as ExceptionError carrying only
        /// ex.Message.
        /// </summary>
        public async Task<BusinessResponse> AddElement(CommissionElement element)
        {
            var response = new BusinessResponse();
            try
            {
                string validationMsg;
                if (element == null)
                {
                    response = new BusinessResponse(ResponseCode.Fail);
                }
                else if (IsValidElement(element, out validationMsg))
                {
                    var commissionElement = new domain.Element
                    {
                        SchemaId = element.SchemaID,
                        Name = element.Name,
                        ForeignName = element.ForeignName,
                        Weight = element.Weight,
                        AllowMultiEvaluation = element.AllowMultiEvaluation,
                        EnableNotifications = element.EnableNotifications,
                        IsEssential = element.IsEssential,
                        IsHidden = element.IsHidden,
                        MaxWeight = element.MaxWeight,
                        RuleBuilderData = element.RuleBuilderData,
                        Ordinal = element.Ordinal,
                        Rules = element.Rules,
                        CreatedBy = "User.Identity.Name"
                    };

                    await unityOfWork.Elements.AddAsync(commissionElement);
                    response = new BusinessResponse(ResponseCode.Success, "Element saved successfully.");
                }
                else
                {
                    response = new BusinessResponse(ResponseCode.Fail, validationMsg);
                }
            }
            catch (Exception ex)
            {
                response = new BusinessResponse(ResponseCode.ExceptionError, ex.Message);
            }
            return response;
        }

        /// <summary>
        /// Deletes the suspensions of one schema whose dealer code is in the given list. A null or
        /// empty code list returns Fail. Matching rows are deleted one at a time, and success is
        /// reported whenever the repository returns a list, even if it matched no dealers.
        /// </summary>
        public async Task<BusinessResponse> DeleteSuspendedDealers(List<string> deletedCodesList, int schemaId)
        {
            try
            {
                if (deletedCodesList == null || deletedCodesList.Count <= 0)
                {
                    return new BusinessResponse(ResponseCode.Fail);
                }

                // The predicate combines schema id and code membership. Duplicate codes in the
                // list do not delete a row twice, because each row is matched once.
                var dealerSuspensionsList = await unityOfWork.DealerSuspensions.ListAllAsync(s => s.SchemaId == schemaId && deletedCodesList.Any(d => d == s.DealerCode));
                if (dealerSuspensionsList != null && deletedCodesList.Count > 0)
                {

                    foreach (var dealerSuspension in dealerSuspensionsList)
                    {
                        await unityOfWork.DealerSuspensions.DeleteAsync(dealerSuspension);
                    }

                    return new BusinessResponse(ResponseCode.Success, "Dealer has been deleted.");
                }
                // Reached only when the repository returns null; the response then uses
                // ExceptionError rather than Fail.
                return new BusinessResponse(ResponseCode.ExceptionError, "Dealer has not been deleted.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }


        }

        /// <summary>
        /// Adds one schema to an existing cycle given by CommissionCycleID. It follows AddCycle's
        /// steps: normalise the target and Query, validate, map elements and suspensions, and save.
        /// In addition, a notification message with its per-language texts is saved first.
        /// </summary>
        public async Task<BusinessResponse> AddSchema(SchemaModel oSchema)
        {
            // Normalisation runs before the try block, so a null oSchema or an unmatched lookup
            // throws to the caller; the null check inside the try never sees a null schema.
            var schemaHandlerType = GetSchemaCalculationHandler(oSchema.CalculationSpecificationID);
            if (schemaHandlerType == "InstantProductSelling")
            {
                oSchema.CommissionMerited = Enums.GetCommissionTargetList().FirstOrDefault(x => x.id.ToLower() == "dealerclassid").name;
                oSchema.CommissionMeritedClassId = 0;
            }
            else
            {
                var CM = Enums.GetCommissionTargetList().FirstOrDefault(x => x.id.ToLower() == oSchema.CommissionMerited.ToLower());

                oSchema.CommissionMerited = CM != null ? CM.name : null;
            }
            SetSchemaQuery(oSchema);
           
            if (oSchema.Suspensions == null)
            {
                oSchema.Suspensions = new List<SuspensionList>();
            }
            try
            {
                if (oSchema == null || oSchema.CommissionElements == null || oSchema.CommissionElements.Count == 0)
                {
                    // A schema without elements is rejected with ExceptionError and no message,
                    // while the same case in IsValidSchema would give Fail with a message.
                    return new BusinessResponse(ResponseCode.ExceptionError);
                }

                string validationMsg;
                if (!IsValidSchema(oSchema, out validationMsg))
                {
                    return new BusinessResponse(ResponseCode.Fail, validationMsg);
                }

                var elements = new List<domain.Element>();
                if (oSchema.CommissionElements != null && oSchema.CommissionElements.Count > 0)
                {
                    foreach (var element in oSchema.CommissionElements)
                    {
                        var _element = new domain.Element
                        {
                            Name = element.Name,
                            ForeignName = element.ForeignName,
                            Weight = element.Weight,
                            AllowMultiEvaluation = element.AllowMultiEvaluation,
                            EnableNotifications = element.EnableNotifications,
                            IsEssential = element.IsEssential,
                            IsHidden = element.IsHidden,
                            MaxWeight = element.MaxWeight,
                            RuleBuilderData = element.RuleBuilderData,
                            Ordinal = element.Ordinal,
                            Rules = element.Rules,
                            CreatedBy = "User.Identity.Name"
                        };
                        elements.Add(_element);
                    }
                }

                var suspensions = new List<domain.DealerSuspension>();
                if (oSchema.Suspensions != null && oSchema.Suspensions.Count > 0)
                {
                    foreach (var suspension in oSchema.Suspensions)
                    {
                        var _suspension = new domain.DealerSuspension
                        {
                            IsActive = suspension.IsActive,
                            DealerCode = suspension.DealerCode,
                            EndDate = suspension.EndDate,
                            Reason = suspension.Reason,
                            StartDate = suspension.StartDate,
                            CreatedBy = "User.Identity.Name"
                        };
                        suspensions.Add(_suspension);
                    }
                }

                // When message texts are present, they are saved as one NotificationMessage with
                // one NotificationMessageText per language, before the schema itself. The
                // message's ID is read back into oSchema.NotificationMessageId after AddAsync.
                if (oSchema.NotificationMessages != null && oSchema.NotificationMessages.Count > 0)
                {
                    var NotificationMessageTexts = new List<domain.NotificationMessageText>();
                    foreach (var Text in oSchema.NotificationMessages)
                    {
                        NotificationMessageTexts.Add(new domain.NotificationMessageText()
                        {
                            Text = Text.MessageText,
                            LanguageId = Text.LanguageId,
                            CreatedBy = "User.Identity.Name"
                        });
                    }
                    var Notification = new domain.NotificationMessage()
                    {
                        NotificationMessageTexts = NotificationMessageTexts,
                        CreatedBy = "User.Identity.Name"
                    };
                    await unityOfWork.NotificationMessages.AddAsync(Notification);
                    oSchema.NotificationMessageId = Notification.ID;
                }
               
                // CycleID attaches the schema to its cycle; the schema's ID comes from the caller
                // and is passed through as is.
                var schema1 = new domain.Schema
                {
                    CycleID = oSchema.CommissionCycleID,
                    CalculationSpecificationID = oSchema.CalculationSpecificationID,
                    Active = oSchema.Active,
                    BrandId = oSchema.BrandId,
                    Elements = elements,
                    CommissionMerited = oSchema.CommissionMerited,
                    CommissionMeritedClassId = oSchema.CommissionMeritedClassId.ToString(),
                    ForeignName = oSchema.ForeignName,
                    ID = oSchema.ID,
                    Name = oSchema.Name,
                    Query = oSchema.Query,
                    DealerSuspensions = suspensions,
                    ApplicableFrom = oSchema.ApplicableFrom,
                    ApplicableTo = oSchema.ApplicableTo,
                    CreatedBy = "User.Identity.Name",
                    CreationDate = DateTime.Now
                };

                var savedSchema = await unityOfWork.Schemas.AddAsync(schema1);
                return new BusinessResponse(ResponseCode.Success, "Schema saved successfully.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// Adds dealer suspensions one by one, each carrying its own SchemaId, so a single call may
        /// cover several schemas. An empty or null list returns Fail. Dates and codes are not
        /// validated, and items are added in list order.
        /// </summary>
        public async Task<BusinessResponse> AddSuspensionList(List<SuspensionList> suspensionList)
        {
            try
            {
                if (suspensionList == null || suspensionList.Count == 0)
                {
                    return new BusinessResponse(ResponseCode.Fail);
                }
                foreach (SuspensionList item in suspensionList)
                {
                    domain.DealerSuspension suspension = new domain.DealerSuspension();
                    suspension.IsActive = item.IsActive;
                    suspension.SchemaId = item.SchemaId;
                    suspension.Reason = item.Reason;
                    suspension.DealerCode = item.DealerCode;
                    suspension.StartDate = item.StartDate;
                    suspension.EndDate = item.EndDate;

                    await unityOfWork.DealerSuspensions.AddAsync(suspension);

                }
                return new BusinessResponse(ResponseCode.Success, "Suspension list saved successfully.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// Lists every cycle as a view model. ExecutionTimeString comes from FormatTimeSpan, so the
        /// UI receives the same "hh:mm tt" form that ParseTimeString accepts when the cycle is
        /// saved back.
        /// </summary>
        public async Task<List<CommissionCycleView>> GetAllCycles()
        {
            List<CommissionCycleView> cycleModelList = new List<CommissionCycleView>();

            var cyclesList = await unityOfWork.Cycles.ListAllAsync();
            var _cyclesList = cyclesList.ToList();
            foreach (var cycle in _cyclesList)
            {
                var cycleObj = new CommissionCycleView();
                cycleObj.ID = cycle.ID;
                cycleObj.CreatedBy = cycle.CreatedBy;
                cycleObj.CreationDate = cycle.CreationDate;
                cycleObj.CuttOffTime = cycle.CuttOffTime;
                cycleObj.DayOfMonth = cycle.DayOfMonth;
                cycleObj.FrequencyID = cycle.FrequencyId;
                cycleObj.CycleTypeID = cycle.CycleTypeId;
                cycleObj.Lateness = cycle.Lateness;
                cycleObj.DayOfWeek = cycle.DayOfWeek;
                cycleObj.ForeignName = cycle.ForeignName;
                cycleObj.Name = cycle.Name;
                cycleObj.UpdatedOn = cycle.UpdatedDate;
                cycleObj.IsEnabled = cycle.IsEnabled;
                cycleObj.ChannelMemberType = cycle.ChannelMemberType;
                cycleObj.ChannelMemberSalesType = cycle.ChannelMemberSalesType;
                cycleObj.ExecutionTime = cycle.ExecutionTime;
                cycleObj.ExecutionTimeString = FormatTimeSpan(cycle.ExecutionTime);
                cycleModelList.Add(cycleObj);
            }
            return cycleModelList;
        }

        /// <summary>
        /// Returns a partial view of one cycle: id, creator, creation date, name, update date and
        /// execution time. The id is placed in CommissionCycleId, not ID. No try block is used, so
        /// a missing cycle surfaces as an exception from the property reads.
        /// </summary>
        public async Task<dc.CommissionCycleView> GetCycleByID(int cycleId)
        {
            dc.CommissionCycleView result = new dc.CommissionCycleView();
            var _cycle = await unityOfWork.Cycles.GetByIdAsync(cycleId);
            result.CommissionCycleId = _cycle.ID;
            result.CreatedBy = _cycle.CreatedBy;
            result.CreationDate = _cycle.CreationDate;
            result.Name = _cycle.Name;
            result.ExecutionDate = (TimeSpan)_cycle.ExecutionTime;
            result.UpdatedOn = _cycle.UpdatedDate;
            result.ExecutionDate = _cycle.ExecutionTime;
            return result;
        }

        /// <summary>
        /// Loads the schemas of a cycle with their elements and rebuilds each SchemaModel,
        /// including fields parsed back out of the stored Query. Any exception during the mapping
        /// makes the method return null instead of a partial list, so callers must handle null as
        /// well as empty.
        /// </summary>
        public async Task<List<SchemaModel>> GetCycleSchemas(int cycleId)
        {
            List<SchemaModel> commissionSchema = new List<SchemaModel>();
            try
            {
                // The repository call is synchronous, so nothing in this method actually awaits.
                List<domain.Schema> _cycleSchemasList = unityOfWork.Schemas.GetScheduledElements(cycleId);
                if (_cycleSchemasList != null && _cycleSchemasList.Count > 0)
                {
                    foreach (var schema in _cycleSchemasList)
                    {
                        var CommissionElements = new List<CommissionElement>();
                        if (schema.Elements != null && schema.Elements.Count > 0)
                        {
                            foreach (var item in schema.Elements)
                            {
                                var element = new CommissionElement
                                {
                                    ID = item.ID,

                                    ForeignName = item.ForeignName,
                                    AllowMultiEvaluation = item.AllowMultiEvaluation,
                                    EnableNotifications = item.EnableNotifications,
                                    IsEssential = item.IsEssential,
                                    IsHidden = item.IsHidden == null ? false : (bool)item.IsHidden,
                                    MaxWeight = item.MaxWeight,
                                    Weight = item.Weight,
                                    Name = item.Name,
                                    NotificationEventId = item.NotificationEventId,
                                    NotificationMessageId = item.NotificationMessageId,
                                    Ordinal = item.Ordinal,
                                    RuleBuilderData = item.RuleBuilderData,
                                    Rules = item.Rules,
                                    UpdateReason = item.UpdateReason

                                };
                                CommissionElements.Add(element);

                            }
                        }

                        var schemaObj = new SchemaModel
                        {
                            Active = schema.Active,
                            BrandId = schema.BrandId,
                            CommissionElements = CommissionElements,
                            CommissionMerited = string.IsNullOrEmpty(schema.CommissionMerited) ? "" : Enums.GetCommissionTargetList().First(t => t.name == schema.CommissionMerited)?.id,
                            ForeignName = schema.ForeignName,
                            ID = schema.ID,
                            Name = schema.Name,
                            Query = schema.Query,
                            RequesterClasses = GetChannelFromQuery(schema.Query).ToList(),
                            Products = GetProductsFromQuery(schema.Query),
                            ActivationApplicableFrom = GetDateFromQuery(schema.Query, "ACD.ActivationDate", ">"),
                            ActivationApplicableTo = GetDateFromQuery(schema.Query, "ACD.ActivationDate", "<"),
                            PhysicalFormApplicableFrom = GetDateFromQuery(schema.Query, "ACD.PhysicalFormReceivedDate", ">"),
                            PhysicalFormApplicableTo = GetDateFromQuery(schema.Query, "ACD.PhysicalFormReceivedDate", "<"),
                            CalculationSpecificationID = schema.CalculationSpecificationID,
                            ApplicableFrom = schema.ApplicableFrom,
                            ApplicableTo = schema.ApplicableTo,
                            CreationDate = schema.CreationDate,
                            CreatedBy = schema.CreatedBy,
                            LastUpdateDate = schema.LastUpdateDate,
                            LastUpdatedBy = schema.LastUpdatedBy,
                            ChangeLog = schema.ChangeLog,
                            UpdateReason = schema.UpdateReason,
                            ChangeLogs = string.IsNullOrWhiteSpace(schema.ChangeLog)
                            ? new List<ChangeLogEntry>()
                            : (JsonConvert.DeserializeObject<List<ChangeLogEntry>>(schema.ChangeLog)),
                            NotificationId = schema.NotificationID
                        };

                        commissionSchema.Add(schemaObj);

                    }

                }
            }
            catch (Exception ex)
            {
                commissionSchema = null;
            }
            return commissionSchema;
        }

        /// <summary>
        /// Updates the scalar fields of an existing cycle; its schemas are not touched. A missing
        /// or non-positive ID returns Fail. Validation is called with null schemas, which the
        /// positive ID makes it skip. Every exception, including a cycle not found, returns Fail
        /// without a message.
        /// </summary>
        public async Task<BusinessResponse> UpdateCycle(CommissionCycleView oCycle)
        {
            try
            {
                if (oCycle == null || oCycle.ID <= 0)
                {
                    return new BusinessResponse(ResponseCode.Fail);
                }

                string validationMsg;
                if (IsValidCycle(oCycle, null, out validationMsg))
                {

                    var cycle = await unityOfWork.Cycles.GetByIdAsync(oCycle.ID);
                    cycle.ID = oCycle.ID;
                    // CreatedBy and CreationDate are overwritten from the incoming view, so the
                    // caller must send back the values it received from GetAllCycles to keep them
                    // unchanged.
                    cycle.CreatedBy = oCycle.CreatedBy;
                    cycle.CreationDate = oCycle.CreationDate;
                    cycle.CuttOffTime = oCycle.CuttOffTime;
                    cycle.DayOfMonth = oCycle.DayOfMonth;
                    cycle.FrequencyId = oCycle.FrequencyID;
                    cycle.Lateness = oCycle.Lateness;
                    cycle.DayOfWeek = oCycle.DayOfWeek;
                    cycle.CycleTypeId = oCycle.CycleTypeID;
                    cycle.ForeignName = oCycle.ForeignName;
                    cycle.Name = oCycle.Name;
                    cycle.ChannelMemberType = oCycle.ChannelMemberType;
                    cycle.ChannelMemberSalesType = oCycle.ChannelMemberSalesType;
                    cycle.UpdatedDate = DateTime.Now;
                    cycle.IsEnabled = oCycle.IsEnabled;
                    // The time string is parsed again on every update; a blank string resets
                    // ExecutionTime to zero.
                    cycle.ExecutionTime = ParseTimeString(oCycle.ExecutionTimeString);
                    await unityOfWork.Cycles.UpdateAsync(cycle);
                    return new BusinessResponse(ResponseCode.Success, "Cycle updated successfully.");
                }
                return new BusinessResponse(ResponseCode.Fail, validationMsg);
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ResponseCode.Fail);
            }
        }

        /// <summary>
        /// Updates an element's editable fields in place after validation. An ID of 0 returns Fail,
        /// while other IDs go to the repository. SchemaId is not reassigned, so an element cannot
        /// be moved to another schema here. UpdateReason is copied onto the entity.
        /// </summary>
        public async Task<BusinessResponse> UpdateElement(CommissionElement element)
        {
            string validationMsg;
            BusinessResponse oResponse;
            try
            {
                if (element == null || element.ID == 0)
                {
                    oResponse = new BusinessResponse(ResponseCode.Fail);
                }
                else
                {
                    if (IsValidElement(element, out validationMsg))
                    {
                        var oldElement = await unityOfWork.Elements.GetByIdAsync(element.ID);
                        oldElement.Name = element.Name;
                        oldElement.ForeignName = element.ForeignName;
                        oldElement.Weight = element.Weight;
                        oldElement.AllowMultiEvaluation = element.AllowMultiEvaluation;
                        oldElement.EnableNotifications = element.EnableNotifications;
                        oldElement.IsEssential = element.IsEssential;
                        oldElement.IsHidden = element.IsHidden;
                        oldElement.MaxWeight = element.MaxWeight;
                        oldElement.RuleBuilderData = element.RuleBuilderData;
                        oldElement.Ordinal = element.Ordinal;
                        oldElement.Rules = element.Rules;
                        oldElement.UpdateReason = element.UpdateReason;
                        await unityOfWork.Elements.UpdateAsync(oldElement);
                        oResponse = new BusinessResponse(ResponseCode.Success, "Element updated successfully.");
                    }
                    else
                    {
                        oResponse = new BusinessResponse(ResponseCode.Fail, validationMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                oResponse = new BusinessResponse(ex);
            }
            return oResponse;
        }

        /// <summary>
        /// Updates a schema's scalar fields and its notification texts. Here normalisation is
        /// inside the try block and tolerates a null CommissionMerited. Neither elements nor
        /// suspensions are changed here, because they have their own add, update and delete
        /// methods.
        /// </summary>
        public async Task<BusinessResponse> UpdateSchema(SchemaModel schema)
        {
            string productCondition = string.Empty;
            try
            {
                var schemaHandlerType = GetSchemaCalculationHandler(schema.CalculationSpecificationID);
                if (schemaHandlerType == "InstantProductSelling")
                {
                    schema.CommissionMerited = Enums.GetCommissionTargetList().FirstOrDefault(x => x.id.ToLower() == "dealerclassid").name;
                    schema.CommissionMeritedClassId = 0;
                }
                else
                {
                    var CM = schema.CommissionMerited == null ? null : Enums.GetCommissionTargetList().FirstOrDefault(x => x.id.ToLower() == schema.CommissionMerited.ToLower());

                    schema.CommissionMerited = CM != null ? CM.name : null;
                }
                SetSchemaQuery(schema);
                // This null check runs after the schema has already been dereferenced above; a
                // null schema therefore ends in the catch rather than here.
                if (schema == null || schema.ID <= 0)
                {
                    return new BusinessResponse(ResponseCode.Fail);
                }

                string validationMsg;
                if (!IsValidSchema(schema, out validationMsg))
                {
                    return new BusinessResponse(ResponseCode.Fail, validationMsg);
                }

                // The entity is loaded before the notification texts are handled; its fields are
                // copied only after that step.
                var schemaDC = await unityOfWork.Schemas.GetByIdAsync(schema.ID);

                if (schema.NotificationMessages != null && schema.NotificationMessages.Count > 0)
                {
                    // Existing texts are found through the NotificationMessageId sent by the
                    // caller, so a wrong or missing id behaves as if no texts existed.
                    var oldNotificationMessages = await unityOfWork.NotificationMessageTexts.ListAllAsync(x=>x.NotificationMessageId== schema.NotificationMessageId);
                    if (oldNotificationMessages != null && oldNotificationMessages.Count > 0)
                    {
                        // With equal counts, texts are matched by LanguageId: each stored language
                        // found in the request is updated, and each one not found is deleted.
                        // Incoming languages with no stored match are not added. For example,
                        // stored languages 1 and 2 with incoming 1 and 3 update language 1 and
                        // delete language 2.
                        if (oldNotificationMessages.Count == schema.NotificationMessages.Count)
                        {
                            foreach (var notificationMessage in oldNotificationMessages.ToList())
                            {
                                NotificationMessages? newText = schema.NotificationMessages.FirstOrDefault(x => x.LanguageId == notificationMessage.LanguageId);
                                if (newText != null)
                                {
                                    notificationMessage.Text = newText.MessageText;
                                    await unityOfWork.NotificationMessageTexts.UpdateAsync(notificationMessage);
                                }
                                else
                                {
                                    await unityOfWork.NotificationMessageTexts.DeleteAsync(notificationMessage);
                                }
                            }
                        }
                        else
                        {
                            // With different counts, every incoming text is added as new and the
                            // stored ones are left as they are.
                            var NotificationMessageTexts = new List<domain.NotificationMessageText>();
                            foreach (var Text in schema.NotificationMessages)
                            {
                                NotificationMessageTexts.Add(new domain.NotificationMessageText()
                                {
                                    Text = Text.MessageText,
                                    LanguageId = Text.LanguageId,
                                    CreatedBy = "User.Identity.Name"
                                });
                            }
                            await unityOfWork.NotificationMessageTexts.AddRangeAsync(NotificationMessageTexts);
                        }
                    }
                    else
                    {
                        // No stored texts: every incoming text is added as new.
                        var NotificationMessageTexts = new List<domain.NotificationMessageText>();
                        foreach (var Text in schema.NotificationMessages)
                        {
                            NotificationMessageTexts.Add(new domain.NotificationMessageText()
                            {
                                Text = Text.MessageText,
                                LanguageId = Text.LanguageId,
                                CreatedBy = "User.Identity.Name"
                            });
                        }
                        await unityOfWork.NotificationMessageTexts.AddRangeAsync(NotificationMessageTexts);
                    }
                }

                // Only these scalar fields are copied; LastUpdateDate and LastUpdatedBy are not
                // set by this method.
                schemaDC.CalculationSpecificationID = schema.CalculationSpecificationID;
                schemaDC.Active = schema.Active;
                schemaDC.BrandId = schema.BrandId;
                schemaDC.CommissionMerited = schema.CommissionMerited;
                schemaDC.CommissionMeritedClassId = schema.CommissionMeritedClassId.ToString();
                schemaDC.ForeignName = schema.ForeignName;
                schemaDC.ID = schema.ID;
                schemaDC.Name = schema.Name;
                schemaDC.Query = schema.Query;
                schemaDC.ApplicableFrom = schema.ApplicableFrom;
                schemaDC.ApplicableTo = schema.ApplicableTo;
                schemaDC.UpdateReason = schema.UpdateReason;
                schemaDC.NotificationID = schema.NotificationId;
                await unityOfWork.Schemas.UpdateAsync(schemaDC);
                return new BusinessResponse(ResponseCode.Success, "Schema updated successfully.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);

            }
        }

        /// <summary>
        /// Returns the static event-type list, filling it from the repository on first call. The
        /// list is assigned before it is filled, so every later call returns the same instance
        /// without another query. ForginName is set from Name because event types carry no separate
        /// foreign name here.
        /// </summary>
        public async Task<List<CommissionableEvent>> GetCommissionableEventList()
        {
            if (eventTypeList == null)
            {
                eventTypeList = new List<CommissionableEvent>();
                var eventTypes = await unityOfWork.EventTypes.ListAllAsync();
                foreach (var eventType in eventTypes)
                {
                    var commissionableEvent = new CommissionableEvent();
                    commissionableEvent.ID = eventType.ID;
                    commissionableEvent.Name = eventType.Name;
                    commissionableEvent.Code = eventType.Code;
                    commissionableEvent.ForginName = eventType.Name;
                    eventTypeList.Add(commissionableEvent);

                }
            }
            return eventTypeList;
        }
        /// <summary>
        /// Passes the channel members from the lookups integration straight through as an untyped
        /// object.
        /// </summary>
        public async Task<object> TestApiIntegration()
        {
            var result = await LopkupsIntegration.GetChannelMembers();
            return result;
        }

        /// <summary>
        /// UITimeFormat is a 12-hour clock with an AM/PM designator and is shared by
        /// ParseTimeString and FormatTimeSpan; changing it changes both the accepted input and the
        /// displayed output.
        /// </summary>
        public class Constants
        {
            public const string UIDateFormat = "dd/MM/yyyy";
            public const string UITimeFormat = "hh:mm tt";
        }
        /// <summary>
        /// Fetches the hierarchy types for a sales type from the lookups integration. On failure
        /// the message and stack trace are written to the database log and an empty list is
        /// returned, so callers cannot tell an error from no data. If the logging call itself
        /// throws, that exception propagates.
        /// </summary>
        public async Task<List<HierarchyType>> GetAvailableHierarchyTypes(string salesType)
        {
            try
            {
                var result = await LopkupsIntegration.GetAvailableHierarchyTypes(salesType);
                return result;
            }
            catch (Exception ex)
            {
                await unityOfWork.Logs.LogToDb("Erro While Getting Hierarchy Types", LogType.ErrorLog, "Message : " + ex.Message + " , StackTrace : " + ex.StackTrace, "");
                return new List<HierarchyType>();

            }
            
           
        }

        #endregion Elements
    }
}

/*
 * Handles the administration side of a commission engine. It validates and saves commission
 * cycles, schemas and elements, keeps dealer suspensions per schema, serves lookup lists, stores
 * user authorization flags, and turns rule-builder conditions into SQL command text. All
 * persistence goes through one injected unit of work. Cycle, schema, element and authorization
 * writes finish with its CompleteAsync. Validation nests from IsValidCycle to IsValidSchema to
 * IsValidElement, and each level returns only the first failure's message. GenerateResultQueries
 * loads a command template through GetCommissionInfoTypeCommand and splices condition and action
 * text into it. Two static lists are shared by every instance of the class.
 */
using EVBERO.CommissionEngine.AdministrationAPIs.Servies.Services.Interface;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.DummyData;
using EVBERO.CommissionEngine.ExternalIntegrations;
using Newtonsoft.Json;
using System.Text;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.CommissionEngine.AdministrationAPIs.Services.Implementation
{
    /// <summary>
    /// Implements ICommissionServices. Database access uses the unit of work given to the
    /// constructor, while channel member codes, member classes, members by code and hierarchy types
    /// come from calls on LopkupsIntegration.
    /// </summary>
    public class CommissionServices : ICommissionServices
    {
        /// <summary>
        /// Every repository used in this class comes from this one unit of work, so entities loaded
        /// by one method and committed by CompleteAsync share its context.
        /// </summary>
        private readonly IUnitOfWork unityOfWork;
        /// <summary>
        /// Cache filled by the first GetCommissionableEventList call. Being static, it is shared by
        /// all instances, and this class assigns it only while it is still null, so later calls
        /// never reload it.
        /// </summary>
        private static List<CommissionableEvent> eventTypeList;
        /// <summary>
        /// Static list that GetSubscriptionPlans returns as it stands.
        /// </summary>
        private static List<SubscriptionPlan> subscriptionPlansList;
        /// <summary>
        /// GenerateResultQueries builds a copy of these names wrapped in double quotes for each
        /// rule; this list itself is never modified.
        /// </summary>
        private List<string> fieldsList = new List<string>() { "Amount", "OldPlanName", "CreatedBy", "CreatedAt", "RecordDate", "RecordDate", "ContractId", "ID", "RecordId", "PlanName", "CommissionInfoTypesRef", "DealerCode", "SoldToParty", "SubscriptionType", "ActivationId", "UserId" };
        #region Ctor
        /// <summary>
        /// The unit of work is only stored here; each method calls its repositories as needed.
        /// </summary>
        public CommissionServices(IUnitOfWork unityOfWork)
        {
            this.unityOfWork = unityOfWork;
        }
        #endregion
        /// <summary>
        /// Maps the cycle view, its schema models and their elements into one Cycle object graph.
        /// It passes that graph to a single AddAsync, with the schemas attached through the cycle's
        /// Schemas collection rather than saved one by one. Null is returned both for missing input
        /// and for failed validation, so the caller cannot see which one happened. Exceptions from
        /// mapping, time parsing or persistence leave the method.
        /// </summary>
        public async Task<Cycle> AddCycle(CommissionCycleView oCycle, List<SchemaModel> cycleSchemas)
        {
            // IsValidCycle fills this, but AddCycle does not pass it on; a rejected cycle shows
            // only as a null result.
            string validationMsg = string.Empty;

            try
            {
                // An empty schema list is rejected here, before IsValidCycle runs, so a cycle
                // added through this method carries at least one schema whatever its ID.
                if (oCycle == null || cycleSchemas == null || cycleSchemas.Count == 0)
                {
                    return null;
                }

                // With oCycle.ID zero or negative, the check also walks every schema and each
                // schema's elements. With a positive ID, only the cycle's own text fields are
                // checked.
                if (!IsValidCycle(oCycle, cycleSchemas, out validationMsg))
                {
                    return null;
                }

                List<Schema> Schemas = new();
                // The mapped schemas keep the order of cycleSchemas.
                foreach (var _schema in cycleSchemas)
                {
                    List<Element> elements = new();
                    // A schema without elements maps to an empty element list here. For a new
                    // cycle this cannot happen, because IsValidSchema has already rejected it.
                    if (_schema.CommissionElements != null && _schema.CommissionElements.Count > 0)
                    {
                        foreach (var item in _schema.CommissionElements)
                        {
                            // Element ID and SchemaId are left unset. The element is tied to its
                            // schema only by being placed in that schema's Elements collection.
                            Element element = new()
                            {
                                Name = item.Name,
                                ForeignName = item.ForeignName,
                                Weight = item.Weight,
                                AllowMultiEvaluation = item.AllowMultiEvaluation,
                                EnableNotifications = item.EnableNotifications,
                                IsEssential = item.IsEssential,
                                IsHidden = item.IsHidden,
                                MaxWeight = item.MaxWeight,
                                RuleBuilderData = item.RuleBuilderData,
                                Ordinal = item.Ordinal,
                                Rules = item.Rules,
                                CreatedBy = "System",
                                RulesQueries = item.RulesQueries
                            };
                            elements.Add(element);
                        }
                    }

                    // CommissionMeritedClassId is stored as text through ToString. CycleID is not
                    // set, because the cycle's Schemas collection carries the link, while
                    // AddSchema sets CycleID explicitly. The model's ID is copied as given.
                    Schema schema = new Schema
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
                        NotificationID = _schema.NotificationId,
                        ApplicableFrom = _schema.ApplicableFrom,
                        ApplicableTo = _schema.ApplicableTo,
                        CreatedBy = "System",
                        CreatedAt = DateTime.Now,
                    };
                    Schemas.Add(schema);
                }
                // One timestamp feeds both CreationDate and UpdatedDate, so the two are equal on a
                // new cycle. CreatedAt comes from a separate DateTime.Now call.
                DateTime currentTime = DateTime.Now;
                // ExecutionTime comes from ParseTimeString. In a culture whose PM designator is
                // "PM", "02:30 PM" becomes 14:30:00. A blank string becomes zero, and text of
                // another shape throws FormatException out of AddCycle.
                Cycle cycleDC = new Cycle()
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
                    CreatedBy = "System",
                    CreatedAt = DateTime.Now,
                    Schemas = Schemas
                };
                // The entity returned by AddAsync, not the locally built cycleDC, is what the
                // caller receives once CompleteAsync has finished.
                Cycle savedCycle = await unityOfWork.Cycles.AddAsync(cycleDC);
                await unityOfWork.CompleteAsync();

                return savedCycle;
            }
            catch (Exception ex)
            {
                // Any failure from mapping, parsing or persistence reaches the caller as an
                // exception, not as a null result.
                throw ex;
            }
        }
        public async Task<List<Lookup>> GetChannelTypes()
        {
            // Each system channel member code becomes a Lookup whose Id is the record ID and whose
            // Name is the dealer code.
            var channelDealerCodes = await LopkupsIntegration.GetSystemChannelMemberCode();
            return channelDealerCodes.Select(x => new Lookup { Id = x.ID, Name = x.DealerCode }).ToList();
        }

        public async Task<List<Lookup>> GetChannelMemberClass()
        {
            // Same shape as GetChannelTypes, but Id and Name come straight from each channel
            // member class.
            var channelDealerCodes = await LopkupsIntegration.GetChannelMemberClass();
            return channelDealerCodes.Select(x => new Lookup { Id = x.Id, Name = x.Name }).ToList();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, whose text goes out through
        /// validationMsg. Name and foreign name come first, and whitespace-only counts as missing.
        /// Sales type and member type come next, and there only null or empty count as missing, so
        /// "  " passes. Schemas are checked last, for new cycles only.
        /// </summary>
        private bool IsValidCycle(CommissionCycleView oCycle, List<SchemaModel> cycleSchemas, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oCycle.Name) || string.IsNullOrWhiteSpace(oCycle.ForeignName))
            {
                validationMsg = "Commission cycle name and foreign name are mandatory";
                return false;
            }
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

            // Only cycles without a stored ID have their schemas validated. UpdateCycle passes
            // null schemas together with a positive ID, so it skips this block.
            if (oCycle.ID <= 0)
            {
                if (cycleSchemas == null || cycleSchemas.Count == 0)
                {
                    validationMsg = "Schema should be added first";
                    return false;
                }

                foreach (SchemaModel p in cycleSchemas)
                {
                    // The first invalid schema's message is passed straight out, and the schemas
                    // after it are not checked.
                    if (!IsValidSchema(p, out validationMsg))
                    {
                        return false;
                    }
                }
            }

            // An out parameter must be assigned on every path. Clearing it on success also keeps
            // an earlier failure's text from leaking to the caller.
            validationMsg = "";
            return true;
        }

        /// <summary>
        /// Reads a 12-hour clock string with the "hh:mm tt" pattern in the current culture and
        /// keeps only the time of day. For example, "09:05 AM" becomes 09:05:00 and "12:00 AM"
        /// becomes 00:00:00. Null or blank input yields TimeSpan.Zero. Any other text that does not
        /// match makes ParseExact throw FormatException to the caller.
        /// </summary>
        private TimeSpan ParseTimeString(string timeString)
        {
            TimeSpan result = new();
            if (!string.IsNullOrWhiteSpace(timeString))
            {
                var parsedTime = DateTime.ParseExact(timeString, "hh:mm tt", System.Globalization.CultureInfo.CurrentCulture);
                // Seconds are always zero because the pattern has none, and the date that
                // ParseExact attaches is dropped.
                result = new TimeSpan(parsedTime.Hour, parsedTime.Minute, parsedTime.Second);
            }
            return result;
        }

        /// <summary>
        /// Rejects a schema that lacks a name or foreign name, has no elements, or has
        /// ApplicableFrom later than ApplicableTo. It then checks each element in list order, and
        /// the first failing element's message becomes the schema's message.
        /// </summary>
        private bool IsValidSchema(SchemaModel oSchema, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oSchema.Name) || string.IsNullOrWhiteSpace(oSchema.ForeignName))
            {
                validationMsg = "Commission schema name and foreign name are mandatory";
                return false;
            }

            if (oSchema.CommissionElements == null || oSchema.CommissionElements.Count == 0)
            {
                validationMsg = "Element should be added first";
                return false;
            }

            // Date order is checked only when both bounds are set, so an open start or open end
            // passes, and equal From and To dates also pass.
            if (oSchema.ApplicableFrom != null &&
               oSchema.ApplicableTo != null &&
               oSchema.ApplicableFrom > oSchema.ApplicableTo)
            {
                validationMsg = "Applicable From can't be greater than Applicable To";
                return false;
            }

            foreach (CommissionElement p in oSchema.CommissionElements)
            {
                // An element failure stops the loop at once, with validationMsg already set by
                // IsValidElement.
                if (!IsValidElement(p, out validationMsg))
                {
                    return false;
                }
            }

            validationMsg = "";
            return true;
        }

        /// <summary>
        /// Requires a name, a foreign name and non-blank RulesQueries. Rules, RuleBuilderData,
        /// Weight and MaxWeight are not examined here.
        /// </summary>
        private bool IsValidElement(CommissionElement oElement, out string validationMsg)
        {
            if (string.IsNullOrWhiteSpace(oElement.Name) || string.IsNullOrWhiteSpace(oElement.ForeignName))
            {
                validationMsg = "Commission element name and foreign name are mandatory";
                return false;
            }

            if (string.IsNullOrWhiteSpace(oElement.RulesQueries))
            {
                validationMsg = "The rules must be defined for each element.";
                return false;
            }

            validationMsg = "";
            return true;
        }
        /// <summary>
        /// Puts the time of day on a fixed date so it can be written with UITimeFormat. In a
        /// culture whose PM designator is "PM", 14:30:00 becomes "02:30 PM", which is the shape
        /// ParseTimeString reads back. Whole days and fractions of a second in the TimeSpan are
        /// dropped. A negative TimeSpan has negative components, which makes the DateTime
        /// constructor throw.
        /// </summary>
        private string FormatTimeSpan(TimeSpan ts)
        {
            var datetimeFormat = new DateTime(1970, 1, 1, ts.Hours, ts.Minutes, ts.Seconds);

            return datetimeFormat.ToString(CommissionServices.Constants.UITimeFormat);
        }
        /// <summary>
        /// While the shared list is still null, this awaits LongRunningOperationAsync and then
        /// returns the static field as it stands.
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
        /// Awaits a one-millisecond Task.Delay and does nothing else.
        /// </summary>
        public async Task LongRunningOperationAsync()
        {
            await Task.Delay(1);
        }
        public async Task<List<SchemaCalculationSpecification>> GetSchemaCalculationSpecifications()
        {
            // Returns every calculation specification, with no filtering, as a list.
            var schemaCalculationSpecifications = await unityOfWork.SchemaCalculationSpecifications.ListAllAsync();
            return schemaCalculationSpecifications.ToList();
        }

        /// <summary>
        /// Removes the suspension rows of one schema whose dealer codes appear in deletedCodesList,
        /// calling DeleteAsync once per row. A null or empty list gives Fail, and a request that
        /// matches nothing gives ExceptionError with a message. Thrown exceptions are wrapped into
        /// a BusinessResponse instead of being rethrown.
        /// </summary>
        public async Task<BusinessResponse> DeleteSuspendedDealers(List<string> deletedCodesList, int schemaId)
        {
            try
            {
                if (deletedCodesList == null || deletedCodesList.Count <= 0)
                {
                    return new BusinessResponse(ResponseCode.Fail);
                }

                // Both filters must hold. For example, schemaId 5 with ["A1","B2"] selects only
                // the rows of schema 5 whose DealerCode is A1 or B2; rows of other schemas with
                // those codes are kept.
                var dealerSuspensionsList = await unityOfWork.DealerSuspensions.ListAllAsync(s => s.SchemaId == schemaId && deletedCodesList.Contains(s.DealerCode));
                if (dealerSuspensionsList != null && dealerSuspensionsList.Count > 0)
                {
                    foreach (var dealerSuspension in dealerSuspensionsList)
                    {
                        await unityOfWork.DealerSuspensions.DeleteAsync(dealerSuspension);
                    }

                    return new BusinessResponse(ResponseCode.Success, "Dealer has been deleted.");
                }
                // A request that matched no row is reported with the ExceptionError code, not with
                // Fail.
                return new BusinessResponse(ResponseCode.ExceptionError, "Dealer has not been deleted.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// Copies each incoming suspension, field by field, into a new DealerSuspension and adds it
        /// in list order. The incoming ID is not copied, and nothing is compared with existing
        /// suspensions, so sending the same dealer twice adds two rows. If an exception occurs
        /// partway through, the earlier items have already been passed to AddAsync when the
        /// exception response is returned.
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
                    DealerSuspension suspension = new DealerSuspension();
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

        /// <summary>Checks that the dealer code added to a suspension list is a known channel member.</summary>
        public async Task<BusinessResponse> AddDealerCode(string code)
        {
            try
            {
                // Blank input is answered with Invalid before any lookup is made.
                if (string.IsNullOrWhiteSpace(code))
                {
                    return new BusinessResponse(ResponseCode.Invalid);
                }
                // The lookup may return several members, and success needs one whose Code equals
                // the input ignoring case. For example, "ab12" matches a member "AB12", but a
                // member "AB123" alone does not. A null result also ends in Fail.
                var members = await LopkupsIntegration.GetChannelMembersByCode(code);
                if (members != null && members.Any(m => code.Equals(m.Code, StringComparison.OrdinalIgnoreCase)))
                {
                    return new BusinessResponse(ResponseCode.Success);
                }
                return new BusinessResponse(ResponseCode.Fail, "Dealer code not found.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// Returns every suspension of one schema, active or not, mapped back to the SuspensionList
        /// contract. Unlike AddSuspensionList, this mapping includes the stored ID.
        /// </summary>
        public async Task<List<SuspensionList>> GetDealerSuspensionList(int schemaId)
        {
            var suspensions = await unityOfWork.DealerSuspensions.ListAllAsync(s => s.SchemaId == schemaId);
            return suspensions.Select(s => new SuspensionList
            {
                ID = s.ID,
                SchemaId = s.SchemaId,
                DealerCode = s.DealerCode,
                IsActive = s.IsActive,
                StartDate = s.StartDate,
                EndDate = s.EndDate,
                Reason = s.Reason
            }).ToList();
        }

        /// <summary>
        /// Saves a single element directly under element.SchemaID, while AddCycle and AddSchema
        /// attach elements through their parent schema instead. A null element or a failed check
        /// gives ValidationError. An exception becomes Error carrying only ex.Message.
        /// </summary>
        public async Task<BusinessResponse> AddElement(CommissionElement element)
        {

            try
            {
                if (element == null)
                {
                    return new BusinessResponse(ResponseCode.ValidationError);
                }

                if (IsValidElement(element, out string validationMsg))
                {

                    // The new element's ID is left unset, and NotificationEventId is not copied
                    // from the model.
                    Element commissionElement = new Element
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
                        CreatedBy = "System",
                        RulesQueries = element.RulesQueries
                    };

                    await unityOfWork.Elements.AddAsync(commissionElement);
                    await unityOfWork.CompleteAsync();
                    return new BusinessResponse(ResponseCode.Success, "Element saved successfully.");
                }
                else
                {
                    return new BusinessResponse(ResponseCode.ValidationError, validationMsg);
                }
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ResponseCode.Error, ex.Message);
            }
        }

        /// <summary>
        /// Builds a Schema with its elements and saves it through one AddAsync and CompleteAsync,
        /// linked to an existing cycle by CommissionCycleID. Missing schema data or elements give
        /// Error, a failed check gives ValidationError with the message, and exceptions are wrapped
        /// into the response.
        /// </summary>
        public async Task<BusinessResponse> AddSchema(SchemaModel oSchema)
        {
            // A null Suspensions collection on the incoming model is replaced with an empty list.
            // This changes the caller's object even when the request is rejected a few lines
            // later.
            if (oSchema != null && oSchema.Suspensions == null)
            {
                oSchema.Suspensions = new List<SuspensionList>();
            }
            try
            {
                // This case returns Error without a message, although IsValidSchema would have
                // reported the same problem as ValidationError with text.
                if (oSchema == null || oSchema.CommissionElements == null || oSchema.CommissionElements.Count == 0)
                {
                    return new BusinessResponse(ResponseCode.Error);
                }

                if (!IsValidSchema(oSchema, out string validationMsg))
                {
                    return new BusinessResponse(ResponseCode.ValidationError, validationMsg);
                }

                List<Element> elements = new();
                if (oSchema.CommissionElements != null && oSchema.CommissionElements.Count > 0)
                {
                    foreach (var item in oSchema.CommissionElements)
                    {
                        Element element = new()
                        {
                            Name = item.Name,
                            ForeignName = item.ForeignName,
                            Weight = item.Weight,
                            AllowMultiEvaluation = item.AllowMultiEvaluation,
                            EnableNotifications = item.EnableNotifications,
                            IsEssential = item.IsEssential,
                            IsHidden = item.IsHidden,
                            MaxWeight = item.MaxWeight,
                            RuleBuilderData = item.RuleBuilderData,
                            Ordinal = item.Ordinal,
                            Rules = item.Rules,
                            CreatedBy = "System",
                            RulesQueries = item.RulesQueries
                        };
                        elements.Add(element);
                    }
                }

                // CycleID ties the new schema to its cycle; AddCycle makes the same link through
                // the cycle's Schemas collection. CreatedBy is stored as the fixed text shown.
                Schema schema = new Schema
                {
                    CycleID = (long)oSchema.CommissionCycleID,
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
                    NotificationID = oSchema.NotificationId,
                    ApplicableFrom = oSchema.ApplicableFrom,
                    ApplicableTo = oSchema.ApplicableTo,
                    CreatedBy = "User.Identity.Name",
                    CreatedAt = DateTime.Now
                };
                Schema savedSchema = await unityOfWork.Schemas.AddAsync(schema);
                await unityOfWork.CompleteAsync();

                return new BusinessResponse(ResponseCode.Success, "Schema saved successfully.");
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }


        /// <summary>
        /// Loads every cycle and maps each one to a CommissionCycleView. ExecutionTimeString is
        /// added through FormatTimeSpan, so it has the same "hh:mm tt" shape that AddCycle and
        /// UpdateCycle parse back. The cycles' schemas are not included.
        /// </summary>
        public async Task<List<CommissionCycleView>> GetAllCycles()
        {
            var cycleModelList = new List<CommissionCycleView>();

            var cyclesList = await unityOfWork.Cycles.ListAllAsync();
            var _cyclesList = cyclesList.ToList();
            foreach (var cycle in _cyclesList)
            {
                CommissionCycleView cycleObj = new CommissionCycleView();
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
                cycleObj.ChannelMemberSalesType = cycle.ChannelMemberSalesType;
                cycleObj.ChannelMemberType = cycle.ChannelMemberType;
                cycleObj.UpdatedOn = cycle.UpdatedDate;
                cycleObj.IsEnabled = cycle.IsEnabled;
                cycleObj.ExecutionTime = cycle.ExecutionTime;
                cycleObj.ExecutionTimeString = FormatTimeSpan(cycle.ExecutionTime);
                cycleModelList.Add(cycleObj);
            }

            return cycleModelList;
        }

        /// <summary>
        /// Returns null for an ID with no stored cycle. Otherwise it fills only the ID, name, audit
        /// fields and ExecutionDate, which takes the cycle's ExecutionTime.
        /// </summary>
        public async Task<CommissionCycleViewAdmin> GetCycleByID(int cycleId)
        {
            var result = new CommissionCycleViewAdmin();
            var _cycle = await unityOfWork.Cycles.GetByIdAsync(cycleId);
            if (_cycle == null)
            {
                return null;
            }

            result.CommissionCycleId = _cycle.ID;
            result.CreatedBy = _cycle.CreatedBy;
            result.CreationDate = _cycle.CreationDate;
            result.Name = _cycle.Name;
            result.ExecutionDate = _cycle.ExecutionTime;
            result.UpdatedOn = _cycle.UpdatedDate;
            result.ExecutionDate = _cycle.ExecutionTime;

            return result;
        }

        /// <summary>
        /// Reads the schemas of one cycle through GetScheduledElements, a call that returns its
        /// list directly and is not awaited. It then maps each schema and its elements to
        /// SchemaModel, keeping element IDs so the models can later be passed to UpdateElement.
        /// </summary>
        public async Task<List<SchemaModel>> GetCycleSchemas(int cycleId)
        {
            List<SchemaModel> commissionSchema = new List<SchemaModel>();
            try
            {
                var _cycleSchemasList = unityOfWork.Schemas.GetScheduledElements(cycleId);
                if (_cycleSchemasList != null && _cycleSchemasList.Count > 0)
                {
                    foreach (var schema in _cycleSchemasList)
                    {
                        List<CommissionElement> CommissionElements = new List<CommissionElement>();
                        if (schema.Elements != null && schema.Elements.Count > 0)
                        {
                            foreach (var item in schema.Elements)
                            {
                                // A null IsHidden on the stored element is read as false, so the
                                // model always carries a definite value.
                                CommissionElement element = new CommissionElement()
                                {
                                    ID = item.ID,
                                    ForeignName = item.ForeignName,
                                    AllowMultiEvaluation = item.AllowMultiEvaluation,
                                    EnableNotifications = item.EnableNotifications,
                                    IsEssential = item.IsEssential,
                                    IsHidden = item.IsHidden ?? false,
                                    MaxWeight = item.MaxWeight,
                                    Weight = item.Weight,
                                    Name = item.Name,
                                    NotificationEventId = item.NotificationEventId,
                                    Ordinal = item.Ordinal,
                                    RuleBuilderData = item.RuleBuilderData,
                                    Rules = item.Rules,
                                    UpdateReason = item.UpdateReason,
                                    RulesQueries = item.RulesQueries
                                };
                                CommissionElements.Add(element);
                            }
                        }

                        // ChangeLogs is parsed from the ChangeLog JSON text with Json.NET, and
                        // blank text gives an empty list. Malformed JSON throws, and the catch
                        // below rethrows that exception unchanged, so one bad schema fails the
                        // whole call.
                        SchemaModel schemaObj = new SchemaModel()
                        {
                            Active = schema.Active,
                            BrandId = schema.BrandId,
                            CommissionElements = CommissionElements,
                            ForeignName = schema.ForeignName,
                            ID = schema.ID,
                            Name = schema.Name,
                            Query = schema.Query,
                            CalculationSpecificationID = schema.CalculationSpecificationID,
                            ApplicableFrom = schema.ApplicableFrom,
                            ApplicableTo = schema.ApplicableTo,
                            CreationDate = schema.CreatedAt,
                            CreatedBy = schema.CreatedBy,
                            LastUpdateDate = schema.ModifiedAt,
                            LastUpdatedBy = schema.ModifiedBy,
                            ChangeLog = schema.ChangeLog,
                            UpdateReason = schema.UpdateReason,
                            ChangeLogs = string.IsNullOrWhiteSpace(schema.ChangeLog) ? new List<ChangeLogEntry>() : (JsonConvert.DeserializeObject<List<ChangeLogEntry>>(schema.ChangeLog)),
                            NotificationId = schema.NotificationID,
                            CommissionMerited = schema.CommissionMerited,
                            CommissionCycleID = (int)schema.CycleID,
                        };
                        commissionSchema.Add(schemaObj);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return commissionSchema;
        }

        /// <summary>
        /// Unlike AddCycle, every problem here is an exception. A missing or non-positive ID and a
        /// failed IsValidCycle both throw. The catch rethrows a new Exception that carries only the
        /// message, so callers get the text but not the original exception type. The stored cycle
        /// is loaded, overwritten field by field from the view, updated and committed.
        /// </summary>
        public async Task<Cycle> UpdateCycle(CommissionCycleView oCycle)
        {
            try
            {
                if (oCycle == null || oCycle.ID <= 0)
                {
                    throw new Exception("Invalid Cycle");
                }

                string validationMsg = "";
                // Null schemas are passed because the positive ID, already enforced above, makes
                // IsValidCycle skip the schema checks.
                if (!IsValidCycle(oCycle, null, out validationMsg))
                {
                    throw new Exception("Invalid Cycle" + " : " + validationMsg);
                }

                // If no row has this ID, the assignments below dereference null, and the resulting
                // error reaches the caller through the catch as a plain Exception with its
                // message.
                var cycle = await unityOfWork.Cycles.GetByIdAsync(oCycle.ID);
                cycle.ID = oCycle.ID;
                // CreatedBy and CreationDate are also taken from the incoming view, so they become
                // whatever the caller sends back. UpdatedDate is stamped with the current time.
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
                // ExecutionTimeString is parsed again, so a blank string resets ExecutionTime to
                // zero instead of keeping the stored value.
                cycle.ExecutionTime = ParseTimeString(oCycle.ExecutionTimeString);
                await unityOfWork.Cycles.UpdateAsync(cycle);
                await unityOfWork.CompleteAsync();

                return cycle;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Only an ID of exactly 0 is rejected up front, so negative IDs go on to the lookup. The
        /// stored element is loaded and its editable fields are overwritten, while SchemaId and
        /// NotificationEventId keep their stored values.
        /// </summary>
        public async Task<BusinessResponse> UpdateElement(CommissionElement element)
        {
            try
            {
                if (element == null || element.ID == 0)
                {
                    return new BusinessResponse(ResponseCode.ValidationError);
                }

                // A failed check returns ValidationError with IsValidElement's message before
                // anything is loaded.
                if (IsValidElement(element, out string validationMsg))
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
                    oldElement.RulesQueries = element.RulesQueries;

                    await unityOfWork.Elements.UpdateAsync(oldElement);
                    await unityOfWork.CompleteAsync();
                    return new BusinessResponse(ResponseCode.Success, "Element updated successfully.");
                }
                else
                {
                    return new BusinessResponse(ResponseCode.ValidationError, validationMsg);
                }
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }
        /// <summary>
        /// Overwrites the stored schema's editable fields after IsValidSchema passes. Elements,
        /// CycleID and ChangeLog are not touched here, so element edits go through UpdateElement.
        /// IsValidSchema still requires the incoming model to carry at least one valid element,
        /// even though no elements are saved.
        /// </summary>
        public async Task<BusinessResponse> UpdateSchema(SchemaModel schema)
        {
            try
            {
                if (schema == null || schema.ID <= 0)
                {
                    return new BusinessResponse(ResponseCode.ValidationError);
                }

                if (IsValidSchema(schema, out string validationMsg))
                {
                    // If no row matches, the assignments below throw, and the catch turns that
                    // into an error response.
                    var schemaDC = await unityOfWork.Schemas.GetByIdAsync(schema.ID);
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
                    await unityOfWork.CompleteAsync();
                    return new BusinessResponse(ResponseCode.Success, "Schema updated successfully.");
                }
                else
                {
                    return new BusinessResponse(ResponseCode.ValidationError, validationMsg);
                }
            }
            catch (Exception ex)
            {
                return new BusinessResponse(ex);
            }
        }

        /// <summary>
        /// The first call reads every event type into a local list and assigns it to the static
        /// field only once the list is complete, so a reader never sees a partly filled list.
        /// ForginName is filled from the event's Name, not from a separate foreign name.
        /// </summary>
        public async Task<List<CommissionableEvent>> GetCommissionableEventList()
        {
            if (eventTypeList == null)
            {
                var loadedList = new List<CommissionableEvent>();

                var eventTypes = await unityOfWork.EventTypes.ListAllAsync();
                foreach (var eventType in eventTypes)
                {
                    CommissionableEvent commissionableEvent = new CommissionableEvent();
                    commissionableEvent.ID = eventType.ID;
                    commissionableEvent.Name = eventType.Name;
                    commissionableEvent.Code = eventType.Code;
                    commissionableEvent.ForginName = eventType.Name;
                    loadedList.Add(commissionableEvent);
                }
                eventTypeList = loadedList;
            }
            return eventTypeList;
        }

        /// <summary>
        /// Passes salesType to LopkupsIntegration. On any exception, the message and stack trace
        /// are written as an Error log entry through the unit of work, and an empty list is
        /// returned, so to the caller a failure looks the same as having no hierarchy types.
        /// </summary>
        public async Task<List<EVBERO.CommissionEngine.Common.DataContract.HierarchyType>> GetAvailableHierarchyTypes(string salesType)
        {
            try
            {
                var result = await LopkupsIntegration.GetAvailableHierarchyTypes(salesType);
                return result;
            }
            catch (Exception ex)
            {
                await unityOfWork.Logs.LogToDb(
                  "Erro While Getting Hierarchy Types",
                   LogType.Error,
                  "Message : " + ex.Message +
                  " , StackTrace : " + ex.StackTrace,
                  "");
                return new List<EVBERO.CommissionEngine.Common.DataContract.HierarchyType>();
            }


        }
        public async Task<List<RuleBuilderDto>> GetCommissionRulesBuilder()
        {
            // Rule-builder definitions come from a dedicated repository query, not from
            // ListAllAsync.
            var result = await unityOfWork.CommissionRules.GetCommissionRuleBulders();

            return result;
        }
        public async Task<List<CommissionRulesOperations>> GetCommissionRulesOperations()
        {
            // Returns every operation row as a list, without filtering.
            var result = await unityOfWork.CommissionRulesOperations.ListAllAsync();

            return result.ToList();
        }
        public async Task<List<CommissionRulesDataType>> GetCommissionRulesDataType()
        {
            // Returns every data type row as a list, without filtering.
            var result = await unityOfWork.CommissionRulesDataType.ListAllAsync();

            return result.ToList();
        }
        public async Task<List<CommissionRulesOperationsDataType>> GetCommissionRulesOperationsDataType()
        {
            // Returns every operation-to-data-type row as a list, without filtering.
            var result = await unityOfWork.CommissionRulesOperationsDataType.ListAllAsync();

            return result.ToList();
        }

        public async Task<List<CommissionRules>> GetCommissionRules()
        {
            // Returns every commission rule row as a list, without filtering.
            var result = await unityOfWork.CommissionRules.ListAllAsync();

            return result.ToList();
        }
        /// <summary>
        /// For each rule that has conditions, loads the command template whose ID is the schema
        /// argument. It groups the conditions by PriorityLevel, writes each condition as SQL text
        /// with string.Format on its operation code, and joins the groups into one " AND (...)"
        /// filter placed before each ';' in the template. ThenActions then rewrite names in the
        /// template text before the CommissionInfoCapture FROM clause. Rules without conditions add
        /// nothing, so the result can be shorter than Rules. The first exception is rethrown and no
        /// list is returned.
        /// </summary>
        public async Task<List<string>> GenerateResultQueries(List<BuilderRule> Rules, string schema)
        {
            List<string> rulesList = new();
            foreach (var oRule in Rules)
            {
                try
                {
                    if (oRule.Conditions.Any())
                    {
                        StringBuilder sb = new();
                        // The distinct levels, sorted ascending, set the order of the groups. For
                        // example, conditions at levels 2, 1 and 2 give groups [1, 2], with the
                        // level 1 group written first.
                        var levels = oRule.Conditions.Select(c => c.PriorityLevel)
                            .Distinct()
                            .OrderBy(l => l)
                            .ToList();

                        var levelResults = new List<string>();
                        // schema must hold the integer ID of a CommissionInfoTypes row.
                        // Non-numeric text throws FormatException, which the rethrow passes out.
                        int commandId = int.Parse(schema);

                        // The template is loaded once per rule, and the temporal branches below
                        // edit its Command text in place.
                        var resultCommand = await GetCommissionInfoTypeCommand(commandId);
                        foreach (var level in levels)
                        {

                            var conditions = oRule.Conditions.Where(c => c.PriorityLevel == level).ToList();

                            // Each level's conditions are written inside one pair of parentheses.
                            // The opening parenthesis is written now, and the closing one only if
                            // the group is kept below.
                            StringBuilder levelBuilder = new("(");
                            // This flag is reassigned for every condition, so only the group's
                            // last condition decides whether an empty group is dropped.
                            bool isSpatialCondition = false;
                            // Counts only conditions written into levelBuilder, so the first
                            // written condition gets no AND or OR joiner even when temporal
                            // conditions came before it.
                            int count = 0;
                            for (int i = 0; i < conditions.Count; i++)
                            {
                                // the value stands in a quoted SQL literal: its quotes are doubled
                                conditions[i].ExplicitValue = conditions[i].ExplicitValue?.Replace("'", "''");
                                // These conditions are not written into the group. Their formatted
                                // operation code replaces the "+ interval '90 days'" text in the
                                // template command. Once that text has been replaced it is gone,
                                // so a later temporal or ID 25 condition in the same rule finds
                                // nothing to replace unless the inserted text contains it again.
                                if (conditions[i].Operation.ID == 29)// spatioTemporal
                                {
                                    isSpatialCondition = true;

                                    //fix query issue with temporal condition operator
                                    conditions[i].Operation.OperationsCode = conditions[i].Operation.OperationsCode.Replace("\"CICA\".\"RecordDate\"   interval", "\"CICA\".\"RecordDate\"  + interval");
                                    conditions[i].Operation.OperationsCode = conditions[i].Operation.OperationsCode.Replace("\"CIC\".\"RecordDate\"   interval", "\"CIC\".\"RecordDate\"  + interval");
                                    conditions[i].Operation.OperationsCode = conditions[i].Operation.OperationsCode.Replace("\"CICA\".\"RecordDate\"   '", "\"CICA\".\"RecordDate\"  + '");
                                    conditions[i].Operation.OperationsCode = conditions[i].Operation.OperationsCode.Replace("\"CIC\".\"RecordDate\"   '", "\"CIC\".\"RecordDate\"  + '");

                                    // {0} receives the first operand's field name. {1} receives
                                    // either the explicit value, with its quotes already doubled,
                                    // or the other field's name wrapped in double quotes.
                                    string res = string.Format(conditions[i].Operation.OperationsCode,
                                                                 conditions[i].FirstOperandProperty.FiledName,
                                                                 conditions[i].PropertyValue == null ? conditions[i].ExplicitValue : ("\"" + conditions[i].PropertyValue.FiledName + "\""));

                                    string oreg = $"+ interval '90 days'";
                                    resultCommand.Command = resultCommand.Command.Replace(oreg, res);

                                }
                                else if (conditions[i].Operation.ID == 28)// temporal [Has Paid last X Payments]
                                {
                                    // Handled like ID 29 but without the RecordDate rewrites. Here
                                    // the second operand is the other field's name unquoted, or an
                                    // empty string when that name is null.
                                    isSpatialCondition = true;
                                    string opCode = conditions[i].Operation.OperationsCode;

                                    var firstOpProp = conditions[i].FirstOperandProperty.FiledName;
                                    var secondOpProp = conditions[i].PropertyValue != null ? conditions[i].PropertyValue.FiledName ?? "" : conditions[i].ExplicitValue;

                                    string res = string.Format(opCode, firstOpProp, secondOpProp);

                                    string oreg = $"+ interval '90 days'";
                                    resultCommand.Command = resultCommand.Command.Replace(oreg, res);
                                }
                                else
                                {
                                    // Besides being written into the group as an ordinary
                                    // condition, this operation widens the template's interval to
                                    // 29 + 30 × n days, where n is the explicit value. For
                                    // example, n = 3 gives 119 days, and text that does not parse
                                    // leaves n at 0, which gives 29 days.
                                    if (conditions[i].Operation.ID == 25)// HasPaidNMonthlyInstallments
                                    {
                                        string propVal = conditions[i].ExplicitValue;
                                        int numOfPayments = 0;
                                        bool parsed = int.TryParse(propVal, out numOfPayments);

                                        string oreg = $"+ interval '90 days'";
                                        resultCommand.Command = resultCommand.Command.Replace(oreg, $"+ interval '{(29 + (30 * numOfPayments))} days'");
                                    }


                                    isSpatialCondition = false;
                                    // When the first operand's name already contains a dot, the
                                    // quotes around {0} are removed from the operation code, so
                                    // the dotted name is inserted as written rather than as one
                                    // quoted identifier. The change is made on the caller's
                                    // Operation object.
                                    if (conditions[i].FirstOperandProperty.FiledName.IndexOf('.') > -1)
                                    {
                                        conditions[i].Operation.OperationsCode = conditions[i].Operation.OperationsCode.Replace("\"{0}\"", "{0}");
                                    }


                                    // The first written condition, and any later one with no
                                    // PrefixLogic, is appended with no joiner. Later conditions
                                    // are joined by OR only when PrefixLogic is exactly "OR", and
                                    // by AND otherwise. For example, a, then b with "OR", then c
                                    // with "AND" gives "(a OR b AND c)", and SQL precedence
                                    // applies as usual. A later condition with empty PrefixLogic
                                    // is run directly onto the previous text.
                                    if (count == 0 || string.IsNullOrEmpty(conditions[i].PrefixLogic))
                                    {
                                        string opCode = conditions[i].Operation.OperationsCode;

                                        var firstOpProp = conditions[i].FirstOperandProperty.FiledName;
                                        var secondOpProp = conditions[i].PropertyValue != null ? conditions[i].PropertyValue.FiledName ?? "" : conditions[i].ExplicitValue;

                                        string res = string.Format(opCode, firstOpProp, secondOpProp);
                                        levelBuilder.Append(res);
                                    }
                                    else if (!string.IsNullOrEmpty(conditions[i].PrefixLogic) && conditions[i].PrefixLogic == "OR")
                                    {
                                        string opCode = conditions[i].Operation.OperationsCode;

                                        var firstOpProp = conditions[i].FirstOperandProperty.FiledName;
                                        var secondOpProp = conditions[i].PropertyValue != null ? conditions[i].PropertyValue.FiledName ?? "" : conditions[i].ExplicitValue;

                                        string res = string.Format(opCode, firstOpProp, secondOpProp);
                                        levelBuilder.Append($" OR {res}");
                                    }
                                    else
                                    {
                                        string opCode = conditions[i].Operation.OperationsCode;

                                        var firstOpProp = conditions[i].FirstOperandProperty.FiledName;
                                        var secondOpProp = conditions[i].PropertyValue != null ? conditions[i].PropertyValue.FiledName ?? "" : conditions[i].ExplicitValue;

                                        string res = string.Format(opCode, firstOpProp, secondOpProp);
                                        levelBuilder.Append($" AND {res}");
                                    }
                                    count++;
                                }
                            }
                            // A group is closed and kept when its last condition was not temporal,
                            // or when any text follows the opening parenthesis, so a group holding
                            // only temporal conditions is dropped. A kept group is stored as
                            // "prefix;text", where prefix is the PrefixLogic of the group's first
                            // condition.
                            if (!isSpatialCondition || levelBuilder.ToString().Trim(new char[] { '(' }).Length > 0)
                            {
                                levelBuilder.Append(")");
                                levelResults.Add(string.Format("{0};{1}", conditions[0].PrefixLogic, levelBuilder.ToString()));
                            }

                        }

                        // Groups are joined in level order. The first group contributes its text
                        // alone, and each later one is preceded by OR when its stored prefix is
                        // "OR" and by AND otherwise. For example, ";(x)" and "OR;(y)" give "(x) OR
                        // (y)".
                        for (int j = 0; j < levelResults.Count; j++)
                        {
                            var level = levelResults[j].Split(';');
                            if (j == 0)
                            {
                                sb.Append(level[1]);
                            }
                            else
                            {
                                var pr = level[0] == "OR" ? "OR" : "AND";
                                sb.Append($" {pr} {level[1]}");
                            }
                        }
                        // With no kept groups the filter is empty. Otherwise the whole expression
                        // is wrapped as " AND (...)" so it can follow the existing text of the
                        // command.
                        string conditionsCodeResult = string.IsNullOrEmpty(sb.ToString()) ? string.Empty : $" AND ({sb.ToString()})";

                        var fields = new List<string>(fieldsList);
                        //needed to replace string with quotation because operand properties having any special sign in names and queries repace string provided without quotation
                        fields = fields.Select(f => "\"" + f + "\"").ToList();

                        // The template is cut at its FROM public."CommissionInfoCapture" "CIC"
                        // text. Only the part before it is rewritten by the actions, and the
                        // pieces are then rejoined with the same separator. If that text is
                        // absent, the whole command counts as the first part.
                        string[] queryParts = resultCommand.Command.Split("from public.\"CommissionInfoCapture\" \"CIC\"", StringSplitOptions.None);
                        string fieldsQ = resultCommand.Command.Split("from public.\"CommissionInfoCapture\" \"CIC\"", StringSplitOptions.None)[0];

                        // For each action, the assigned property's name is replaced by the
                        // action's field name followed by its explicit value, in three places:
                        // between commas, before " as", and right after an opening parenthesis.
                        // For example, assigned "Amount" with field "Amount" and value "* 0.1"
                        // turns ",Amount as" into ",Amount * 0.1 as". Without a PropertyValue,
                        // only a space and the explicit value remain.
                        foreach (var action in oRule.ThenActions)
                        {
                            string fieldName = (action.PropertyValue != null && !string.IsNullOrEmpty(action.PropertyValue.FiledName)) ? action.PropertyValue.FiledName : "";

                            string actionsCodeResult = fieldName + " " + action.ExplicitValue;


                            fieldsQ = fieldsQ.Replace("," + action.AssignedProperty.FiledName + ",", "," + actionsCodeResult + ",");
                            fieldsQ = fieldsQ.Replace(action.AssignedProperty.FiledName + " as", actionsCodeResult + " as");
                            //some data sources(Leadership bonus are using this query convention as they are using functions which will yield result)
                            fieldsQ = fieldsQ.Replace("(" + action.AssignedProperty.FiledName, "(" + fieldName + " " + action.ExplicitValue);

                        }
                        queryParts[0] = fieldsQ;
                        string rule = string.Join("from public.\"CommissionInfoCapture\" \"CIC\"", queryParts);

                        // The filter is inserted before every ';' in the rebuilt text, not only
                        // the last one, and a command with no ';' gets no filter at all.
                        rule = rule.Replace(";", conditionsCodeResult + ";");
                        rulesList.Add(rule);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return rulesList;
        }

        #region Constants
        /// <summary>
        /// UITimeFormat is the pattern FormatTimeSpan writes, and it equals the literal "hh:mm tt"
        /// that ParseTimeString reads, so the two must change together.
        /// </summary>
        public class Constants
        {
            public const string UIDateFormat = "dd/MM/yyyy";
            public const string UITimeFormat = "hh:mm tt";
        }
        #endregion

        public async Task<List<CommissionInfoTypes>> GetCommissionInfoTypes()
        {
            // Only info types with IsVisible set are returned.
            var result = await unityOfWork.CommissionInfoTypes.ListAllAsync(x => x.IsVisible);

            return result.ToList();
        }
        /// <summary>
        /// Takes a long ID, while GenerateResultQueries passes an int parsed from text, and returns
        /// the repository's result unchanged.
        /// </summary>
        public async Task<CommissionInfoTypes> GetCommissionInfoTypeCommand(long Id)
        {
            var result = await unityOfWork.CommissionInfoTypes.GetByIdAsync(Id);

            return result;
        }

        /// <summary>
        /// Any exception from the lookup is caught and turned into a null result.
        /// </summary>
        public async Task<UserAuthorization> GetUserAuthorization(string email)
        {
            try
            {
                var result = await unityOfWork.UserAuthorization.GetByEmail(email);
                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds or updates by email. An existing record has only IsAllow changed, and otherwise a
        /// new record is added with that flag. Both paths commit and return true, so failures leave
        /// the method as exceptions rather than as false.
        /// </summary>
        public async Task<bool> AddUpdateUserAuthorization(string email, bool isActive)
        {
            var existingUser = await unityOfWork.UserAuthorization.GetByEmail(email);
            if (existingUser != null)
            {
                existingUser.IsAllow = isActive;
                await unityOfWork.UserAuthorization.UpdateAsync(existingUser);
                await unityOfWork.CompleteAsync();
                return true;
            }

            await unityOfWork.UserAuthorization.AddAsync(new UserAuthorization()
            {
                Email = email,
                IsAllow = isActive
            });
            await unityOfWork.CompleteAsync();
            return true;
        }


    }
}

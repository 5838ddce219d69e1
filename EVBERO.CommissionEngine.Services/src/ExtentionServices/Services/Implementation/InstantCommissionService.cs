/*
 * Turns incoming data-manager records into stored history records, each with a master datum and an
 * InstantCommissionRequest, and passes them to the commission instant manager. It also runs
 * element rule queries for scheduled and on-demand cycles. Each element's RulesQueries JSON holds
 * SQL format strings, filled with cycle, transaction and element IDs. They are either returned as
 * text or run as INSERT ... SELECT into EvaluationResult, under CycleTransaction and
 * CycleTransactionSchema rows found or created per day. HandlerType maps record types to handler
 * types, and NewRecord and Validate both use it. Static flags and a semaphore are shared by every
 * instance.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.Utilities;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using EVBERO.CommissionEngine.Common.DataContract;
using static EVBERO.CommissionEngine.ExtentionServices.Services.Implementation.InstantCommissionService;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.CommissionEngine.BusinessLogic.CalculatorManager;
using EVBERO.CommissionEngine.Core.Domain.Data;
using Schema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.CommissionEngine.ExtentionServices.Services.Implementation 
{
    public class InstantCommissionService : IInstantCommissionService
    {
        /// <summary>
        /// One result row of the stored calculation query. Every field is text, filled by position
        /// in ConvertDataTableToList, and that column order differs from the order declared here:
        /// column 4 is ParentCommission and column 5 is RecordDate.
        /// </summary>
        public class CycleCalculationTemp
        {
            public string SchemaID { get; set; }
            public string SchemaName { get; set; }
            public string ElementName { get; set; }
            public string Amount { get; set; }
            public string RecordDate { get; set; }
            public string ParentCommission { get; set; }
            public string ParentCommissionVat { get; set; }
            public string ParentDealerCode { get; set; }
            public string DealerCode { get; set; }
            public string ChildAmount { get; set; }
            public string ChildCommissionVat { get; set; }

        }

        readonly IUnitOfWork UnitOfWork;
        readonly ILogger logger;
        readonly ICommissionInstantManager CommissionInstantManager;

        /// <summary>
        /// These static switches apply to every instance in the process.
        /// _EnableInstantCommissionRequestInsertion and _EnableDataRegistration are read by
        /// CalculateOrderCommission and ValidateAndAddAddCommissionData. When either is false, the
        /// first method throws and the second returns a failed result.
        /// </summary>
        static bool _EnablePayInstantCommission = true;
        static bool _EnableInstantCommissionRequestInsertion = true;
        static bool _EnableDataRegistration = true;
        static bool _EnableCalculator = true;
        static bool _EnablePayOut = true;

        static bool isDataFetched = true;
        static object commLockObj = new object();
        static object payoutLockObj = new object();
        /// <summary>
        /// Initial and maximum count are both 1 and the field is static. At most one
        /// ConfirmCommission runs its check-and-set at a time across all instances in this process,
        /// but it does not reach other processes sharing the database.
        /// </summary>
        static readonly System.Threading.SemaphoreSlim commSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        public InstantCommissionService(IUnitOfWork unitOfWork, ILogger log, ICommissionInstantManager commissionInstantManager)
        {
            this.UnitOfWork = unitOfWork;
            this.logger = log;
            this.CommissionInstantManager = commissionInstantManager;
        }

        /// <summary>
        /// Passes straight through to ProcessScheduledCycleCalculation, and any exception reaches
        /// the caller.
        /// </summary>
        public async Task<List<CycleCalculationTemp>> ScheduledCycleCalculation()
        {
            try
            {
                return await ProcessScheduledCycleCalculation();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private async Task<List<CycleCalculationTemp>> ProcessScheduledCycleCalculation()
        {
            try
            {
                // The query text is stored in the DTMCommand row with ID 1, not in code. Its
                // result must have at least eleven columns in the order ConvertDataTableToList
                // reads them.
                var dtmCommand = UnitOfWork.DTMCommand.GetById(1);
                var resultQuery = dtmCommand.Command;

                var r = UnitOfWork.ExecuteQuery(resultQuery);
                List<CycleCalculationTemp> lr = ConvertDataTableToList(r);

                return lr;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the rule queries for on-demand cycles and then for scheduled cycles, without
        /// running them. Scheduled entries come first in the returned list because the on-demand
        /// list is appended to them.
        /// </summary>
        public async Task<List<string>> ScheduledCycleCalculationCommand()
        {
            PayInstantCommissionResult result = new PayInstantCommissionResult();
            try
            {
                var cycles3 = await UnitOfWork.Cycles.GetOnDemandCycles();
                var rOnDemand = await ProcessScheduledCycleCalculationCommand(cycles3);
                var cycles = await UnitOfWork.Cycles.GetScheduledCycles();
                var Scheduled = await ProcessScheduledCycleCalculationCommand(cycles);
                Scheduled.AddRange(rOnDemand);
                return Scheduled;

            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                throw;
            }
        }

        /// <summary>
        /// A dry run of the ProcessCycles loop: nothing is created or executed, so placeholders {1}
        /// and {2} are filled with 0 instead of transaction IDs. The list holds pairs of a label
        /// followed by its query. For cycle Monthly with ID 3, schema S with ID 5 and element 9,
        /// each rule adds "Monthly-3-S-5-9" and then the formatted query. Every schema is included,
        /// with no Active or specification filter.
        /// </summary>
        async Task<List<string>> ProcessScheduledCycleCalculationCommand(List<Cycle> cycles, string Ids = null)
        {
            List<string> _CycleCalculationTemp = new List<string>();
            if (!string.IsNullOrEmpty(Ids))
                Ids = ToSqlInList(Ids);
            foreach (Cycle cycle in cycles)
            {
                DateTime CreatedDateTime = DateTime.Now;                

                ICollection<Schema> cycleSchemas = cycle.Schemas;
                foreach (Schema schema in cycleSchemas)
                {

                    ICollection<Element> elements = schema.Elements;
                    foreach (Element element in elements)
                    {
                        var elementRulesQueries = element.RulesQueries;
                        // RulesQueries must be a JSON array of strings, each a composite format
                        // string using {0} cycle ID, {1} cycle transaction ID, {2} cycle
                        // transaction schema ID and {3} element ID. A placeholder of {4} or higher
                        // makes string.Format throw FormatException.
                        var elementQuerieslist = JsonConvert.DeserializeObject<List<string>>(elementRulesQueries);

                        foreach (var elementQuery in elementQuerieslist)
                        {
                            var resultQuery = string.Format(elementQuery, cycle.ID, 0, 0, element.ID);
                            if (!string.IsNullOrEmpty(Ids))
                            {
                                // Every semicolon is replaced, so a query with several statements
                                // gets the RecordId filter before each one. A query with no
                                // semicolon gets no filter at all.
                                resultQuery = resultQuery.Replace(";", " AND \"CIC\".\"RecordId\" in ("
                                + Ids + ");");
                            }
                            _CycleCalculationTemp.Add(cycle.Name + "-" + cycle.ID + "-" + schema.Name + "-" + schema.ID + "-" + element.ID);
                            _CycleCalculationTemp.Add(resultQuery);

                        }
                    }
                }
            }

            return _CycleCalculationTemp;
        }
        /// <summary>
        /// Runs one scheduled cycle by ID through ProcessCycles. Only active schemas are evaluated,
        /// and the day's transaction rows are reused if they already exist.
        /// </summary>
        public async Task<List<CycleTransactionSchema>> PayScheduledCommission(int cycleid)
        {

            try
            {
                var cycles = await UnitOfWork.Cycles.GetScheduledCycle(cycleid);
                var result = await ProcessCycles(cycles);
                return result;

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// On-demand cycles go through ProcessDMSCycles, which evaluates only schemas whose
        /// CalculationSpecificationID is 6 to 9. PayInstantCommission sends the same cycles through
        /// ProcessCycles instead.
        /// </summary>
        public async Task<List<CycleTransactionSchema>> PayDMSOndemadCommission()
        {

            try
            {
                var cycles = await UnitOfWork.Cycles.GetOnDemandCycles();
                var result = await ProcessDMSCycles(cycles);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// For each cycle, reuses or creates the CycleTransaction created today, then reuses or
        /// creates a CycleTransactionSchema for each qualifying schema. Every element rule then
        /// runs as an INSERT into EvaluationResult under those IDs. Running again on the same day
        /// inserts more rows under the same transaction IDs instead of opening new ones. Returns
        /// one CycleTransactionSchema per qualifying schema.
        /// </summary>
        private async Task<List<CycleTransactionSchema>> ProcessDMSCycles(List<Cycle> cycles, string Ids = null)
        {
            List<CycleTransactionSchema> gCycleTransactionSchemasList = new List<CycleTransactionSchema>();
            if (!string.IsNullOrEmpty(Ids))
                Ids = ToSqlInList(Ids);

            foreach (Cycle cycle in cycles)
            {
                DateTime CreatedDateTime = DateTime.Now;

                long lCycleTransactionsId = 0;
                // CreatedAt at or after DateTime.Today means since local midnight. The whole table
                // is listed and filtered in memory, and the call blocks on .Result.
                CycleTransaction CycleTransactionData = UnitOfWork.CycleTransactions.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleID == cycle.ID).FirstOrDefault();
                if (CycleTransactionData != null)
                {
                    lCycleTransactionsId = CycleTransactionData.ID;

                }
                else
                {
                    await UnitOfWork.CycleTransactions.AddAsync(new CycleTransaction()
                    {
                        CycleID = cycle.ID,
                        CreatedAt = DateTime.Now,
                        RunDateTime = DateTime.Now
                    });
                    // The new row must be saved before its generated ID exists, so right after
                    // saving it is read back with the same filter.
                    await UnitOfWork.CompleteAsync();
                    CycleTransactionData = UnitOfWork.CycleTransactions.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleID == cycle.ID).FirstOrDefault();
                    lCycleTransactionsId = CycleTransactionData.ID;
                }

                ICollection<Schema> cycleSchemas = cycle.Schemas;
                foreach (Schema schema in cycleSchemas)
                {
                    // The range is inclusive: IDs 6, 7, 8 and 9 are evaluated. A schema with 5 or
                    // 10 is skipped along with all its elements, and no transaction schema row is
                    // created for it.
                    if (schema.CalculationSpecificationID < 6 || schema.CalculationSpecificationID > 9)
                        continue;

                    long lCycleTransactionSchemasId = 0;
                    var cycleTransactionSchemasList = UnitOfWork.CycleTransactionSchemas.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleTransactionID == lCycleTransactionsId && w.SchemaID == schema.ID).FirstOrDefault();
                    if (cycleTransactionSchemasList != null)
                    {
                        lCycleTransactionSchemasId = cycleTransactionSchemasList.ID;
                    }
                    else
                    {
                        await UnitOfWork.CycleTransactionSchemas.AddAsync(new CycleTransactionSchema()
                        {
                            CycleTransactionID = lCycleTransactionsId,
                            CreatedAt = DateTime.Now,
                            SchemaID = schema.ID
                        });
                        await UnitOfWork.CompleteAsync();
                        cycleTransactionSchemasList = UnitOfWork.CycleTransactionSchemas.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleTransactionID == lCycleTransactionsId && w.SchemaID == schema.ID).FirstOrDefault();
                        lCycleTransactionSchemasId = cycleTransactionSchemasList.ID;
                    }

                    // Added whether the row was found or just created, so reused rows appear in
                    // the result too.
                    gCycleTransactionSchemasList.Add(cycleTransactionSchemasList);
                    ICollection<Element> elements = schema.Elements;
                    foreach (Element element in elements)
                    {
                        var elementRulesQueries = element.RulesQueries;
                        var elementQuerieslist = JsonConvert.DeserializeObject<List<string>>(elementRulesQueries);

                        foreach (var elementQuery in elementQuerieslist)
                        {
                            var resultQuery = string.Format(elementQuery, cycle.ID, lCycleTransactionsId, lCycleTransactionSchemasId, element.ID);
                            if (!string.IsNullOrEmpty(Ids))
                            {
                                resultQuery = resultQuery.Replace(";", " AND \"CIC\".\"RecordId\" in ("
                                + Ids + ");");
                            }

                            logger.Info(resultQuery);
                            // The element query supplies the SELECT part of this INSERT. Its
                            // select list must match these 22 target columns in count and order.
                            var query = "INSERT INTO public.\"EvaluationResult\"(\"CreatedAt\", \"CreatedBy\", \"ModifiedAt\", \"ModifiedBy\", \"ElementID\", \"SchemaID\", \"Amount\", \"CreationDate\", \"UpdateDate\", \"Dealer\", \"StatusID\", \"CycleID\", \"IsPaymentTransfered\", \"ChannelMemberSalesType\", \"ChannelMemberType\",\"ChildVat\",\"ParentVat\",\"ParentDealerCode\" , \"CommissionInfOidRef\", \"CycleTransactionsId\", \"CycleTransactionSchemasId\",\"TransactionId\")  " + resultQuery;
                            var recordsToEvaluate = await UnitOfWork.CommissionInfoCapture.GetByQuery(query);

                        }
                    }
                }
            }
            await UnitOfWork.CompleteAsync();

            return gCycleTransactionSchemasList;
        }
        /// <summary>
        /// Same find-or-create and INSERT flow as ProcessDMSCycles; only the schema filter differs.
        /// Here inactive schemas are skipped and any CalculationSpecificationID is accepted. Used
        /// by PayScheduledCommission and PayInstantCommission.
        /// </summary>
        private async Task<List<CycleTransactionSchema>> ProcessCycles(List<Cycle> cycles, string Ids = null)
        {
            List<CycleTransactionSchema> gCycleTransactionSchemasList = new List<CycleTransactionSchema>();
            if (!string.IsNullOrEmpty(Ids))
                Ids = ToSqlInList(Ids);

            foreach (Cycle cycle in cycles)
            {
                DateTime CreatedDateTime = DateTime.Now;

                long lCycleTransactionsId = 0;
                CycleTransaction CycleTransactionData = UnitOfWork.CycleTransactions.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleID == cycle.ID).FirstOrDefault();
                if (CycleTransactionData != null)
                {
                    lCycleTransactionsId = CycleTransactionData.ID;

                }
                else
                {
                    await UnitOfWork.CycleTransactions.AddAsync(new CycleTransaction()
                    {
                        CycleID = cycle.ID,
                        CreatedAt = DateTime.Now,
                        RunDateTime = DateTime.Now
                    });
                    await UnitOfWork.CompleteAsync();
                    CycleTransactionData = UnitOfWork.CycleTransactions.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleID == cycle.ID).FirstOrDefault();
                    lCycleTransactionsId = CycleTransactionData.ID;
                }

                ICollection<Schema> cycleSchemas = cycle.Schemas;
                foreach (Schema schema in cycleSchemas)
                {
                    if (schema.Active == false)
                        continue;

                    long lCycleTransactionSchemasId = 0;
                    var cycleTransactionSchemasList = UnitOfWork.CycleTransactionSchemas.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleTransactionID == lCycleTransactionsId && w.SchemaID == schema.ID).FirstOrDefault();
                    if (cycleTransactionSchemasList != null)
                    {
                        lCycleTransactionSchemasId = cycleTransactionSchemasList.ID;
                    }
                    else
                    {
                        await UnitOfWork.CycleTransactionSchemas.AddAsync(new CycleTransactionSchema()
                        {
                            CycleTransactionID = lCycleTransactionsId,
                            CreatedAt = DateTime.Now,
                            SchemaID = schema.ID
                        });
                        await UnitOfWork.CompleteAsync();
                        cycleTransactionSchemasList = UnitOfWork.CycleTransactionSchemas.ListAllAsync().Result.Where(w => w.CreatedAt.CompareTo(DateTime.Today) >= 0 && w.CycleTransactionID == lCycleTransactionsId && w.SchemaID == schema.ID).FirstOrDefault();
                        lCycleTransactionSchemasId = cycleTransactionSchemasList.ID;
                    }

                    gCycleTransactionSchemasList.Add(cycleTransactionSchemasList);
                    ICollection<Element> elements = schema.Elements;
                    foreach (Element element in elements)
                    {
                        var elementRulesQueries = element.RulesQueries;
                        var elementQuerieslist = JsonConvert.DeserializeObject<List<string>>(elementRulesQueries);

                        foreach (var elementQuery in elementQuerieslist)
                        {
                            var resultQuery = string.Format(elementQuery, cycle.ID, lCycleTransactionsId, lCycleTransactionSchemasId, element.ID);
                            if (!string.IsNullOrEmpty(Ids))
                            {
                                // The appended condition refers to the alias "CIC". Once an Ids
                                // filter is given, a rule query that does not define that alias
                                // fails.
                                resultQuery = resultQuery.Replace(";", " AND \"CIC\".\"RecordId\" in ("
                                + Ids + ");");
                            }

                            logger.Info(resultQuery);
                            var query = "INSERT INTO public.\"EvaluationResult\"(\"CreatedAt\", \"CreatedBy\", \"ModifiedAt\", \"ModifiedBy\", \"ElementID\", \"SchemaID\", \"Amount\", \"CreationDate\", \"UpdateDate\", \"Dealer\", \"StatusID\", \"CycleID\", \"IsPaymentTransfered\", \"ChannelMemberSalesType\", \"ChannelMemberType\",\"ChildVat\",\"ParentVat\",\"ParentDealerCode\" , \"CommissionInfOidRef\", \"CycleTransactionsId\", \"CycleTransactionSchemasId\",\"TransactionId\")  " + resultQuery;
                            var recordsToEvaluate = await UnitOfWork.CommissionInfoCapture.GetByQuery(query);

                        }
                    }
                }
            }

            await UnitOfWork.CompleteAsync();

            return gCycleTransactionSchemasList;
        }

        /// <summary>
        /// Turns a comma-separated ID string into a quoted SQL list. Items are trimmed, empty ones
        /// dropped, one pair of surrounding single quotes removed and inner quotes doubled. For
        /// example, "a, 'b',,c'd" splits into a, 'b', an empty item and c'd, and gives
        /// 'a','b','c''d'. Input made only of commas and spaces gives an empty string.
        /// </summary>
        private static string ToSqlInList(string ids)
        {
            var items = ids.Split(',')
                .Select(id => id.Trim())
                .Where(id => id.Length > 0)
                .Select(id =>
                {
                    if (id.Length >= 2 && id[0] == '\'' && id[id.Length - 1] == '\'')
                        id = id.Substring(1, id.Length - 2);
                    return "'" + id.Replace("'", "''") + "'";
                });
            return string.Join(",", items);
        }

        /// <summary>
        /// Maps rows by column position, not by name, so the query's column order is the contract.
        /// A row with fewer than eleven columns throws IndexOutOfRangeException, and database nulls
        /// become empty strings through Convert.ToString.
        /// </summary>
        public List<CycleCalculationTemp> ConvertDataTableToList(DataTable dataTable)
        {
            List<CycleCalculationTemp> _CycleCalculationTemp = new List<CycleCalculationTemp>();
            foreach (DataRow row in dataTable.Rows)
            {
                var r = new CycleCalculationTemp
                {
                    SchemaID= Convert.ToString(row[0]),
                    SchemaName = Convert.ToString(row[1]),
                    ElementName = Convert.ToString(row[2]),
                    Amount = Convert.ToString(row[3]),
                    ParentCommission = Convert.ToString(row[4]),
                    RecordDate = Convert.ToString(row[5]),
                    DealerCode = Convert.ToString(row[6]),
                    ParentDealerCode = Convert.ToString(row[7]),
                    ParentCommissionVat = Convert.ToString(row[8]),
                    ChildAmount = Convert.ToString(row[9]),
                    ChildCommissionVat = Convert.ToString(row[10]),
                };
                _CycleCalculationTemp.Add(r);
            }
            return _CycleCalculationTemp;
        }
        
        /// <summary>
        /// The default empty Ids means no RecordId filter. A non-empty list limits each rule query
        /// to those records.
        /// </summary>
        public async Task<List<CycleTransactionSchema>> PayInstantCommission(string Ids = "")
        {
            var cycles = await UnitOfWork.Cycles.GetOnDemandCycles();
            var result = await ProcessCycles(cycles, Ids);
            return result;
        }

        async Task<bool> CallPaymentCalculationProcess(List<long> cycleTransactionIDs, PayInstantCommissionResult result, Guid guid)
        {
            return true;
        }

        /// <summary>
        /// Computes commissions for one request and, unlike ValidateAndAddAddCommissionData, adds
        /// no request, history record or master datum. It validates with no record to fill and
        /// ignores the notify date. It then passes the serialized parameters to ProcessInstant
        /// under the mapped handler type, with the dealer code read back from that JSON. Any
        /// failure, including a disabled switch or failed validation, reaches the caller as a plain
        /// Exception whose message is the prefix followed by the original message.
        /// </summary>
        public async Task<List<EvaluationResult>> CalculateOrderCommission(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            try
            {
                if (!_EnableInstantCommissionRequestInsertion)
                {
                    throw new Exception("Instant Commission Service is null");
                }

                // A null parameter value makes Value.ToString() throw, and that error ends up in
                // the wrapped exception below.
                var requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(),
                                       item => item.Value.ToString()));

                long logID = 0;
                Tuple<bool, string> validationResult = Validate(instantCommissionType, parameters, null, out logID, out _);

                if (!validationResult.Item1)
                {
                    throw new Exception("Result is not valid");
                }

                if (!_EnableDataRegistration)
                {
                    throw new Exception("Data registrasion is not enabled");
                }

                lstEvaluationResult = await CommissionInstantManager.ProcessInstant(HandlerType(instantCommissionType),
                                                "", new InstantCommissionProcessRequest(requestDetails).DealerCode,
                                                0, 0, false, 0, requestDetails);

                return lstEvaluationResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Calculating Instant Commission Commission : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns false when the transaction does not exist or is still locked after one retry.
        /// Returns true once this call has set the lock. A null CommissionLock counts as unlocked.
        /// </summary>
        public async Task<bool> ConfirmCommission(long cycleTransactionID)
        {
            // one confirmation at a time reads and sets the lock, so two callers can't both take it
            await commSemaphore.WaitAsync();
            try
            {
                var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                if (cycleTransaction == null)
                {
                    return false;
                }

                bool isLocked = cycleTransaction.CommissionLock.GetValueOrDefault();
                if (isLocked)
                {
                    // There is only one retry: it waits two seconds for another holder to unlock,
                    // then reads again. Thread.Sleep blocks the thread while the semaphore is
                    // held, so other ConfirmCommission callers wait at least that long too.
                    System.Threading.Thread.Sleep(2000);
                    cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
                    isLocked = cycleTransaction.CommissionLock.GetValueOrDefault();
                }

                if (isLocked)
                    return false;

                cycleTransaction.CommissionLock = true;
                await UnitOfWork.CompleteAsync();

                return true;
            }
            finally
            {
                commSemaphore.Release();
            }
        }

        /// <summary>
        /// Clears the lock without taking the semaphore or checking its current state. Returns
        /// false only when the transaction is missing.
        /// </summary>
        public async Task<bool> UnlockCommission(long cycleTransactionID)
        {
            var cycleTransaction = await UnitOfWork.CycleTransactions.GetByIdAsync(cycleTransactionID);
            if (cycleTransaction == null)
            {
                return false;
            }

            cycleTransaction.CommissionLock = false;
            await UnitOfWork.CompleteAsync();

            return true;
        }

        public async Task<bool> ConfirmPayout(long cycleTransactionID)
        {
            return false;
        }


        public async Task<bool> UnlockPayout(long cycleTransactionID)
        {
            return false;
        }

        public bool VerfiyToken(string user, string password)
        {
            
            var regsalt = EVBERO.Utilities.SecurityHelper.GenerateSaltedHash(user);
            return regsalt.Hash == password;
        }

        /// <summary>
        /// Processes the records in order and returns the result of the last one processed, tagged
        /// with its input. With three records where the second fails, the third is never processed
        /// and the returned result describes the second. An empty list returns a new, untouched
        /// result.
        /// </summary>
        public async Task<PayInstantCommissionResult> ValidateAndAddCommissionData(InstantCommissionTypeEnum instantCommissionType, List<Dictionary<string, string>> parametersList)
        {
            PayInstantCommissionResult result = new PayInstantCommissionResult();
            foreach (var parameters in parametersList)
            {
                result = await ValidateAndAddAddCommissionData(instantCommissionType, parameters);
                result.DataInput = parameters;
                // the data managers take the next dump date from the first record that failed
                if (!result.IsSuccess)
                    break;
            }
            return result;
        }

        /// <summary>
        /// this function was used to process add validation to commision data 
        /// </summary>
        /// <returns></returns>
        public async Task<PayInstantCommissionResult> ValidateAndAddAddCommissionData(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            // Steps run in this order: log the start, then validate the input into a typed history
            // record. On failure, store a failed request and stop. Otherwise store the record with
            // its master datum, achieved event and request, then run the calculator. Every
            // exception ends in a failed result rather than escaping.
            PayInstantCommissionResult result = new PayInstantCommissionResult();

            try
            {
                Guid guid = Guid.NewGuid();
                result.GroupId = guid;

                // startLogID is used again only in the failure branch, where it is passed to
                // ReclaimInstantCommissionRequestLogs.
                var startLogID = UnitOfWork.Logs.LogToDb("Start ValidateAndAddAddCommissionData",
                            LogType.Informational, 0,
                            0, "handling " + instantCommissionType.ToString() + " , Guid:" + guid.ToString());

                if (!_EnableInstantCommissionRequestInsertion)
                {
                    result.IsSuccess = false;
                    return result;
                }

                // A null value throws here, and the outer catch turns it into a failed result.
                var requestDetails = JsonConvert.SerializeObject(parameters.ToDictionary(item => item.Key.ToString(),
                                       item => item.Value.ToString()));

                // the stored record (the data manager's store step), filled by the validation
                object record = NewRecord(instantCommissionType);
                long logID = 0;
                Tuple<bool, string> validationResult = Validate(instantCommissionType, parameters, record, out logID, out string NotifyDate);

                // The request keeps a log reference only when validation failed; a valid request
                // stores a null LogId.
                long? errorLogID = null;
                if (!validationResult.Item1)
                    errorLogID = logID;

                // IMSI and MSISDN are read only for Activation requests, and then through the
                // indexer. A missing key throws KeyNotFoundException, and the outer catch returns
                // a failed result with nothing stored.
                InstantCommissionRequest instantCommissionRequest = new InstantCommissionRequest()
                {
                    IMSI = instantCommissionType == InstantCommissionTypeEnum.Activation ? parameters["IMSI"] : "",
                    MSISDN = instantCommissionType == InstantCommissionTypeEnum.Activation ? parameters["MSISDN"] : "",
                    InstantCommissionType = instantCommissionType.ToString(),
                    RequestDetails = requestDetails,
                    Evaluated = false,
                    IsPaymentTransferred = false,
                    EventRegistered = false,
                    LogId = errorLogID,
                    CreationDate = DateTime.Now
                };

                // NotifyDate must be exactly yyyy-MM-dd. A missing or differently formatted value
                // leaves result.NotifyDate at DateTime.MinValue, because the return value of
                // TryParseExact is not checked.
                DateTime.TryParseExact(NotifyDate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime NotifyDateTime);
                result.NotifyDate = NotifyDateTime;

                if (!validationResult.Item1)
                {
                    // Invalid input is still stored as a request, but without any history record
                    // or master datum.
                    UnitOfWork.InstantCommissionRequests.Add(instantCommissionRequest);
                    await UnitOfWork.CompleteAsync();
                    // CommissionDataId has not been set on this path, so GetValueOrDefault passes
                    // 0.
                    UnitOfWork.Logs.ReclaimInstantCommissionRequestLogs(instantCommissionRequest.ID, instantCommissionRequest.CommissionDataId.GetValueOrDefault(), startLogID);
                    result.IsSuccess = false;
                    result.ErrorMessage = validationResult.Item2;
                    return result;
                }

                // When registration is disabled the method returns before anything is stored, not
                // even the request.
                if (!_EnableDataRegistration)
                {
                    result.IsSuccess = false;
                    return result;
                }

                // the calculator's evaluation rows point at this master datum: a request with no history record (e.g. InstantSchema) gets one too
                var masterDatum = new MasterDatum { Name = instantCommissionType.ToString() };
                // a history record's achieved event (the seeded event types 6 payment, 7 order, 8 upgrade), which the calculator's base queries join
                void Achieved(long eventTypeID, DateTime eventDate) => UnitOfWork.AchievedEvents.Add(new Core.Domain.AchievedEvent { MasterDatum = masterDatum, EventTypeID = eventTypeID, EventDate = eventDate });
                // For the three history types, masterDatum is not added on its own. It is reached
                // through the MasterDatum references of the record and of the achieved event.
                // Types with no record, where NewRecord returned null, add only the master datum.
                switch (record)
                {
                    case OrderHistory order: order.MasterDatum = masterDatum; UnitOfWork.OrderHistories.Add(order); Achieved(7, order.StartDate); break;
                    case PaymentHistory payment: payment.MasterDatum = masterDatum; UnitOfWork.PaymentHistories.Add(payment); Achieved(6, payment.Date); break;
                    case UpgradeHistory upgrade: upgrade.MasterDatum = masterDatum; UnitOfWork.UpgradeHistories.Add(upgrade); Achieved(8, upgrade.UpgradeDate); break;
                    default: UnitOfWork.MasterData.Add(masterDatum); break;
                }
                UnitOfWork.InstantCommissionRequests.Add(instantCommissionRequest);
                // One save covers the history record, achieved event, master datum and request.
                // masterDatum.ID is only generated by that save, so setting CommissionDataId needs
                // a second save.
                await UnitOfWork.CompleteAsync();
                long activationCommissionDataID = masterDatum.ID;
                instantCommissionRequest.CommissionDataId = activationCommissionDataID;
                await UnitOfWork.CompleteAsync();
                result.IsDataManagerCompleted = true;

                InstantCommissionProcessRequest instantCommissionProcessRequest = new InstantCommissionProcessRequest(instantCommissionRequest.RequestDetails);

                try
                {
                    // IMSI is empty unless the request is an Activation. Dealer code, prepaid
                    // target, segment and the monthly flag come from the RequestDetails JSON
                    // through InstantCommissionProcessRequest.
                    List<long> cycleTransactionIDs = await CommissionInstantManager.Process(HandlerType(instantCommissionType),
                                                instantCommissionRequest.IMSI, instantCommissionProcessRequest.DealerCode, instantCommissionProcessRequest.DealerPrepaidTarget, instantCommissionProcessRequest.DealerSegmentID,
                                               instantCommissionProcessRequest.IsMonthlyCommission, instantCommissionRequest.ID, activationCommissionDataID, string.Empty, 0, string.Empty);
                    // Success means the data was stored and the calculator returned without an
                    // error. IsCalculatorManagerCompleted is true only when at least one returned
                    // ID is above zero, so an empty or null list still counts as success.
                    result.IsCalculatorManagerCompleted = cycleTransactionIDs != null && cycleTransactionIDs.Any(x => x > 0);
                    result.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    // A calculator failure leaves the stored records in place, with
                    // IsDataManagerCompleted already true. The log entry uses Logs.SourceName,
                    // which Validate changes for Dealer_Prepaid_Target.
                    UnitOfWork.Logs.LogToDbNONAsync(null, UnitOfWork.Logs.SourceName, LogType.Error, ex.Message, "");
                    result.IsSuccess = false;
                    result.ErrorMessage = ex.Message;
                }
                return result;
            }

            catch (Exception ex)
            {
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
                return result;
            }
        }

        // The data managers send their records as SIMActivationData (orders), OpenPaymentFieldSalesInfo (payments) and
        // SIMUpgradeData (upgrades); the calculator's schema handler types are OrderHistory, PaymentHistory and UpgradeHistory.
        private static InstantCommissionTypeEnum HandlerType(InstantCommissionTypeEnum instantCommissionType)
        {
            // The request name and the data-manager name map to the same history type; for
            // example, Order and SIMActivationData both give OrderHistory. Any other value,
            // including the three history types themselves, is returned unchanged, so mapping
            // twice gives the same result.
            switch (instantCommissionType)
            {
                case InstantCommissionTypeEnum.Order:
                case InstantCommissionTypeEnum.SIMActivationData:
                    return InstantCommissionTypeEnum.OrderHistory;
                case InstantCommissionTypeEnum.Payment:
                case InstantCommissionTypeEnum.OpenPaymentFieldSalesInfo:
                    return InstantCommissionTypeEnum.PaymentHistory;
                case InstantCommissionTypeEnum.Upgrade:
                case InstantCommissionTypeEnum.SIMUpgradeData:
                    return InstantCommissionTypeEnum.UpgradeHistory;
                default:
                    return instantCommissionType;
            }
        }

        private static object NewRecord(InstantCommissionTypeEnum instantCommissionType)
        {
            // Only the three history handler types get a record to fill. Any other type gets null,
            // which Validate passes on and ValidateAndAddAddCommissionData routes to its default
            // branch, storing a master datum alone.
            switch (HandlerType(instantCommissionType))
            {
                case InstantCommissionTypeEnum.OrderHistory: return new OrderHistory();
                case InstantCommissionTypeEnum.PaymentHistory: return new PaymentHistory();
                case InstantCommissionTypeEnum.UpgradeHistory: return new UpgradeHistory();
                default: return null;
            }
        }

        private Tuple<bool, string> Validate(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters, object record, out long logID, out string NotifyDate)
        {
            logID = 0;
            NotifyDate = "";
            // Each history case takes NotifyDate from that type's own date parameter (StartDate,
            // Date or UpgradeDate), which is null when absent, and lets the repository validate
            // and fill the record. Dealer_Prepaid_Target and every other type pass without checks
            // and keep logID at 0.
            switch (HandlerType(instantCommissionType))
            {
                case InstantCommissionTypeEnum.OrderHistory:
                    NotifyDate = parameters.GetValueOrDefault("StartDate");
                    return UnitOfWork.OrderHistories.ValidatOrderHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID, record);
                case InstantCommissionTypeEnum.PaymentHistory:
                    NotifyDate = parameters.GetValueOrDefault("Date");
                    return UnitOfWork.PaymentHistories.ValidatPaymentHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID, record);
                case InstantCommissionTypeEnum.UpgradeHistory:
                    NotifyDate = parameters.GetValueOrDefault("UpgradeDate");
                    return UnitOfWork.UpgradeHistories.ValidatUpgradeHistoryDictionaryBag(UnitOfWork.Logs, parameters, out logID, record);
                case InstantCommissionTypeEnum.Dealer_Prepaid_Target:
                    // SourceName lives on the shared UnitOfWork.Logs and is not reset here, so
                    // later log entries from the same unit of work carry this name.
                    UnitOfWork.Logs.SourceName = "ProcessDealerTargetRngeSchema";
                    // Uses today's date in yyyy-MM-dd, so the caller's TryParseExact always
                    // succeeds for this type.
                    NotifyDate = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    return Tuple.Create(true, string.Empty);
                default:
                    return Tuple.Create(true, string.Empty);
            }
        }
    }
}

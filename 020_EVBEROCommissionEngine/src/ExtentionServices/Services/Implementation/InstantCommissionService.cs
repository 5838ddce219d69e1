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

namespace EVBERO.CommissionEngine.ExtentionServices.Services.Implementation 
{
    public class InstantCommissionService : IInstantCommissionService
    {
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

        static bool _EnablePayInstantCommission = true;
        static bool _EnableInstantCommissionRequestInsertion = true;
        static bool _EnableDataRegistration = true;
        static bool _EnableCalculator = true;
        static bool _EnablePayOut = true;

        static bool isDataFetched = true;
        static object commLockObj = new object();
        static object payoutLockObj = new object();
        public InstantCommissionService(IUnitOfWork unitOfWork, ILogger log)
        {
            this.UnitOfWork = unitOfWork;
            this.logger = log;
        }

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
                return null;
            }
        }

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
                        var elementQuerieslist = JsonConvert.DeserializeObject<List<string>>(elementRulesQueries);

                        foreach (var elementQuery in elementQuerieslist)
                        {
                            var resultQuery = string.Format(elementQuery, cycle.ID, 0, 0, element.ID);
                            if (!string.IsNullOrEmpty(Ids))
                            {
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
        private async Task<List<CycleTransactionSchema>> ProcessDMSCycles(List<Cycle> cycles, string Ids = null)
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
                            var query = "INSERT INTO public.\"EvaluationResult\"(\"CreatedAt\", \"CreatedBy\", \"ModifiedAt\", \"ModifiedBy\", \"ElementID\", \"SchemaID\", \"Amount\", \"CreationDate\", \"UpdateDate\", \"Dealer\", \"StatusID\", \"CycleID\", \"IsPaymentTransfered\", \"ChannelMemberSalesType\", \"ChannelMemberType\",\"ChildVat\",\"ParentVat\",\"ParentDealerCode\" , \"CommissionInfOidRef\", \"CycleTransactionsId\", \"CycleTransactionSchemasId\",\"TransactionId\")  " + resultQuery;
                            var recordsToEvaluate = await UnitOfWork.CommissionInfoCapture.GetByQuery(query);

                        }
                    }
                }
            }
            await UnitOfWork.CompleteAsync();

            return gCycleTransactionSchemasList;
        }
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

        public async Task<List<EvaluationResult>> CalculateOrderCommission(InstantCommissionTypeEnum instantCommissionType, Dictionary<string, string> parameters)
        {
            List<EvaluationResult> lstEvaluationResult = new List<EvaluationResult>();

            try
            {
           
                return lstEvaluationResult;
            }
            catch (Exception ex)
            {
                throw new Exception("Error While Calculating Instant Commission Commission : " + ex.Message);
            }
        }

        public async Task<bool> ConfirmCommission(long cycleTransactionID)
        {
            return false;
        }

        public async Task<bool> UnlockCommission(long cycleTransactionID)
        {
            return false;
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

        public async Task<PayInstantCommissionResult> ValidateAndAddCommissionData(InstantCommissionTypeEnum instantCommissionType, List<Dictionary<string, string>> parametersList)
        {
           
            return null;
        }
        

    }
}

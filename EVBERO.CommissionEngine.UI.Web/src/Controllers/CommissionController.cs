/*
 * An MVC controller that exposes the commission review screens as JSON endpoints, each casting the
 * inherited Service to CommissionUIEngine and passing its arguments straight through. Approve,
 * reject and suspend actions work on whole cycle transactions, on one schema within a transaction,
 * or on chosen dealers, and return the engine's outcome as JSON. Exports run in two steps: an
 * export action builds a path under the CommissionExportLocation setting and stores it in TempData
 * under "ExportedFile"; then Download streams that file and DeleteExportedFile removes it. The
 * summary endpoints share column names through a session cache that GetCommissionSummaryColNames
 * must fill first.
 */
using DMS.CommissionEngine.UI.Web.Controllers;
using EVBERO.CommissionEngine.BackendAPIs.DataContract.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Resources;
using EVBERO.CommissionEngine.UI.Web.Models;
using EVBERO.CommissionEngine.UI.Web.Security;
using LPWeb.CommExportExtensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using NPOI.XSSF.UserModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.Threading.Tasks;
using static EVBERO.Utilities.Serializer;
using static LPWeb.SessionManager;

namespace EVBERO.CommissionEngine.UI.Web.Controllers
{
    /// <summary>
    /// The attributes place the controller in the portal navigation as the top-level Home entry of
    /// the Modules section.
    /// </summary>
    [PortalPageUrl("Commission")]
    [PortalPageNavigation(SectionName = "Modules", ModuleName = "Home", IsSubItem = false)]
    [MenuOptions(Root = "Module", Icon = "fa fa-table", Order = 100, Title = "Home")]
    public class CommissionController : DmsCustomController
    {
        /// <summary>
        /// Listed as a sub-item under the Commission menu root, ordered just after its parent
        /// entry.
        /// </summary>
        [PortalPageNavigation(HasParent = true, IsSubItem = true, Order = 1.1F, ParentOrder = 1)]
        [MenuOptions(Root = "Commission", Order = 101, Title = "Extra Pending Commission")]
        public IActionResult PendingCommissionList()
        {
            // The title and grid flag go to the view through ViewBag; the view loads its data
            // later from the JSON endpoints below.
            ViewBag.Title = "PendingCommissionList";
            ViewBag.UseGrid = true;

            return View();
        }


        [Route("/Commission/ApproveCommissionTransaction")]
        public IActionResult ApproveCommissionTransaction(int commissionTransactionId, bool includeNonAchived = false)
        {
            bool result;

            // The cast throws InvalidCastException if Service holds any other engine type; the
            // same pattern repeats in every action here.
            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.ApproveCommissionTransaction(commissionTransactionId, includeNonAchived);

            // The engine's bool is sent as the JSON body, so the client sees true or false rather
            // than an HTTP error status.
            return new JsonResult(result);
        }

        [Route("/Commission/RejectCommissionTransaction")]
        public IActionResult RejectCommissionTransaction(int commissionTransactionId)
        {
            bool result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.RejectCommissionTransaction(commissionTransactionId);
            return new JsonResult(result);

        }


        [Route("/Commission/SuspendCommissionTransaction")]
        public IActionResult SuspendCommissionTransaction(int commissionTransactionId)
        {
            bool result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.SuspendCommissionTransaction(commissionTransactionId);

            return new JsonResult(result);

        }


        [Route("/Commission/ApproveCycleTransactionSchema")]
        public IActionResult ApproveCycleTransactionSchema(int commissionTransactionId, int schemaId, bool includeNonAchived = false)
        {
            bool result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.ApproveCycleTransactionSchema(commissionTransactionId, schemaId, includeNonAchived);

            return new JsonResult(result);

        }

        [Route("/Commission/RejectCycleTransactionSchema")]
        public async Task<IActionResult> RejectCycleTransactionSchema(int commissionTransactionId, int schemaId)
        {
            bool result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            // This is the only transaction or schema action here that awaits the engine, so the
            // request thread is released while the rejection runs.
            result = await commissionUIEngine.RejectCycleTransactionSchemaAsync(commissionTransactionId, schemaId);

            return new JsonResult(result);

        }

        [Route("/Commission/SuspendCycleTransactionSchema")]
        public IActionResult SuspendCycleTransactionSchema(int commissionTransactionId, int schemaId)
        {
            bool result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.SuspendCycleTransactionSchema(commissionTransactionId, schemaId);

            return new JsonResult(result);

        }

        [Route("/Commission/ApproveEvaluationResults")]
        public async Task<IActionResult> ApproveEvaluationResultsAsync(int cycleTransactionID, int schemaID, IEnumerable<string> dealerCodes)
        {
            Result result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            // Only one schema inside one cycle transaction is touched, and only for the listed
            // dealer codes.
            result = await commissionUIEngine.ApproveEvaluationResultsAsync(cycleTransactionID, schemaID, dealerCodes);

            // Only ResultList is serialized; any other members of the Result are dropped from the
            // response.
            return new JsonResult(result.ResultList);

        }

        [Route("/Commission/RejectEvaluationResults")]
        public async Task<IActionResult> RejectEvaluationResultsAsync(int cycleTransactionID, int schemaID, IEnumerable<string> dealerCodes)
        {
            Result result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = await commissionUIEngine.RejectEvaluationResultsAsync(cycleTransactionID, schemaID, dealerCodes);

            return new JsonResult(result.ResultList);

        }


        [Route("/Commission/GetCommissionCycleSchemata")]
        public IActionResult GetCommissionCycleSchemata(int commissionCycleId, string dealerCode, bool includeNonAchived)
        {
            IEnumerable<CommissionSchema> result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.GetCommissionCycleSchemata(commissionCycleId, dealerCode, includeNonAchived);

            return new JsonResult(result);
        }

        [Route("/Commission/GetPendingCommissions")]
        public IActionResult GetPendingCommissions(string dealerCode)
        {
            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            IEnumerable<CommissionCycleTransaction> result;
            result = commissionUIEngine.GetPendingCommissions(dealerCode);

            return new JsonResult(result);
        }

        [Route("/Commission/ExportPendingCommissionCycles")]
        public IActionResult ExportPendingCommissionCycles(string dealerCode = null)
        {
            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            string result;
            result = commissionUIEngine.ExportPendingCommissionCycles(dealerCode);
            // The setting and the engine's returned file name are joined with a backslash, so the
            // setting should not end in a separator; a setting "X" and a result "P.xlsx" give
            // "X\P.xlsx".
            string outputPath = AppSettings("CommissionExportLocation") + @"\" + result;
            // All export actions write this same key, so the most recent export in the session is
            // the one Download serves.
            TempData["ExportedFile"] = outputPath;
            return new JsonResult(true);
        }

        [Route("/Commission/Download")]
        public IActionResult Download()
        {
            // Peek reads the path without marking it for removal, so the entry survives this
            // request and DeleteExportedFile can still find it afterwards.
            string outputPath = TempData.Peek("ExportedFile") as string;
            if (string.IsNullOrEmpty(outputPath))
            {
                return NotFound();
            }
            // Opening throws FileNotFoundException if the file is already gone; the
            // FileStreamResult returned below disposes the stream once the response is sent.
            FileStream outputStream = new FileStream(outputPath, FileMode.Open, FileAccess.Read);
            var fileStream = outputStream;

            return File(fileStream, "application/octet-stream", Path.GetFileName(outputPath));

        }

        [Route("/Commission/DeleteExportedFile")]
        public IActionResult DeleteExportedFile()
        {
            // Reading through the indexer marks the TempData entry for removal at the end of this
            // request, so it should be the last call of the export, download and delete sequence.
            // File.Delete does not throw if the file no longer exists.
            System.IO.File.Delete(TempData["ExportedFile"] as string);
            return new JsonResult(true);
        }


        [Route("/Commission/ExportSchemas")]
        public IActionResult ExportSchemas(int commissionCycleId, int schemaIdFilter, string dealerCode, bool includeNonAchived)
        {
            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            string result;
            // Unlike ExportPendingCommissionCycles, the path is built from the cycle id rather
            // than from the engine's returned string, so it assumes the engine writes a file named
            // after the same pattern.
            result = commissionUIEngine.ExportedSchemas(commissionCycleId, schemaIdFilter, dealerCode, includeNonAchived);
            var fileName = "Commission_Execution_" + commissionCycleId + "_Detailed.xlsx";
            string outputPath = AppSettings("CommissionExportLocation") + @"\" + fileName;
            TempData["ExportedFile"] = outputPath;
            return new JsonResult(true);
        }

        [Route("/Commission/GetCommissionSummaryColNames")]
        public IActionResult GetCommissionSummaryColNames(int schemaId, bool includeNonAchived)
        {
            IEnumerable<ListItem> result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.GetSchemaSummaryColumns(schemaId, includeNonAchived);

            // The key combines the data source and the schema; a source "Main" with schema 7 gives
            // "SummaryCacheDataMain7". GetCommissionSummary and ExportCommissionExecutionSummary
            // read back the same key.
            SaveToSessionCache("SummaryCacheData" + this.DataSourceName + schemaId, result);

            return new JsonResult(result);
        }

        [Route("/Commission/GetCommissionSummary")]
        public IActionResult GetCommissionSummary(int schemaId, int commissionCycleTransactionId, string dealerCode, bool includeNonAchived)
        {
            IEnumerable<Summary> response;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            // The three middle arguments are passed as null, null and an empty string, so no extra
            // filtering is asked of the engine for this screen.
            response = commissionUIEngine.GetSchemaSummary(schemaId, commissionCycleTransactionId, dealerCode, null, null, string.Empty, includeNonAchived);

            // This depends on GetCommissionSummaryColNames having run earlier in the session for
            // the same schema and data source.
            var names = this.RecallFromSessionCache<IEnumerable<ListItem>>("SummaryCacheData" + this.DataSourceName + schemaId);
            // Any column whose text contains "id" in any letter case is dropped, so
            // "CommissionDataID" is excluded, as would be any other name that contains those two
            // letters.
            var filterable = (IEnumerable<ListItem>)names.Where(n => !n.Text.ToLower().Contains("id"));

            List<string> result = new List<string>();

            if (response != null)
            {
                foreach (var summary in response)
                {
                    var theString = string.Empty;

                    foreach (var item in filterable)
                    {
                        // Each column text must match a public property name on the Summary type,
                        // because the value is read by reflection; a row with Amount 100 and Ratio
                        // 0.5 becomes "Amount:100,Ratio:0.5".
                        theString += item.Text + ":" + summary.GetType().GetProperty(item.Text).GetValue(summary).ToString();
                        // The comma goes between pairs only, by comparing each item with the last
                        // one, so no trailing separator is left.
                        if (item != filterable.Last())
                        {
                            theString += ",";
                        }
                    }
                    result.Add(theString);
                }
            }

            return new JsonResult(result);
        }

        [Route("/Commission/GetDealerCommissionDetails")]
        public IActionResult GetDealerCommissionDetails(int schemaId, int commissionCycleTransactionId, string dealerCode, string gridHeaders = null, string sortColumn = null, bool ascending = true, string gridColumns = null, bool includeNonAchived = false)
        {
            IEnumerable<CommissionDealerDTO> response;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            response = commissionUIEngine.GetCommissionDealerSummary(commissionCycleTransactionId, schemaId, dealerCode, includeNonAchived);

            return new JsonResult(response);

        }

        [Route("/Commission/GetCommissionSimsPack")]
        public IActionResult GetCommissionSimsPack(int schemaId, int commissionCycleTransactionId, string dealerCode, string gridHeaders = null, string sortColumn = null, bool ascending = true, string gridColumns = null, bool includeNonAchived = false)
        {
            (IEnumerable<string> Headers, IEnumerable<SIMPackDTO>) response;
            // An empty header and row set is the default, so the client still receives both keys
            // when the engine returns nothing.
            object result = new
            {
                GridHeaders = new string[] { },
                List = new SIMPackDTO[] { }
            };

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            response = commissionUIEngine.GetSimsPack(commissionCycleTransactionId, schemaId, dealerCode, includeNonAchived);
            // Both parts of the tuple must be present before any rows are projected; if either is
            // null the empty default is returned.
            if (response.Item2 != null && response.Item1 != null)
            {
                // Rows are flattened into anonymous objects so the JSON carries only these fields
                // plus a dictionary of element payouts keyed by element name.
                result = new
                {
                    GridHeaders = response.Item1.ToArray(),
                    List = response.Item2.Select(row => new
                    {
                        MSISDN = row.MSISDN,
                        ActivationDate = row.ActivationDate,
                        DistributedBy = row.DistributedBy,
                        DistributionChannel = row.DistributionChannel,
                        ActivationDealerCode = row.ActivationDealerCode,
                        SalesChannel = row.SalesChannel,
                        ImsiOrKitCode = row.ImsiOrKitCode,
                        PrimaryImsi = row.PrimaryImsi,
                        QualityGrade = row.QualityGrade,
                        TotalElementAmount = row.TotalElementAmount,
                        ElementAmounts = row.ElementAmounts.Where(i => string.IsNullOrEmpty(gridColumns) || gridColumns.Split(',').Contains(i.Name)).ToDictionary(i => i.Name, j => new {PayoutDate = j.PayoutDate, Amount = j.PayoutAmount})
                    })
                };
            }
            return new JsonResult(result);
        }

        [Route("/Commission/ExportCommissionSimsPack")]
        public IActionResult ExportCommissionSimsPack(int schemaId, int commissionCycleTransactionId, string dealerCode, bool includeNonAchived = false)
        {
            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            string result;

            // The engine writes the file; the name below must match what it produced, since only
            // that computed path is stored for Download.
            result = commissionUIEngine.ExportCommissionSiemsPack(commissionCycleTransactionId, schemaId, dealerCode, includeNonAchived);

            var fileName = "Commission_Sim Pack_" + commissionCycleTransactionId + ".xlsx";
            string outputPath = AppSettings("CommissionExportLocation") + @"\" + fileName;
            TempData["ExportedFile"] = outputPath;
            return new JsonResult(true);
        }

        [Route("/Commission/ExportCommissionExecutionSummary")]
        public IActionResult ExportCommissionExecutionSummary(int schemaId, int commissionCycleTransactionId, string dealerCode, bool includeNonAchived)
        {
            IEnumerable<ListItem> cacheData;

            // Reads the column list cached by GetCommissionSummaryColNames for this schema and
            // data source.
            cacheData = RecallFromSessionCache<IEnumerable<ListItem>>("SummaryCacheData" + this.DataSourceName + schemaId);

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            System.Data.DataTable result;
            result = commissionUIEngine.ExportExecutionSummary(schemaId, commissionCycleTransactionId, dealerCode, includeNonAchived);

            // Each listed column must exist in the DataTable, since the DataRow indexer throws
            // ArgumentException for an unknown column name.
            var output =
                (
                    from row in result.AsEnumerable()
                    select new Dictionary<string, object>
                    {
                    {"MerchantName", row["MerchantName"]},
                    {"MerchantCode", row["MerchantCode"]},
                    {"TotalHandsets", row["TotalHandsets"]},
                    {"WeeklyAveragePerStore", row["WeeklyAveragePerStore"]},
                    {"BackendActivationsApproved", row["BackendActivationsApproved"]},
                    {"TotalSales", row["TotalSales"]},
                    {"ExternalRevenue", row["ExternalRevenue"]},
                    {"PercentageDealersWith90WeeklyRedemptions", row["PercentageDealersWith90WeeklyRedemptions"]},
                    {"RechargeFloat", row["RechargeFloat"]},
                    {"PercentageGrowth", row["PercentageGrowth"]},
                    {"Ranking", row["Ranking"]},
                    {"Quantity", row["Quantity"]},
                    {"Amount", row["Amount"]},
                    {"Ratio", row["Ratio"]},
                    {"CommissionDataID", row["CommissionDataID"]}
                    }
                ).ToList();

            // With no dealer code every cached column is kept; with a dealer code only columns
            // marked IsSelected remain.
            cacheData = cacheData.Where(i => string.IsNullOrEmpty(dealerCode) || i.IsSelected);
            var headers = cacheData.Select(k => k.Text).ToArray();
            var dataSource = new System.Collections.ArrayList();
            foreach (var rowData in output)
            {
                // Each row is rebuilt in cached-column order as an ExpandoObject, whose dictionary
                // interface allows adding members by name.
                var row = rowData as Dictionary<string, object>;
                var expandoObj = new System.Dynamic.ExpandoObject();
                var collection = expandoObj as ICollection<KeyValuePair<string, Object>>;

                foreach (var header in headers)
                {
                    // A header that is not one of the projected keys leaves value as null, so that
                    // column is still added, just empty.
                    row.TryGetValue(header, out object value);
                    collection.Add(new KeyValuePair<string, object>(header, value));
                }
                dataSource.Add(expandoObj);
            }

            ExcelHelper excelHelper = new ExcelHelper();
            var stream = new MemoryStream();
            // The workbook is serialized to memory first; WriteTo later copies the whole buffer
            // regardless of the stream's current position.
            excelHelper.WorkBook.Write(stream);
            var fileName = "Commission_Execution_" + commissionCycleTransactionId + ".xlsx";
            string outputPath = AppSettings("CommissionExportLocation") + @"\" + fileName;
            // FileMode.Create overwrites any earlier export with the same transaction id.
            using (var outputFile = new FileStream(outputPath, FileMode.Create))
            {
                stream.WriteTo(outputFile);
            }
            TempData["ExportedFile"] = outputPath;
            return new JsonResult(true);
        }

        [Route("/Commission/GetCommissionEarningsDetails")]
        public IActionResult GetCommissionEarningsDetails(int schemaId, int commissionCycleTransactionId, string dealerCode)
        {
            IEnumerable<EarningsDTO> result;

            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            result = commissionUIEngine.GetCommissionEarnings(commissionCycleTransactionId, schemaId, dealerCode);

            // The response renames SchemaName to Schema and CommissionCycleName to Cycle, so the
            // client reads those shorter keys.
            return new JsonResult(result.Select(r => new
            {
                r.DealerCode,
                r.CommissionAmount,
                r.MonthlyEarnings,
                Schema = r.SchemaName,
                Cycle = r.CommissionCycleName
            })); ;
        }

        [Route("/Commission/ExportEarningsDetailsToExcel")]
        public IActionResult ExportEarningsDetailsToExcel(int schemaId, int commissionCycleTransactionId, string dealerCode)
        {
            CommissionUIEngine commissionUIEngine = ((CommissionUIEngine)Service);
            string result;
            result = commissionUIEngine.ExportEarningsDetailsToExcel(commissionCycleTransactionId, schemaId, dealerCode);

            // As with the other exports, the path follows a fixed naming pattern from the
            // transaction id and is stored for Download to pick up.
            var fileName = "Commission_Earnings_" + commissionCycleTransactionId + ".xlsx";
            string outputPath = AppSettings("CommissionExportLocation") + @"\" + fileName;
            TempData["ExportedFile"] = outputPath;
            return new JsonResult(true);
        }
    }
}

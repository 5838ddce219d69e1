// The pending page posts its dealer filter as JSON: the export asks the backend for that dealer's pending cycles.
using Xunit;

namespace EVBERO.Portal.Tests;

public partial class PortalTests
{
    [Fact]
    public async Task PendingExportSendsThePostedDealerAndWritesTheBackendsCycles()
    {
        fx.Backend.Answers["GetPendingCommissionCycles"] = "[{\"CommissionCycleId\":4,\"Name\":\"Pending cycle\",\"Status\":\"CalculatorApplied\",\"CommissionSchemas\":[]}]";
        var sheet = (await ExportAndDownload("Commission", "ExportPendingCommissionCycles", new { dealerCode = "D1" })).GetSheetAt(0);
        Assert.Equal("?dealerCode=D1", fx.Backend.Last("GetPendingCommissionCycles").Query);
        Assert.Equal("Pending cycle", sheet.GetRow(1).GetCell(0).StringCellValue);
        Assert.DoesNotContain(sheet.GetRow(0).Cells.Concat(sheet.GetRow(1).Cells), c => c.ToString().StartsWith("System."));
    }
}

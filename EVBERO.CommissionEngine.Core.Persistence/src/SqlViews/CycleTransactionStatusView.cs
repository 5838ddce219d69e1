/*
 * Holds a MySQL view that lists CycleTransaction rows with a StatusID computed by
 * GetCycleTransactionStatus, so that function must exist before the view is created.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.SqlViews
{
    public static class CycleTransactionStatusView
    {

        public const string ViewName = "CycleTransaction_Status";

        public const string CreateView = @"
CREATE OR REPLACE VIEW CycleTransaction_Status
                AS
                    SELECT  ID, MasterDatumID, StartDate, EndDate, IsCompleted, GetCycleTransactionStatus(ID) AS StatusID
                    FROM CycleTransaction;
        ";
    }
}

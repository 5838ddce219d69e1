/*
 * Holds the name and creation SQL of a view over CycleTransactionSchema. The view adds a StatusID
 * column computed per row by the database function GetCycleTransactionSchemaStatus.
 */
namespace EVBERO.CommissionEngine.Core.Persistence.SqlViews
{
    public class CycleTransactionSchemaStatusView
    {
        public const string ViewName = "CycleTransaction_Schema_Status";

        /// <summary>
        /// CREATE OR REPLACE lets this run again over an existing view. The function must already
        /// exist in the database, and the view name here must match ViewName.
        /// </summary>
        public const string CreateView = @"
                CREATE OR REPLACE VIEW CycleTransaction_Schema_Status
                AS
                SELECT ID, SchemaID, NumberOfElements, Total, CycleTransactionID, GetCycleTransactionSchemaStatus(CycleTransactionID, SchemaID) AS StatusID
                FROM CycleTransactionSchema;
        ";
    }
}

/*
 * Status enums of the services' reports (EVBERO.Utilities.Common.Enums).
 * GeneralStatusEnum.Approved is the id of the "Approved" Status row (Common.DataContract.StatusEnum.Approved);
 * SchemaIssueStatusEnum.Issued is the schema id that the yearly earnings report reads.
 */
namespace EVBERO.Utilities.Common.Enums
{
    public enum GeneralStatusEnum
    {
        Approved = 7
    }

    public enum SchemaIssueStatusEnum
    {
        Issued = 1
    }
}

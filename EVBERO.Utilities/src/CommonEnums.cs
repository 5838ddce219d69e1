/*
 * Status enums of the services' reports (EVBERO.Utilities.Common.Enums).
 * GeneralStatusEnum.Approved is the id of the "Approved" Status row (Common.DataContract.StatusEnum.Approved).
 */
namespace EVBERO.Utilities.Common.Enums
{
    public enum GeneralStatusEnum
    {
        Approved = 7
    }
}

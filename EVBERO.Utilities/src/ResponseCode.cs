/*
 * Service results numbered from zero, so failed conversions to this type yield success; EnumMember
 * marks each member for data contract serialization.
 */
using System.Runtime.Serialization;

namespace EVBERO.Utilities; 
public enum ResponseCode {
    [EnumMember]
    success = 0,
    [EnumMember]
    noAccess = 1,
    [EnumMember]
    actionIdToOld = 2,
    [EnumMember]
    actionIdNotFound = 3,
    [EnumMember]
    customerNrNotFound = 4,
    [EnumMember]
    userIdNotSend = 5,
    [EnumMember]
    appErr = 6,
    [EnumMember]
    hideErr = 7,
    [EnumMember]
    internalErr = 8,
    [EnumMember]
    formFieldMatching = 9,
    [EnumMember]
    formFieldValue = 10
}

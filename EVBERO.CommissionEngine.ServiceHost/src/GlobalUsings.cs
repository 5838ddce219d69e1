// The controllers' [ApiVersion] attribute comes from Asp.Versioning.
global using Asp.Versioning;
// The capture controller's CommissionType is the contracts' ActivityTypeEnums (same members, the CommissionInfoTypes ids).
global using CommissionType = EVBERO.CommissionEngine.Common.DataContract.ActivityTypeEnums;

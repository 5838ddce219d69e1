/*
 * Defines a plain data holder with a single public read-write string property and no methods,
 * validation or constructor logic, so callers set its value directly through the property.
 */
using EVBERO.CommissionEngine.Administration.Web.Models;
using EVBERO.CommissionEngine.Administration.Web.Models.View;
using EVBERO.CommissionEngine.BusinessEntities.Dynamic.Base.Structure;
using EVBERO.CommissionEngine.BusinessEntities.Dynamic.Base.StructureType;
using EVBERO.CommissionEngine.CacheService.Interface;
using EVBERO.CommissionEngine.Common.Constant;
using EVBERO.CommissionEngine.Common.Extensions;
using EVBERO.CommissionEngine.Common.Helper;
using EVBERO.CommissionEngine.QueueService.Interface;
using EVBERO.Utilities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using static EVBERO.CommissionEngine.Common.Constant.CommonEnum;
using EVBERO.CommissionEngine.Common.Preconfigured.Defaults;
using Newtonsoft.Json;
using EVBERO.CommissionEngine.EntityBase.Entity;
using Microsoft.AspNetCore.Authorization;
using Session = EVBERO.CommissionEngine.Administration.Web.Sessions.Session;
using EVBERO.DataAccess.SqlClient.Interface;
using EVBERO.CommissionEngine.Common.DataContract.Structure;


namespace EVBERO.CommissionEngine.Administration.Web.Controllers
{
    /// <summary>
    /// Has only the implicit parameterless constructor, so a new instance starts with its property
    /// unset; nothing here checks or normalises the value.
    /// </summary>
    public class HierarchyTypesRequest
    {
        /// <summary>
        /// Auto-implemented property with no default assigned, so it stays null until a caller sets
        /// it; empty strings are kept as given.
        /// </summary>
        public string A { get; set; }

    }
}

/*
 * Holds one row of cross-selling mapping data as plain settable properties, which the controller
 * serializes with Json.NET. It is nested in CommonViewModel and must be referenced as
 * CommonViewModel.CrossSellingMappingViewModel.
 */
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Administration.Web.Models
{
    public class CommonViewModel
    {
        public class CrossSellingMappingViewModel
        {
            public int Id { get; set; }
            public int RetailerToClass { get; set; }
            public int RetailerToClassId { get; set; }
            public int ActivatorClassIdField { get; set; }
            public int IdField { get; set; }
            public bool IsIncludedField { get; set; }
            public bool IsIncluded { get; set; }
            public string RetailerToClassField { get; set; }
            public int RetailerToClassIdField { get; set; }
        }
    }
}

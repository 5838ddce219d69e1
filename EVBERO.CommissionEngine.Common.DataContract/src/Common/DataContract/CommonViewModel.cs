/*
 * Container for view models. Its nested CrossSellingMappingViewModel has the same members as
 * CrossSellingMapping and is reached as CommonViewModel.CrossSellingMappingViewModel. A change to
 * either class does not carry over to the other.
 */
using EVBERO.CommissionEngine.Common.DataContract;

namespace EVBERO.CommissionEngine.Common.DataContract
{
    public class CommonViewModel
    {
        public CommonViewModel()
        {

        }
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

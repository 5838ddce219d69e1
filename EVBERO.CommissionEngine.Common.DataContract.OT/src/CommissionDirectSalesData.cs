/*
 * Carries direct sales figures on top of BaseCommissionData: a schema name, a performance
 * percentage, a count of passed schemas and a commission percentage of plan price. All four are
 * marked with ConditionFieldAttribute.
 */
using System.Runtime.Serialization;

namespace EVBERO.CommissionEngine.Common.DataContract.OT
{
    public class CommissionDirectSalesData : BaseCommissionData
    {

        [DataMember]

        [ConditionFieldAttribute]
        public string SchemaName { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        public double PerformancePercentage { get; set; }

        [DataMember]
        [ConditionFieldAttribute]
        public int NumberOfPassedSchemas { get; set; }

        [ConditionFieldAttribute]
        public double CommissionPercentagefromPlanPrice { get; set; }
      
    }
}

/*
 * Pairs one commission cycle with its schema models; CycleModel adds no public members to
 * CommissionCycleView.
 */
using System.Collections.Generic;

namespace EVBERO.CommissionEngine.Common.DataContract
{
        public class CycleModel : CommissionCycleView
        {
            private string executionTimeString;
        }

        public class CycleSchemaModel
        {
            public CycleModel cycleModel { get; set; }
            public List<SchemaModel> schemaModels { get; set; }
        }
}

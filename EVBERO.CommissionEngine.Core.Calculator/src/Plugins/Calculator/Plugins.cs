// The calculator plug-ins that the seeded SchemaCalculationSpecification rows 3–8 name (ClassName), loaded by
// CommissionSchemaHandlerFactory through SchemaHandlerCustomManager.GetCustomHandlerPlugin; HistorySchemaHandler.cs does the work.
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain.Data;
using DomainSchema = EVBERO.CommissionEngine.Core.Domain.Schema;

namespace EVBERO.CommissionEngine.Plugins.Calculator.PaymentSchemaHandler
{
    /// <summary>Row 3, Payment History (instant).</summary>
    public class Plugin : InstantHistorySchemaHandler<PaymentHistory, CommissionPaymentHistoryData>
    {
        /// <summary>
        /// Hands the schema through unchanged, together with the code string "PHC" and the ToData
        /// method group, which the compiler binds to the overload that fits the base's converter
        /// parameter for PaymentHistory and CommissionPaymentHistoryData.
        /// </summary>
        public Plugin(DomainSchema objSchema) : base(objSchema, "PHC", HistoryRecords.ToData) { }
    }
}

namespace EVBERO.CommissionEngine.Plugins.Calculator.OrderHistoryCommissionSchemaHandler
{
    /// <summary>Row 4, Order History (instant).</summary>
    public class Plugin : InstantHistorySchemaHandler<OrderHistory, CommissionOrderHistoryData>
    {
        /// <summary>
        /// Same pattern with the order types; the code string and converter match the scheduled
        /// order plug-in below, so the two differ only in base class.
        /// </summary>
        public Plugin(DomainSchema objSchema) : base(objSchema, "OHC", HistoryRecords.ToData) { }
    }
}

namespace EVBERO.CommissionEngine.Plugins.Calculator.UpgradeHistoryCommissionSchemaHandler
{
    /// <summary>Row 5, Upgrade History (instant).</summary>
    public class Plugin : InstantHistorySchemaHandler<UpgradeHistory, CommissionUpgradeHistoryData>
    {
        /// <summary>
        /// Upgrade counterpart of the two above; "UHC" appears again in the scheduled upgrade
        /// plug-in with the same type arguments.
        /// </summary>
        public Plugin(DomainSchema objSchema) : base(objSchema, "UHC", HistoryRecords.ToData) { }
    }
}

namespace EVBERO.CommissionEngine.Plugins.Calculator.ScheduledPaymentSchemaHandler
{
    /// <summary>Row 6, Scheduled Payment History.</summary>
    public class Plugin : ScheduledHistorySchemaHandler<PaymentHistory, CommissionPaymentHistoryData>
    {
        /// <summary>
        /// Takes the same three arguments as the instant payment plug-in; only the
        /// ScheduledHistorySchemaHandler base separates the two.
        /// </summary>
        public Plugin(DomainSchema objSchema) : base(objSchema, "PHC", HistoryRecords.ToData) { }
    }
}

namespace EVBERO.CommissionEngine.Plugins.Calculator.ScheduledOrderSchemaHandler
{
    /// <summary>Row 7, Scheduled Order History.</summary>
    public class Plugin : ScheduledHistorySchemaHandler<OrderHistory, CommissionOrderHistoryData>
    {
        /// <summary>
        /// Scheduled twin of the order plug-in, with identical type arguments, code string and
        /// converter.
        /// </summary>
        public Plugin(DomainSchema objSchema) : base(objSchema, "OHC", HistoryRecords.ToData) { }
    }
}

namespace EVBERO.CommissionEngine.Plugins.Calculator.ScheduledUpgradeSchemaHandler
{
    /// <summary>Row 8, Scheduled Upgrade History.</summary>
    public class Plugin : ScheduledHistorySchemaHandler<UpgradeHistory, CommissionUpgradeHistoryData>
    {
        /// <summary>
        /// Scheduled twin of the upgrade plug-in; as in every plug-in here, the constructor adds
        /// nothing beyond its base call.
        /// </summary>
        public Plugin(DomainSchema objSchema) : base(objSchema, "UHC", HistoryRecords.ToData) { }
    }
}

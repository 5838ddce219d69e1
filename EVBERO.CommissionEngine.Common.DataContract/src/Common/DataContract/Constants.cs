/*
 * Shared string constants: name prefixes with two-letter codes, plus currency and date formats.
 */
namespace EVBERO.CommissionEngine.Common.DataContract
{
    public sealed class Constants
    {
        public const string RechargeNumber = "RechargeNumber_";
        public const string BillPayment = "BillPayment_";
        public const string RechargeNumberCode = "RC";
        public const string BillPaymentCode = "BP";
        /// <summary>
        /// string.Format(CurrencyFormat, 12.5) gives "12.500", always with three decimal places.
        /// </summary>
        public const string CurrencyFormat = "{0:0.000}";
        public const string DateFormat = "yyyy/MM/dd";
    }
}

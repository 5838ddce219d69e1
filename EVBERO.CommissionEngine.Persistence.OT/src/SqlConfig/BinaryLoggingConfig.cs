/*
 * Holds a config name and a MySQL statement enabling log_bin_trust_function_creators server-wide.
 */
namespace EVBERO.CommissionEngine.Persistence.OT.SqlConfig
{
    public static class BinaryLoggingConfig
    {
        public const string ConfigName = "BinaryLogging";
        public const string CreateConfig = "SET GLOBAL log_bin_trust_function_creators = 1;";
    }
}

/*
 * Holds shared names and numeric codes for plugin hosting: result codes, task parameter and status
 * entry names, process step keys, task state numbers, status texts and billing connection setting
 * names. The int error-code fields at the end are set from ResultCode when the class is
 * initialized, giving 500, 601 and 602.
 */
namespace EVBERO.PluginHost.Common.DataContract
{
    public static class Constant
    {

        /// <summary>
        /// Success is 200; the error codes are 500, 601 and 602.
        /// </summary>
        public enum ResultCode
        {
            Success = 200,
            ErrorCode_Unhandled = 500,
            ErrorCode_TaskNotAdded = 601,
            ErrorCode_NoTaskHasbeenSuspended = 602,
        }

        /// <summary>
        /// These are plain static fields rather than const, so callers read the values from this
        /// class at run time instead of compiling them in.
        /// </summary>
        public static string Task_Parameter = "Task_Parameter";
        public static string Plugin_Process_Status = "Plugin_Process_Status";

        public static string Plugin_Process_IsDuplicate = "Plugin_Process_IsDuplicate";
        /// <summary>
        /// The step keys below hold short names without the Plugin_Process_ prefix that the entry
        /// names above carry.
        /// </summary>
        public static string Plugin_Process_Key_ActivationFetch = "ActivationFetch";
        public static string Plugin_Process_Key_ActivationHistory = "ActivationHistory";
        public static string Plugin_Process_Key_TranslateActivations = "TranslateActivations";
        public static string Plugin_Process_Key_CommissionDataMap = "CommissionDataMap";
        public static string Plugin_Process_Key_EventsData = "EventsData";
        public static string Plugin_Process_Key_CommissionDataStore = "CommissionDataStore";
        public static string Plugin_Process_Key_PayoutDataFetch = "PayoutDataFetch";
        public static string Plugin_Process_Key_InsertPayout = "InsertPayout";
        public static string Plugin_Process_Key_ProcessPayment = "ProcessPayment";


        /// <summary>
        /// Task states are numbered 1 to 4 in the order pending, processing, completed, failed.
        /// </summary>
        public static int Task_Process_Status_Pending = 1;
        public static int Task_Process_Status_Processing = 2;
        public static int Task_Process_Status_Completed = 3;
        public static int Task_Process_Status_Faild = 4;

        /// <summary>
        /// These are status texts, separate from the Task_Process_Status numbers above.
        /// </summary>
        public static string Plugin_Process_Status_Success = "Success";
        public static string Plugin_Process_Status_Faild = "Faild";
        public static string Plugin_Process_Status_Faild_Reason = "Plugin_Process_Status_Faild_Reason";

        public static string Plugin_Process_Status_MarkAsComplete = "Plugin_Process_Status_MarkAsComplete";
        public static string Plugin_Process_Status_MarkAsComplete_Reason = "Plugin_Process_Status_MarkAsComplete_Reason";

        public static string Previous_Plugin_Input = "Previous_Plugin_Input";

        /// <summary>
        /// These hold setting names, not the credentials or URL themselves.
        /// </summary>
        public static string Nobill_UserName = "Nobill_UserName";
        public static string Nobill_Password = "Nobill_Password";
        public static string Nobill_URL = "Nobill_URL";
        public static string Nobill_ForceDeleteCustomer = "Nobill_ForceDeleteCustomer";
        public static string Nobill_CustomerIDPrefix = "Nobill_CustomerIDPrefix";


        public static string ConnectionString = "ConnectionString";


        /// <summary>
        /// Int copies of the ResultCode error values for code that works with plain ints; Success
        /// has no such field.
        /// </summary>
        public static int ErrorCode_Unhandled = (int)ResultCode.ErrorCode_Unhandled;
        public static int ErrorCode_TaskNotAdded = (int)ResultCode.ErrorCode_TaskNotAdded;
        public static int ErrorCode_NoTaskHasbeenSuspended = (int)ResultCode.ErrorCode_NoTaskHasbeenSuspended;
    }
}

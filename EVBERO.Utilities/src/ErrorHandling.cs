/*
 * Logs an exception as one multi-line message and, unless told not to, throws the same exception
 * object again.
 */
namespace EVBERO.Utilities
{
    public class ErrorHandling
    {
	    private readonly ILogger Logger;

        public ErrorHandling(ILogger logger)
        {
	        this.Logger = logger;
        }

		/// <summary>
		/// The message starts with Error in and the method name, adds ErrorCode and a Business
		/// Error line for LPBizException, adds DealerCode and Channel only when they are not blank,
		/// and ends with the full exception text under Details.
		/// </summary>
		public void HandleException(string methodName, Exception ex, bool rethrow = true, string dealerCode = "", string channel = "")
        {
	        string logMessage = string.Empty;
            try
            {
	            logMessage = "Error in: " + methodName;

	            if (ex is LPBizException)
	            {
		            var bizEx = (LPBizException)ex;
		            logMessage += $"{Environment.NewLine}ErrorCode: {bizEx.Code}{Environment.NewLine}ErrorType: Business Error";
	            }

	            if (!string.IsNullOrWhiteSpace(dealerCode))
		            logMessage = logMessage + Environment.NewLine + "DealerCode: " + dealerCode;

	            if (!string.IsNullOrWhiteSpace(channel))
		            logMessage = logMessage + Environment.NewLine + "Channel: " + channel;

				logMessage = logMessage + Environment.NewLine + "Details: " + ex.ToString();
                this.Logger.Error(logMessage);
            }
            catch (Exception)
            {
            }

			// The rethrow happens even when building or writing the log failed, because that
			// failure is swallowed above.
			if (rethrow)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }
    }
}

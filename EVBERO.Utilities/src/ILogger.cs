/*
 * Logging contract for messages, errors, and formatted exception details.
 */
using System;

namespace EVBERO.Utilities; 
public interface ILogger {
    void Info(string message);
    void Error(string message);
    void Error(Exception ex);
    string GetExceptionDetails(Exception ex);
}

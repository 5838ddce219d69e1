/*
 * Wraps NLog in two loggers, each holding one static NLog logger named after its class. Logger is
 * an instance implementation of ILogger for info and error messages. LoggerAPI is a static variant
 * whose exception overload also writes out Entity Framework validation failures, one entry per
 * failing entity.
 */
using Newtonsoft.Json;
using NLog;
using System;
using System.Text;
using System.Data.Entity.Validation;  

namespace EVBERO.Utilities
{
    public class Logger : ILogger
    {

        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();  
        
        public void Info(string message)
        {
            try
            {
                _logger.Info(message);
            }
            catch(Exception ex)
            {
                // A failure while writing the info message is logged as an error instead of
                // reaching the caller.
                _logger.Error(ex);
            }

        }
        public void Error(string message)
        {
            _logger.Error(message);
        }

        public void Error(Exception ex)
        {
            _logger.Error(ex, "EXCEPTION OCCURRED");
            // The full exception is logged first, then a second entry holding every message and
            // stack trace in the inner-exception chain.
            _logger.Error(GetExceptionDetails(ex));
        }
        /// <summary>
        /// Each pass inserts at the front, so the innermost exception comes first: for A wrapping B
        /// the text reads B's message, B's stack, A's message, A's stack, with no separators
        /// between them.
        /// </summary>
        public string GetExceptionDetails(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            while (ex != null)
            {
                sb.Insert(0, ex.StackTrace);
                sb.Insert(0, ex.Message);
                ex = ex.InnerException;
            }
            return sb.ToString();
        }
    }

    public class LoggerAPI
    {

        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        public static void Error(string message)
        {
            _logger.Error(message);
        }

        public static void Error(Exception ex)
        {
            _logger.Error(ex, "EXCEPTION OCCURRED");

            if (ex is DbEntityValidationException validationException) //This is for DB entity validation errors. This structure doesnt actually reach inner exception
            {
                // Each entity with validation errors is logged as its own entry, with every
                // property error appended to one line without separators.
                foreach (var eve in validationException.EntityValidationErrors)
                {
                    StringBuilder errorString = new StringBuilder();
                    errorString.Append(string.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:",
                                                     eve.Entry.Entity.GetType().Name, eve.Entry.State));
                    foreach (var ve in eve.ValidationErrors)
                    {
                        errorString.Append(string.Format("- Property: \"{0}\", Error: \"{1}\"",
                                                         ve.PropertyName, ve.ErrorMessage));
                    }
                    _logger.Error(errorString);
                }
            }
        }
    }
}

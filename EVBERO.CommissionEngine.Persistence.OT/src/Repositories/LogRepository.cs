/*
 * Writes application log entries to the Log table and to the InstantCommissionRequestLogs table,
 * and falls back to a daily text file when a database write fails, then to the Windows event log.
 * The database methods build an entity, save it through BaseRepository's Add/AddAsync or straight
 * through the context, and return the new ID or -1. The exception overloads flatten the
 * inner-exception chain into one text and pass it to the plain overloads. Error and InsertIntoLog
 * form the file path: they format the text, make sure today's file exists, wait until it can be
 * opened exclusively, then append. ExecuteStoreProcedure runs a stored procedure into a DataTable,
 * and the reclaim methods build on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;

using Microsoft.EntityFrameworkCore;



using EVBERO.CommissionEngine.Domain.OT;
using EVBERO.CommissionEngine.Persistence.Interfaces.OT;
using EVBERO.CommissionEngine.Common.DataContract;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

using EVBERO.Utilities;



using Microsoft.Extensions.Logging;

namespace EVBERO.CommissionEngine.Persistence.OT.Repositories
{
    public class LogRepository : BaseRepository<Log>, ILogRepository
    {
        #region Public Constructors

        /// <summary>
        /// This is the same context as the base class's _db, kept for direct access to tables other
        /// than Log.
        /// </summary>
        private readonly CommissionContext db;

        public string SourceName { get; set; }


        // Fields

        private string _applicationName;


        // Constructor

        public LogRepository(CommissionContext Db, ILogger<LogRepository> log, string applicationName) : base(Db, log)
        {
            this.db = Db;

            // _applicationName is the prefix of the daily log file name. It is also the event-log
            // source used when writing the file fails.
            this._applicationName = applicationName;
        }
        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Saves a Log row through AddAsync, which commits at once, and returns its generated ID.
        /// On any failure the exception is written to the file log first, then the entry itself, so
        /// the text survives. The method returns -1 so callers can tell that no row exists.
        /// </summary>
        public async Task<long> LogToDb(string source, LogType type, string description = "", string message = "")
        {
            try
            {
                // message goes into Text and description into Description. The timestamp is local
                // time.
                Log log = new Log
                {
                    DateTime = DateTime.Now,
                    Description = description,
                    Source = source,
                    Text = message,
                    Type = type.ToString()
                };
                log = await AddAsync(log);

                return log.ID;
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // A type-load failure carries one exception per type that could not load. Each
                // message is collected, plus the assembly binding log when the cause is a missing
                // file that has one, with a blank line after each.
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    System.IO.FileNotFoundException exFileNotFound = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                string errorMessage = sb.ToString();
                Error(new Exception(errorMessage));

                // The original entry goes to the file as well, with the same four fields it would
                // have had in the table.
                InsertIntoLog(source, type, description, message);
                return -1;
            }
            catch (Exception e)
            {
                Error(e);

                InsertIntoLog(source, type, description, message);
                return -1;
            }
        }


        /// <summary>
        /// Synchronous counterpart of LogToDb. It uses Add, and so SaveChanges, with the same -1
        /// result and file fallback.
        /// </summary>
        public long LogToDbNONAsync(int? id, string source, LogType type, string description = "", string message = "")
        {
            try
            {
                Log log = new Log
                {
                    DateTime = DateTime.Now,
                    Description = description,
                    Source = source,
                    Text = message,
                    Type = type.ToString()
                };
                // Add saves the context immediately, so the generated ID is available on the next
                // line.
                log = Add(log);

                return log.ID;
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    System.IO.FileNotFoundException exFileNotFound = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                string errorMessage = sb.ToString();
                Error(new Exception(errorMessage));

                InsertIntoLog(source, type, description, message);
                return -1;
            }
            catch (Exception e)
            {
                Error(e);

                InsertIntoLog(source, type, description, message);
                return -1;
            }

        }

        /// <summary>
        /// This function logs to the InstantCommissionRequestLog table in the database
        /// </summary>
        /// <param name="source">The source of the log; use this.GetType() for the repository, and this.GetType().Name for the service</param>
        /// <param name="type">Use LogType enum for the type.
        /// LogType.Error: shall be used for error messages
        /// LogType.Info: shall be used for generic logging.
        /// LogType.Warning: shall be used for warning messages.
        /// LogType.SendEmail: shall be used for email messages that shall be sent.
        /// LogType.Call999: shall be used for call 999 messages that shall be sent.
        /// LogType.Success: shall be used for messages saying that an operation has been handled successfully.
        /// </param>
        /// <param name="instantCommissionRequestID">the ID of the instant commission request</param>
        /// <param name="commissionDataID">the ID of the commission data</param>
        /// <param name="message">the log message; try to make the message as detailed as possible by forming a meaningful message</param>
        /// <returns></returns>
        public long LogToDb(string source, LogType type, long instantCommissionRequestID, long commissionDataID, string message = "")
        {
            // Writes through the context to InstantCommissionRequestLogs, not to the Log set this
            // repository is typed for. source lands in Text and message in Description.
            try
            {
                InstantCommissionRequestLog instantCommissionRequestLog = new InstantCommissionRequestLog
                {
                    Text = source,
                    CreationDate = DateTime.Now,
                    Description = message,
                    Type = type.ToString(),
                    InstantCommissionRequestID = instantCommissionRequestID,
                    MasterDatumID = commissionDataID
                };
                db.InstantCommissionRequestLogs.Add(instantCommissionRequestLog);
                db.SaveChanges();
                return instantCommissionRequestLog.ID;
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    System.IO.FileNotFoundException exFileNotFound = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                string errorMessage = sb.ToString();
                Error(new Exception(errorMessage));

                // In the file fallback, the request ID fills the description slot, since this
                // table has no separate description argument.
                InsertIntoLog(source, type, instantCommissionRequestID.ToString(), message);
                return -1;
            }
            catch (Exception e)
            {
                Error(e);

                InsertIntoLog(source, type, instantCommissionRequestID.ToString(), message);
                return -1;
            }
        }



        /// <summary>
        /// This function logs an exception to the InstantCommissionRequestLog table in the database
        /// </summary>
        /// <param name="source">The source of the log; use this.GetType() for the repository, and this.GetType().Name for the service</param>
        /// <param name="instantCommissionRequestID">the ID of the instant commission request</param>
        /// <param name="commissionDataID">the ID of the commission data</param>
        /// <param name="exception">the exception to be logged</param>
        /// <returns></returns>
        public async Task<long> LogToDb(string source, long instantCommissionRequestID, long commissionDataID, Exception exception)
        {
            try
            {
                // Flattens the exception chain. The outer Message is appended to the source text,
                // and details hold exception.ToString() followed by each inner exception's
                // ToString, each one preceded by a dash rule and "Inner exception:". A null
                // exception gives an empty message and empty details.
                StringBuilder details = new StringBuilder("");
                string message = exception != null ? exception.Message : "";
                if (exception != null)
                {
                    details.Append(exception.ToString());
                    exception = exception.InnerException;
                }
                while (exception != null)
                {
                    details.AppendLine("-----------------------------------------------");
                    details.AppendLine("Inner exception:");
                    details.Append(exception.ToString());
                    exception = exception.InnerException;
                }

                // This is the only await in the method. The database write after it is the
                // blocking overload.
                await LongRunningOperationAsync();
                // Resolves to the synchronous long-ID overload. Source and message are joined with
                // two spaces, e.g. "Svc  Timeout".
                return LogToDb(source + "  " + message, LogType.Error, instantCommissionRequestID, commissionDataID, details.ToString());
            }
            catch (Exception e)
            {
                Error(e);

                return -1;
            }
        }


        /// <summary>
        /// Only awaits a one-millisecond delay and does no other work.
        /// </summary>
        public async Task LongRunningOperationAsync()
        {
            await Task.Delay(1);
        }

        public async Task<long> LogToDb(string source, Exception exception)
        {
            try
            {
                // Same chain flattening as the overload above, but the result is a Log row:
                // details go into Description and the outer message into Text.
                StringBuilder details = new StringBuilder("");
                string message = exception != null ? exception.Message : "";
                if (exception != null)
                {
                    details.Append(exception.ToString());
                    exception = exception.InnerException;
                }
                while (exception != null)
                {
                    details.AppendLine("-----------------------------------------------");
                    details.AppendLine("Inner exception:");
                    details.Append(exception.ToString());
                    exception = exception.InnerException;
                }

                return await LogToDb(source, LogType.Error, details.ToString(), message);
            }
            catch (Exception e)
            {
                Error(e);
                return -1;
            }
        }

        #endregion Public Methods

        #region Logging in files methods

        /// <summary>
        /// This logs an exception to the log file (not in the database)
        /// </summary>
        /// <param name="exception">the exception to be logged</param>
        public void Error(Exception exception)
        {
            // exception must not be null, since its Message is read first. The text holds the
            // outer message, then each exception in the chain with its own timestamp and an
            // inner-exception marker, then the outer stack trace and a separator line. With one
            // inner exception, for example, the text has two timestamped blocks.
            StringBuilder sb = new StringBuilder();
            sb.Append(exception.Message);
            sb.Append(Environment.NewLine);
            Exception x = exception;
            while (x != null)
            {
                sb.Append(DateTime.Now.ToString() + " : ");
                sb.Append(x.ToString());
                sb.Append(Environment.NewLine);
                sb.Append("           ## Inner Exception ##       ");
                x = x.InnerException;
            }


            sb.Append(Environment.NewLine);
            sb.Append("           ##    StackTrace   ##       ");
            sb.Append(Environment.NewLine);
            sb.Append(exception.StackTrace);
            sb.Append("\r\n==============================================================\r\n");
            // File and event-log failures are handled inside InsertIntoLog, so the write itself
            // does not throw out of Error.
            InsertIntoLog(sb.ToString());

        }

        /// <summary>
        /// This writes to the log file (not in the database).
        /// </summary>
        /// <param name="logMessage">text of the log</param>
        public void InsertIntoLog(string logMessage)
        {
            try
            {
                // FileExists creates the file when it is missing and returns true in both cases,
                // so this branch always runs unless creation throws.
                if (FileExists())
                {
                    // Each entry starts with the local time and a pipe, and gets no trailing
                    // newline.
                    string logEntry = DateTime.Now.ToString() + " | " + logMessage;
                    FileStream outFile;
                    // Loops until the file opens with FileShare.None, which succeeds only while no
                    // other handle holds it. The loop has no wait between attempts.
                    while (FileInUse(GetTodayFileName(), out outFile))
                    {

                    }
                    // outFile is non-null here, because FileInUse returns false only after a
                    // successful open. It must be closed before AppendAllText can open the file
                    // again.
                    outFile.Close();
                    // The file name is relative, so it resolves against the process's current
                    // working directory.
                    System.IO.File.AppendAllText(GetTodayFileName(), logEntry);
                }
            }
            catch (Exception e)
            {

                // Any failure above falls back to the Windows event log, using _applicationName as
                // the source. If that also throws, the message is dropped without a trace.
                try
                {
                    System.Diagnostics.EventLog.WriteEntry(_applicationName, logMessage);
                }
                catch (Exception ee)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// This writes to the log file (not in the database).
        /// </summary>
        /// <param name="source">The source of the log; use this.GetType() for the repository, and this.GetType().Name for the service</param>
        /// <param name="type">Use LogType enum for the type.
        /// LogType.Error: shall be used for error messages
        /// LogType.Info: shall be used for generic logging.
        /// LogType.Warning: shall be used for warning messages.
        /// LogType.SendEmail: shall be used for email messages that shall be sent.
        /// LogType.Call999: shall be used for call 999 messages that shall be sent.
        /// LogType.Success: shall be used for messages saying that an operation has been handled successfully.
        /// </param>
        /// <param name="description">description of log</param>
        /// <param name="message">log message</param>
        public void InsertIntoLog(string source, LogType type, string description = "", string message = "")
        {
            // Writes four labelled lines, for example "source:Svc", "type:Error",
            // "description:...", "message:...", as one file entry.
            StringBuilder sb = new StringBuilder("");
            sb.AppendLine(string.Format("source:{0}", source));
            sb.AppendLine(string.Format("type:{0}", type.ToString()));
            sb.AppendLine(string.Format("description:{0}", description));
            sb.AppendLine(string.Format("message:{0}", message));
            InsertIntoLog(sb.ToString());
        }

        private bool FileExists()
        {
            if (File.Exists(GetTodayFileName()))
            {
                return true;
            }
            // The handle from File.Create is disposed at once; otherwise the exclusive open in
            // FileInUse could never succeed.
            File.Create(GetTodayFileName()).Dispose();
            return true;
        }


        private string GetTodayFileName()
        {
            // The name is the application name followed directly by the day, month and year: "Svc"
            // on the ninth of April gives Svc09-04-<year>.txt.
            return _applicationName + DateTime.Today.ToString("dd-MM-yyyy") + ".txt";
        }

        /// <summary>
        /// Returns false with an open exclusive stream that the caller must close. Returns true
        /// with a null stream when the open fails for any reason, not only because the file is
        /// locked.
        /// </summary>
        private bool FileInUse(string FilePath, out FileStream oFileStream)
        {
            try
            {
                oFileStream = System.IO.File.Open(FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                return false;
            }
            catch
            {
                oFileStream = null;
                return true;
            }
        }

        #endregion

        public DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters)
        {
            DataTable objDataTable = new DataTable();

            try
            {
                // Uses the context's own connection. The cast to SqlCommand throws
                // InvalidCastException unless the provider is SQL Server.
                using (DbCommand cmd = db.Database.GetDbConnection().CreateCommand())
                {
                    cmd.CommandText = storeProcedure;
                    cmd.CommandType = CommandType.StoredProcedure;
                    // The parameters must be SqlParameter objects, because
                    // SqlParameterCollection.AddRange accepts only those.
                    if (parameters != null) cmd.Parameters.AddRange(parameters);

                    using (SqlDataAdapter da = new SqlDataAdapter((SqlCommand)cmd))
                    {
                        // Fill opens the connection if it is closed and closes it afterwards,
                        // returning it to the state it was in.
                        da.Fill(objDataTable);
                        return objDataTable;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is written to the file log and then rethrown, so callers still see
                // the original exception.
                Error(ex);
                throw;
            }
        }

        public virtual int ReclaimInstantCommissionRequestLogss(long? instantCommissionRequestID, long? commissionDataID, long? startLogID)
        {
            // Each nullable ID becomes a SqlParameter value.
            List<SqlParameter> parms = new List<SqlParameter>
            {
                new SqlParameter("InstantCommissionRequestID", instantCommissionRequestID),

                new SqlParameter("commissionDataID", commissionDataID),

                new SqlParameter("startLogID", startLogID)

            };

            var x = ExecuteStoreProcedure("ReclaimInstantCommissionRequestLogs", parms.ToArray());
            // Converts the table with ToList<int> and returns its first value, or 0 when the table
            // is null or the conversion yields nothing.
            return x != null ? x.ToList<int>().FirstOrDefault() : 0;
        }

        /// <summary>
        /// Wrapper that never throws. A failure is written to the file log twice, once as an
        /// exception and once as an entry with the request ID in the description slot, and the
        /// method returns normally.
        /// </summary>
        public void ReclaimInstantCommissionRequestLogs(long instantCommissionRequestID, long commissionDataID, long startLogID)
        {
            try
            {
                ReclaimInstantCommissionRequestLogss(instantCommissionRequestID, commissionDataID, startLogID);
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    System.IO.FileNotFoundException exFileNotFound = exSub as System.IO.FileNotFoundException;
                    if (exFileNotFound != null)
                    {
                        if (!string.IsNullOrEmpty(exFileNotFound.FusionLog))
                        {
                            sb.AppendLine("Fusion Log:");
                            sb.AppendLine(exFileNotFound.FusionLog);
                        }
                    }
                    sb.AppendLine();
                }
                string errorMessage = sb.ToString();
                Error(new Exception(errorMessage));

                InsertIntoLog("ReclaimInstantCommissionRequestLogs", LogType.Error, instantCommissionRequestID.ToString(), ex.Message);
            }
            catch (Exception e)
            {
                Error(e);

                InsertIntoLog("ReclaimInstantCommissionRequestLogs", LogType.Error, instantCommissionRequestID.ToString(), e.Message);

            }
        }
    }
}

/*
 * Records application log entries in the Log and InstantCommissionRequestLog tables, and falls
 * back to a dated text file and then the Windows event log when a database write fails. The public
 * LogToDb overloads build an entity, persist it and return its ID, or -1 on failure. Every failure
 * path runs through Error and InsertIntoLog(string), which share the file naming in
 * GetTodayFileName and the exclusive-open wait in FileInUse. ExecuteStoreProcedure runs a
 * procedure on the context's own connection, and ReclaimInstantCommissionRequestLogs calls it with
 * three IDs.
 */
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces;
using EVBERO.CommissionEngine.Common.DataContract;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EVBERO.Utilities;

namespace EVBERO.CommissionEngine.Core.Persistence.Repositories
{
    public class LogRepository : BaseRepository<Log>, ILogRepository
    {
        /// <summary>
        /// Same context as the base repository; the request-log overload of LogToDb writes through
        /// it directly.
        /// </summary>
        private readonly CommissionContext db;
        /// <summary>
        /// Serves both as the prefix of the daily log file name and as the event log source in
        /// InsertIntoLog.
        /// </summary>
        private string _applicationName;
        public string SourceName { get; set; }
        public LogRepository(CommissionContext Db, ILogger<LogRepository> log, string applicationName) : base(Db, log)
        {
            db = Db;
            _applicationName = applicationName;
        }
        /// <summary>
        /// Saves a row in Log through the base class AddAsync and returns the ID that row then
        /// carries; the LogType enum is stored as its name text. Any exception is written to the
        /// file log twice, once formatted by Error and once as the four fields, and the method then
        /// returns -1, so callers can tell failure from success only by that value.
        /// </summary>
        public async Task<long> LogToDb(string source, LogType type, string description = "", string message = "")
        {
            try
            {
                var log = new Log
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
                // A type-load failure keeps its causes in LoaderExceptions, so each loader message
                // is collected, followed by the fusion log when a missing-file exception carries
                // one, with a blank line after each entry.
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    var exFileNotFound = exSub as System.IO.FileNotFoundException;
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
                // Wrapping the collected text in a new Exception lets Error format it like any
                // other failure; because it was never thrown, its stack trace is null and adds
                // nothing to the entry.
                Error(new Exception(errorMessage));
                InsertIntoLog(source, type, description, message);
            }
            catch (Exception ex)
            {
                Error(ex);
                InsertIntoLog(source, type, description, message);
            }

            return -1;
        }
        
        /// <summary>
        /// Blocking counterpart of the async LogToDb, using the base class Add; the fallback is the
        /// same and -1 again marks failure.
        /// </summary>
        public long LogToDbNONAsync(int? x, string source, LogType type, string description = "", string message = "")
        {
            try
            {
                var log = new Log
                {
                    DateTime = DateTime.Now,
                    Description = description,
                    Source = source,
                    Text = message,
                    Type = type.ToString()
                };

               log = Add(log);

                return log.ID;
            }

            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    var exFileNotFound = exSub as System.IO.FileNotFoundException;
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
            }
            catch (Exception ex)
            {
                Error(ex);
                InsertIntoLog(source, type, description, message);
            }

            return -1;
        }
        /// <summary>
        /// Writes an InstantCommissionRequestLog row directly through the context, with the values
        /// moved between fields: source is stored in Text, message in Description, and
        /// commissionDataID in MasterDatumID.
        /// </summary>
        public long LogToDb(string source, LogType type, long instantCommissionRequestID, long commissionDataID, string message = "")
        {
            try
            {
                var log = new InstantCommissionRequestLog
                {
                    Text = source,
                    CreationDate = DateTime.Now,
                    Description = message,
                    Type = type.ToString(),
                    InstantCommissionRequestID = instantCommissionRequestID,
                    MasterDatumID = commissionDataID
                };
                db.InstantCommissionRequestLogs.Add(log);
                // SaveChanges commits every pending change tracked by this context, not only the
                // new log row, so calling this partway through other repository work on the same
                // context also saves that work.
                db.SaveChanges();
                return log.ID;
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                StringBuilder sb = new StringBuilder();
                foreach (Exception exSub in ex.LoaderExceptions)
                {
                    sb.AppendLine(exSub.Message);
                    var exFileNotFound = exSub as System.IO.FileNotFoundException;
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
                // In the file fallback the request ID fills the description slot, because this
                // overload takes no description.
                InsertIntoLog(source, type, instantCommissionRequestID.ToString(), message);
            }
            catch (Exception ex)
            {
                Error(ex);
                InsertIntoLog(source, type, instantCommissionRequestID.ToString(), message);
            }

            return -1;
        }
        /// <summary>
        /// Flattens an exception chain into text and stores it under a request through the
        /// synchronous overload. The outer message is appended to source after two spaces, and the
        /// full details become the Description; for example, source "Evaluate" with message
        /// "Timeout" gives Text "Evaluate  Timeout". A null exception gives an empty message and
        /// empty details.
        /// </summary>
        public async Task<long> LogToDb(string source, long instantCommissionRequestID
            , long commissionDataID, Exception exception)
        {
            try
            {
                StringBuilder details = new StringBuilder("");
                string message = exception != null ? exception.Message : "";

                if (exception != null)
                {
                    details.Append(exception.ToString());

                    exception = exception.InnerException;
                }

                // Each inner exception follows a dashed separator and an "Inner exception:"
                // heading, from the outermost to the innermost.
                while (exception != null)
                {
                    details.AppendLine("-----------------------------------------------");
                    details.AppendLine("Inner exception:");
                    details.Append(exception.ToString());

                    exception = exception.InnerException;
                }
                // Awaits a one-millisecond delay before the write; the write that follows still
                // runs synchronously.
                await LongRunningOperationAsync();
                // The called overload handles its own failures and returns -1, so the catch below
                // only sees failures that occur while the details are being built.
                return LogToDb(source + "  " + message, LogType.Exception, instantCommissionRequestID, commissionDataID, details.ToString());
            }
            catch (Exception ex)
            {
                Error(ex);
                 return -1;
            }
        }
 
        public async Task LongRunningOperationAsync() 
        { 
            await Task.Delay(1); // Asynchronous
        } 
        /// <summary>
        /// Same chain flattening as above, but for the plain Log table: the details go to the
        /// description, the outermost message goes to Text, and the type is LogType.Exception.
        /// </summary>
        public async Task<long> LogToDb(string source, Exception exception)
        {
            try
            {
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

                return await LogToDb(source, LogType.Exception, details.ToString(), message);
            }
            catch (Exception ex)
            {
                Error(ex);
                return -1;
            }
        }
        /// <summary>
        /// Formats an exception for the file log: the outer message, then for each exception down
        /// the inner chain a timestamp, its full text and an inner-exception marker, then the outer
        /// stack trace and a separator line. The exception must not be null, because its Message is
        /// read first.
        /// </summary>
        public void Error(Exception exception)
        {
            StringBuilder str = new StringBuilder();
            str.Append(exception.Message);
            str.Append(Environment.NewLine);
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                str.Append(DateTime.Now.ToString()+ " : ");
                str.Append(ex.ToString());
                str.Append(Environment.NewLine);
                str.Append("           ## Inner Exception ##       ");
            }
            str.Append(Environment.NewLine);
            str.Append("           ##    StackTrace   ##       ");
            str.Append(Environment.NewLine);
            str.Append(exception.StackTrace);
            str.Append("\r\n==============================================================\r\n");
            InsertIntoLog(str.ToString());
        }
        /// <summary>
        /// Appends one timestamped entry to today's file, creating the file first if needed. If
        /// anything throws, the raw message goes to the event log under the application name; a
        /// failure there is swallowed too, so this method does not throw to its caller.
        /// </summary>
        public void InsertIntoLog(string logMessage)
        {
            try
            {
                if (FileExists())
                {
                    string text = DateTime.Now.ToString() + " | " + logMessage;

                    FileStream OurStream;
                    // Retries until the file opens with no sharing allowed, which succeeds only
                    // when no other handle holds it. The stream from that open is closed at once
                    // so that AppendAllText can open the file itself.
                    while (FileInUse(GetTodayFileName(), out OurStream))
                    { }
                    OurStream.Close();
                    // AppendAllText adds no line break, so entries are separated only by whatever
                    // the message itself ends with.
                    File.AppendAllText(GetTodayFileName(), text);
                }
            }
            catch (Exception)
            {
                try
                {
                    EventLog.WriteEntry(_applicationName, logMessage);
                } catch (Exception) {
                    return;
                }
            }
        }
        /// <summary>
        /// Writes the four values as "name:value" lines, one per value, through the string
        /// overload.
        /// </summary>
        public void InsertIntoLog(string source, LogType type, string description = "", string message = "")
        {
            StringBuilder str = new StringBuilder("");
            str.AppendLine(string.Format("source:{0}", source));
            str.AppendLine(string.Format("type:{0}", type.ToString()));
            str.AppendLine(string.Format("description:{0}", description));
            str.AppendLine(string.Format("message:{0}", message));
            InsertIntoLog(str.ToString());
        }

        /// <summary>
        /// Always returns true: a missing file is created empty, and its stream is disposed
        /// immediately so that later opens are not blocked.
        /// </summary>
        private bool FileExists()
        {
            // Check if file already exists. If not, create it.
            if (File.Exists(GetTodayFileName()))
            {
                return true;
            }
            else
            {
                File.Create(GetTodayFileName()).Dispose();
                return true;
            }
        }

        private string GetTodayFileName()
        {
            // The path is relative to the current directory: the application name, followed
            // directly by the day and month as two digits each, then a four-digit year and ".txt".
            // So day 5 of month 3 gives the name, "05-03-", the year and ".txt", and a new file
            // starts each day.
            return _applicationName + DateTime.Today.ToString("dd-MM-yyyy") + ".txt";
        }
        /// <summary>
        /// Returns true when the exclusive open throws for any reason, not only a sharing conflict.
        /// Otherwise it returns false along with the open stream, which the caller must close.
        /// </summary>
        private bool FileInUse(string FilePath, out FileStream oFileStream)
        {
            try
            {
                oFileStream = File.Open(FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);

                return false;
            }
            catch
            {
                oFileStream = null;
                return true;
            }
        }

        /// <summary>
        /// Runs a stored procedure on the connection the EF context manages and loads its result
        /// set into a DataTable. Every element of parameters must be a DbParameter; its name and
        /// value are copied into a provider parameter, with null values sent as DBNull. On any
        /// failure the error goes to the file log and the table is returned as it stands.
        /// </summary>
        public DataTable ExecuteStoreProcedure(string storeProcedure, params object[] parameters)
        {
            var dataTable = new DataTable();
            try
            {
                using (var command = db.Database.GetDbConnection().CreateCommand())
                {
                    command.CommandText = storeProcedure;
                    command.CommandType = CommandType.StoredProcedure;
                    if(parameters != null)
                        foreach (DbParameter parameter in parameters)
                        {
                            var providerParameter = command.CreateParameter();
                            providerParameter.ParameterName = parameter.ParameterName;
                            providerParameter.Value = parameter.Value ?? DBNull.Value;
                            command.Parameters.Add(providerParameter);
                        }
                    // OpenConnection opens the context's connection when needed, so the command
                    // created from that same connection can run.
                    db.Database.OpenConnection();
                    using (var reader = command.ExecuteReader())
                    {
                        dataTable.Load(reader);
                        return dataTable;
                    }
                }

            }
            catch (Exception ex)
            {
                Error(ex);
                return dataTable;
            }
        }


        /// <summary>
        /// Wraps the three nullable IDs in SqlParameter objects, which derive from DbParameter and
        /// so pass the executor's cast. Returns the first int that ToList&lt;int&gt; yields from
        /// the result table, or 0 when it yields none.
        /// </summary>
        public virtual int ReclaimInstantCommissionRequestLogss(long? instantCommissionRequestID, long? commissionDataID, long? startLogID)
        {
            var parameters = new List<SqlParameter>
                {
                new SqlParameter("InstantCommissionRequestID", instantCommissionRequestID),
                new SqlParameter("commissionDataID", commissionDataID),
                new SqlParameter("startLogID", startLogID)
                };

            var resultTable = ExecuteStoreProcedure("ReclaimInstantCommissionRequestLogs", parameters.ToArray());
            return resultTable == null ? 0 : resultTable.ToList<int>().FirstOrDefault();
        }
        /// <summary>
        /// Runs the reclaim and writes any failure to the file log. ExecuteStoreProcedure already
        /// logs and swallows its own execution errors, so these handlers only catch what escapes
        /// it, such as failures while building parameters or converting the result.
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
                    var exFileNotFound = exSub as System.IO.FileNotFoundException;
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
                InsertIntoLog("ReclaimInstantCommissionRequestLogs", LogType.Exception, instantCommissionRequestID.ToString(), ex.Message);
            }
            catch (Exception ex)
            {
                Error(ex);
                InsertIntoLog("ReclaimInstantCommissionRequestLogs", LogType.Exception, instantCommissionRequestID.ToString(), ex.Message);
            }
        }
    }
}

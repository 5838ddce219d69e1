/*
 * Configures and starts the administration API host. Services are registered first: controllers,
 * Swagger with the api-key scheme, transient persistence services, Hangfire backed by SQL Server,
 * and CORS. The shared database connection is initiated before the host is built. After building,
 * the pipeline applies HTTPS redirection, CORS and authorization before mapping controllers,
 * exposes the Hangfire dashboard and re-registers the daily recurring job. It then sets the
 * Serilog logger and blocks in Run. The same CommissionEngineConnectionString environment variable
 * feeds Hangfire's global storage, its DI storage and the connection service.
 */
using EVBERO.CommissionEngine;
using CommissionPortal.Services.BackgroundJobs;
using Hangfire;
using Hangfire.SqlServer;
using EVBERO.CommissionEngine.AdministrationAPIs.Middleware;
using EVBERO.CommissionEngine.Administration.Utilities;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Common;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.base_information;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Commissions;
using EVBERO.CommissionEngine.Core.Persistence.Interfaces.Identity;
using EVBERO.CommissionEngine.Core.Persistence.Services.Common;
using EVBERO.CommissionEngine.Core.Persistence.Services.base_information;
using EVBERO.CommissionEngine.Core.Persistence.Services.Commissions;
using EVBERO.CommissionEngine.Core.Persistence.Services.Identity;
using Serilog;

var builder = WebApplication.CreateBuilder(args);


// Add services to the container.
builder.Services.AddControllers();

builder.Services.AddHttpContextAccessor();

// Learn more about configuring Swagger/OpenAPI at https://aka.ms/aspnetcore/swashbuckle
builder.Services.AddCustomSwagger();



builder.Services.AddTransient<ICommonService, CommonService>();
builder.Services.AddTransient<ICommissionsService, CommissionsService>();
builder.Services.AddTransient<IIdentityService, IdentityService>();




#region Hangfire
// Sets JobStorage.Current right away; the static RecurringJob calls below read it, and they run
// before the hosted Hangfire server starts with app.Run.
GlobalConfiguration.Configuration.UseSqlServerStorage(Environment.GetEnvironmentVariable("CommissionEngineConnectionString") ?? "");
builder.Services.AddHangfire(cfg => cfg
    .SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
    .UseSimpleAssemblyNameTypeSerializer()
    .UseRecommendedSerializerSettings()
    .UseSqlServerStorage(Environment.GetEnvironmentVariable("CommissionEngineConnectionString") ?? "", new SqlServerStorageOptions()
    {
        CommandBatchMaxTimeout = TimeSpan.FromMinutes(5),
        SlidingInvisibilityTimeout = TimeSpan.FromMinutes(5),
        QueuePollInterval = TimeSpan.Zero,
        UseRecommendedIsolationLevel = true,
        DisableGlobalLocks = true // Migration to Schema 7 is required
    }));

// Add the processing server as IHostedService
builder.Services.AddHangfireServer();
#endregion


AddCors(builder);

// initiate db connection
string commissionConnectionstring = Environment.GetEnvironmentVariable("CommissionEngineConnectionString") ?? "";
EVBERO.CommissionEngine.Core.Persistence.DBConnectionService.Instance.InitiateConnection(commissionConnectionstring);


var app = builder.Build();

if (app.Environment.IsDevelopment())
{
    // Configure the HTTP request pipeline.
    if (app.Environment.IsDevelopment())
    {
        app.UseCustomSwagger();
    }
}

app.UseHttpsRedirection();
// The name must equal the policy added in AddCors.
app.UseCors("CorsPolicy");
app.UseAuthorization();

app.MapControllers();

app.UseHangfireDashboard("/hangfire", new DashboardOptions
{
    Authorization = new[] { new HangfireAuthorizationFilter() }
});

// Add recurring jobs
RecurringJob.RemoveIfExists("DailyCommissionPrepare");
// Removing first and then adding means every start registers the job afresh; the cron expression
// fires at 09:45 each day in the server's local time zone.
RecurringJob.AddOrUpdate<CommonJobs>("DailyCommissionPrepare", x => x.DailyCommissionPrepare(), "45 09 * * *", TimeZoneInfo.Local);

// Wait blocks startup until the returned task completes, so a failure there surfaces as an
// exception before the host runs.
SendMail.RecurringJobTriggered().Wait();



// Until this line Serilog's static Log writes to its default silent logger; from here Information
// and above go to a file that rolls over every minute.
Serilog.Log.Logger = new LoggerConfiguration().WriteTo.File("/Users/devuser/Library/Application Support/EVBERO/CommissionEngine/---.txt", Serilog.Events.LogEventLevel.Information, null, null, Serilog.Sinks.File.RollingInterval.Minute).CreateLogger();

app.Run();

void AddCors(WebApplicationBuilder builder)
{
    builder.Services.AddCors(options =>
    {
        options.AddPolicy(name: "CorsPolicy",
        builder =>
        {
            builder.WithOrigins("http://localhost:3478",
                "https://localhost:3478",
                "http://localhost:2024",
                "https://localhost:2024")
            .AllowAnyOrigin()
            .AllowAnyHeader();
        });
    });
}

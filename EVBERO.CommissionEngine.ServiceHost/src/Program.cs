/*
 * Configures and starts the administration API host. Services are registered first: controllers,
 * Swagger with the api-key scheme, the commission services, Hangfire backed by PostgreSQL,
 * and CORS. The persistence services are registered before the host is built. After building,
 * the pipeline applies HTTPS redirection, CORS and authorization before mapping controllers,
 * exposes the Hangfire dashboard and re-registers the daily recurring job. It then sets the
 * Serilog logger and blocks in Run. The same CommissionEngineConnectionString environment variable
 * feeds Hangfire's global storage, its DI storage and the persistence services.
 */
using EVBERO.CommissionEngine;
using CommissionPortal.Services.BackgroundJobs;
using Hangfire;
using Hangfire.PostgreSql;
using EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost.Common;
using EVBERO.CommissionEngine.AdministrationAPIs.Servies.Services.Interface;
using EVBERO.CommissionEngine.AdministrationAPIs.Services.Implementation;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Interface;
using EVBERO.CommissionEngine.BackendAPIs.Servies.Implementation;
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.CommissionEngine.DataManager.HangFire;
using EVBERO.CommissionEngine.ExtentionServices;
using EVBERO.CommissionEngine.ExtentionServices.Services.Interface;
using EVBERO.CommissionEngine.ExtentionServices.Services.Implementation;
using EVBERO.CommissionEngine.BusinessLogic.CalculatorManager;
using SignInStandIn;
using Serilog;

var builder = WebApplication.CreateBuilder(args);


// Add services to the container.
// Tracked entities the services return (cycle-transaction schemas and their transaction) point back at each other.
builder.Services.AddControllersWithViews().AddNewtonsoftJson(o => o.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore);
builder.Services.AddApiVersioning(o => o.AssumeDefaultVersionWhenUnspecified = true).AddMvc().AddApiExplorer(o => o.SubstituteApiVersionInUrl = true);

builder.Services.AddHttpContextAccessor();

// The admin web: cookie sign-in, challenged through the "OpenIdConnect" scheme (a stand-in, see stubs/SignIn),
// and the filter its HomeController applies.
builder.Services.AddAuthentication(o => { o.DefaultScheme = "Cookies"; o.DefaultChallengeScheme = "OpenIdConnect"; })
    .AddCookie("Cookies")
    .AddSignInStandIn("OpenIdConnect", o => o.UserName = Environment.GetEnvironmentVariable("SignInUser"));
builder.Services.AddScoped<CustomAuthorizationFilter>();

// Learn more about configuring Swagger/OpenAPI at https://aka.ms/aspnetcore/swashbuckle
builder.Services.AddCustomSwagger();



builder.Services.AddScoped<ICommissionServiesBackEndAPI, CommissionServiesBackEndAPI>();
builder.Services.AddScoped<IInstantCommissionService, InstantCommissionService>();
builder.Services.AddScoped<ICommissionServices, CommissionServices>();
builder.Services.AddScoped<ICommissionInstantManager, CommissionInstantManager>();
builder.Services.AddTransient<IHangfireTestJobService, HangfireTestJobService>();
builder.Services.AddSingleton<EVBERO.Utilities.ILogger, EVBERO.Utilities.Logger>();
builder.Services.AddAutoMapper(cfg => cfg.AddProfile<MappingProfile>());




// initiate db connection (before Hangfire's storage adds its own schema: EnsureCreated only fills a database without tables)
await builder.Services.AddCommissionEnginePersistenceServicesAsync(bool.TryParse(Environment.GetEnvironmentVariable("EnsureCEDBCreated"), out bool ensureCEDBCreated) && ensureCEDBCreated, builder.Configuration);

#region Hangfire
// Sets JobStorage.Current right away; the static RecurringJob calls below read it, and they run
// before the hosted Hangfire server starts with app.Run.
GlobalConfiguration.Configuration.UsePostgreSqlStorage(o => o.UseNpgsqlConnection(Environment.GetEnvironmentVariable("CommissionEngineConnectionString") ?? ""));
builder.Services.AddHangfire(cfg => cfg
    .SetDataCompatibilityLevel(CompatibilityLevel.Version_170)
    .UseSimpleAssemblyNameTypeSerializer()
    .UseRecommendedSerializerSettings()
    .UsePostgreSqlStorage(o => o.UseNpgsqlConnection(Environment.GetEnvironmentVariable("CommissionEngineConnectionString") ?? ""), new PostgreSqlStorageOptions()
    {
        InvisibilityTimeout = TimeSpan.FromMinutes(5),
        QueuePollInterval = TimeSpan.FromSeconds(1)
    }));

// Add the processing server as IHostedService
builder.Services.AddHangfireServer();
#endregion


AddCors(builder);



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
app.UseStaticFiles();
// The name must equal the policy added in AddCors.
app.UseCors("CorsPolicy");
app.UseAuthentication();
app.UseAuthorization();

app.MapControllers();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.UseHangfireDashboard("/hangfire", new DashboardOptions
{
    Authorization = new[] { new DashboardAuthorization(new[] { new HangfireUserCredentials { Username = Environment.GetEnvironmentVariable("HangfireUser"), Password = Environment.GetEnvironmentVariable("HangfirePassword") ?? "" } }) }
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
Serilog.Log.Logger = new LoggerConfiguration().WriteTo.File(Environment.GetEnvironmentVariable("LogFilePath") ?? "logs/commission-engine-.txt", Serilog.Events.LogEventLevel.Information, rollingInterval: Serilog.RollingInterval.Minute).CreateLogger();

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
            .AllowAnyHeader();
        });
    });
}

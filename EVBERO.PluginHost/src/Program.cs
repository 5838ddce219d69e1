// The plug-in host's start: creates its database from the model with the seed rows, takes tasks at
// POST Task/Run and runs the stored pending tasks at an interval.
using EVBERO.CommissionEngine.Core.Persistence;
using EVBERO.PluginHost.Core.Persistence;
using EVBERO.PluginHost.Logic.OT.Manager;

using LPTask = EVBERO.PluginHost.Core.Domain.Models.Task;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });

// The persistence code and the plug-in loader read these from the environment; appsettings.json holds the defaults.
foreach (var setting in new[] { "PluginHostConnectionString", "CommissionEngineConnectionString", "EnableMysql", "EnablePostgreSQL", "DBServerVersion", "AuditDisabled", "Prefix" })
{
    Environment.SetEnvironmentVariable(setting, builder.Configuration[setting]);
}

await builder.Services.AddPluginHostPersistenceServicesAsync();
// The commission database's IUnitOfWork, which plug-ins such as the payout data fetch take in their constructor.
await builder.Services.AddCommissionEnginePersistenceServicesAsync();
builder.Services.AddAutoMapper(cfg => { });
builder.Services.AddScoped<ITaskManger, TaskManger>();
builder.Services.AddScoped<IPluginManager, PluginManager>();
builder.Services.AddScoped<IPluginLoaderManager, PluginLoaderManager>();
builder.Services.AddScoped<IProcessAdapterManager, ProcessAdapterManager>();
builder.Services.AddScoped<ITaskProcessManager, TaskProcessManager>();
builder.Services.AddScoped<MainProcesser>();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    scope.ServiceProvider.GetRequiredService<PluginHostContext>().Database.EnsureCreated();
}

app.MapPost("/Task/Run", (List<LPTask> tasks, ITaskProcessManager taskProcessManager) => taskProcessManager.Run(tasks));

var interval = TimeSpan.FromSeconds(app.Configuration.GetValue("TaskRunIntervalSeconds", 30));
var stopping = app.Lifetime.ApplicationStopping;
_ = Task.Run(async () =>
{
    while (!stopping.IsCancellationRequested)
    {
        using (var scope = app.Services.CreateScope())
        {
            try
            {
                await scope.ServiceProvider.GetRequiredService<MainProcesser>().Run();
            }
            catch (Exception ex)
            {
                app.Logger.LogError(ex, "Running the pending tasks failed");
            }
        }
        await Task.Delay(interval, stopping).ContinueWith(_ => { });
    }
});

app.Run();

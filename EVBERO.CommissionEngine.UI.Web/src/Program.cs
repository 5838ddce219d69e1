// Start of the dealer commission portal: MVC with views and Newtonsoft JSON (the pages read PascalCase
// names), the session BaseController keeps the user and the export file name in, static files and the
// default route. The controllers read their settings from environment variables, so the settings of
// appsettings.json (or of the environment) are handed on there.
using EVBERO.CommissionEngine.UI.Web.Models;
using Newtonsoft.Json.Serialization;

var builder = WebApplication.CreateBuilder(args);
foreach (var key in new[] { "BackendAPIs_ServiceHost_URL", "ApiKey", "PostpaidSchemaIDs", "TrapStatuses", "ExportTempFolder" })
    Environment.SetEnvironmentVariable(key, builder.Configuration[key]);
Directory.CreateDirectory(builder.Configuration["ExportTempFolder"]);

builder.Services.AddControllersWithViews()
    .AddNewtonsoftJson(o => o.SerializerSettings.ContractResolver = new DefaultContractResolver())
    .AddRazorOptions(o =>
    {
        o.ViewLocationFormats.Add("/src/Views/{1}/{0}.cshtml");
        o.ViewLocationFormats.Add("/src/Views/Shared/{0}.cshtml");
    });
builder.Services.AddDistributedMemoryCache();
builder.Services.AddSession();
builder.Services.Configure<BackendAppSettings>(o => o.BaseURL = builder.Configuration["BackendAPIs_ServiceHost_URL"]);

var app = builder.Build();
app.UseStaticFiles();
app.UseRouting();
app.UseSession();
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
app.Run();

public partial class Program { }

using System.Collections.Concurrent;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace EVBERO.Portal.Tests;

/// <summary>A request the fake backend received.</summary>
public record BackendCall(string Method, string Action, string Query, string Body);

/// <summary>
/// The backend API as the portal sees it: api/v1/CommissionBackEnd/{action} on a port of this machine,
/// checking the api-key header and answering each action with the JSON the test sets.
/// </summary>
public sealed class FakeBackend : IAsyncDisposable
{
    public const string ApiKey = "portal-test-key";
    public readonly ConcurrentQueue<BackendCall> Calls = new();
    public readonly ConcurrentDictionary<string, string> Answers = new();
    private readonly WebApplication app;

    public FakeBackend(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        app = builder.Build();
        app.Map("/api/v1/CommissionBackEnd/{action}", async (HttpContext context, string action) =>
        {
            var body = await new StreamReader(context.Request.Body).ReadToEndAsync();
            Calls.Enqueue(new BackendCall(context.Request.Method, action, context.Request.QueryString.Value, body));
            if (context.Request.Headers["api-key"] != ApiKey) { context.Response.StatusCode = 401; return; }
            if (!Answers.TryGetValue(action, out var answer)) { context.Response.StatusCode = 404; return; }
            // The real host answers GetCommissionSummary with Ok(string): the JSON text as text/plain.
            context.Response.ContentType = action == "GetCommissionSummary" ? "text/plain" : "application/json";
            await context.Response.WriteAsync(answer);
        });
        app.StartAsync().GetAwaiter().GetResult();
    }

    public BackendCall Last(string action) => Calls.Last(c => c.Action == action);

    public async ValueTask DisposeAsync() => await app.DisposeAsync();
}

// Starts the SMTP stand-in: dotnet SmtpStandIn.dll [port] [folder]
// (defaults: env SMTP_STANDIN_PORT or 2525, env SMTP_STANDIN_DIR or ./mail).
var port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SMTP_STANDIN_PORT") ?? "2525");
var folder = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SMTP_STANDIN_DIR") ?? "mail";
using var cancel = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; cancel.Cancel(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => cancel.Cancel();
Console.WriteLine($"SMTP stand-in listening on 127.0.0.1:{port}, writing messages to {Path.GetFullPath(folder)}");
await new SmtpStandIn.SmtpServer(port, folder).RunAsync(cancel.Token);

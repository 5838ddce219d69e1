// Stand-in for an SMTP server (not the real mail relay): it accepts plain SMTP sessions
// (HELO/EHLO, MAIL, RCPT, DATA, RSET, NOOP, QUIT) and writes each accepted message, with its
// envelope, to a file <folder>/<time>-<id>.eml. It delivers nothing further.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SmtpStandIn
{
    /// <summary>
    /// Accepts SMTP sessions on the loopback address only, handling each connection on its own
    /// background task, and delivers nothing onward. Each DATA body is written with its envelope
    /// sender and recipients, as X-Envelope headers, to a new .eml file named from the local time
    /// and a GUID. MAIL clears the recipients, RCPT needs MAIL first and DATA needs a recipient.
    /// Cancelling the token stops the listener, which ends the accept loop.
    /// </summary>
    public class SmtpServer
    {
        private readonly TcpListener _listener;
        private readonly string _folder;

        public SmtpServer(int port, string folder)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        public async Task RunAsync(CancellationToken cancel)
        {
            _listener.Start();
            using var stop = cancel.Register(() => _listener.Stop());
            while (!cancel.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(cancel); }
                catch (Exception) when (cancel.IsCancellationRequested) { break; }
                _ = Task.Run(() => HandleAsync(client));
            }
        }

        private async Task HandleAsync(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                string from = null;
                var to = new List<string>();
                await writer.WriteLineAsync("220 localhost SMTP stand-in ready");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (verb)
                    {
                        case "HELO":
                        case "EHLO":
                            await writer.WriteLineAsync("250 localhost");
                            break;
                        case "MAIL":
                            from = Address(line);
                            to.Clear();
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "RCPT":
                            if (from == null) { await writer.WriteLineAsync("503 MAIL first"); break; }
                            to.Add(Address(line));
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "DATA":
                            if (to.Count == 0) { await writer.WriteLineAsync("503 RCPT first"); break; }
                            await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            string file = Path.Combine(_folder, $"{DateTime.Now:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml");
                            await File.WriteAllTextAsync(file, $"X-Envelope-From: {from}\r\nX-Envelope-To: {string.Join(", ", to)}\r\n{data}");
                            from = null;
                            to.Clear();
                            await writer.WriteLineAsync("250 OK message stored");
                            break;
                        case "RSET":
                            from = null;
                            to.Clear();
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "NOOP":
                            await writer.WriteLineAsync("250 OK");
                            break;
                        case "QUIT":
                            await writer.WriteLineAsync("221 Bye");
                            return;
                        default:
                            await writer.WriteLineAsync("502 Command not implemented");
                            break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            int colon = line.IndexOf(':');
            return (colon < 0 ? "" : line.Substring(colon + 1)).Trim().Trim('<', '>').Split('>')[0];
        }
    }
}

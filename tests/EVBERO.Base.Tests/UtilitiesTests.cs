/*
 * Pins three utilities the services share. DataTable.ToList<T> maps columns to properties, and the
 * test checks that empty cells leave a property's default alone. Convert parses dates day first
 * and turns an unreadable date into DateUtils.MinDate with valid set to false. RESTAPIWrapper.Call
 * is run against a local HttpListener that echoes each request back as JSON, so the test can check
 * the verb, path, query, body and headers it sent.
 */
using System.Data;
using System.Net;
using System.Net.Sockets;
using EVBERO.Utilities;
using Xunit;

namespace EVBERO.Base.Tests
{
    public class UtilitiesTests
    {
        /// <summary>
        /// The numeric values matter: ToList gets an int column and must map 2 to Second.
        /// </summary>
        public enum Kind { None = 0, First = 1, Second = 2 }

        public class Row
        {
            public string Name { get; set; }
            public bool Active { get; set; }
            public Kind Kind { get; set; }
            /// <summary>
            /// The default "kept" shows whether ToList overwrote the property from an empty cell.
            /// </summary>
            public string Missing { get; set; } = "kept";
        }

        // The calculator maps its query results into fact objects through ToList<T>.
        [Fact]
        public void ToList_maps_columns_by_name_case_insensitively_and_skips_empty_cells()
        {
            var table = new DataTable();
            // The column names differ in case from the properties (NAME, active), so the mapping
            // must match names case-insensitively.
            table.Columns.Add("NAME", typeof(string));
            // Active is a string column holding "1" or "0", which ToList must turn into true or
            // false.
            table.Columns.Add("active", typeof(string));
            table.Columns.Add("Kind", typeof(int));
            table.Columns.Add("Missing", typeof(string));
            // Missing is DBNull in the first row and "" in the second; the asserts expect both to
            // leave "kept" in place.
            table.Rows.Add("D1", "1", 2, DBNull.Value);
            table.Rows.Add("D2", "0", 1, "");

            var rows = table.ToList<Row>();

            Assert.Equal(2, rows.Count);
            Assert.Equal("D1", rows[0].Name);
            Assert.True(rows[0].Active);
            Assert.Equal(Kind.Second, rows[0].Kind);
            Assert.Equal("kept", rows[0].Missing);
            Assert.False(rows[1].Active);
            Assert.Equal("kept", rows[1].Missing);
        }

        // The services parse the report dates with DateUtils.DATE_FORMATS, day first.
        [Fact]
        public void Dates_parse_day_first_and_an_unreadable_date_is_invalid()
        {
            // Day first: "01/02/2024" is 1 February 2024, not 2 January.
            var date = (DateTime)"01/02/2024".Convert(typeof(DateTime), out bool valid);
            Assert.True(valid);
            Assert.Equal(new DateTime(2024, 2, 1), date);

            // Month 31 cannot parse, so valid is false and the value falls back to
            // DateUtils.MinDate instead of throwing.
            var bad = (DateTime)"31/31/2024".Convert(typeof(DateTime), out bool badValid);
            Assert.False(badValid);
            Assert.Equal(DateUtils.MinDate, bad);
        }

        public class Echo
        {
            public string Method { get; set; }
            public string Body { get; set; }
            public string ApiKey { get; set; }
            public string Authorization { get; set; }
        }

        // Every outside call (lookups, payout, portal to backend) goes through RESTAPIWrapper.Call;
        // the portal names the verbs HttpGet/HttpPost.
        [Fact]
        public async Task Call_sends_the_verb_body_and_headers_and_reads_the_json_answer()
        {
            // Binding port 0 makes the OS pick a free port; the probe is stopped at once so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var served = Task.Run(async () =>
            {
                // The server answers exactly two requests, the POST and then the GET, and then the
                // task ends, which the test awaits.
                for (int i = 0; i < 2; i++)
                {
                    var ctx = await listener.GetContextAsync();
                    string body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                    // The echo returns what the server received, so the client's own JSON
                    // deserialization is tested on the way back.
                    var echo = new Echo { Method = ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery, Body = body, ApiKey = ctx.Request.Headers["api-key"], Authorization = ctx.Request.Headers["Authorization"] };
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(echo));
                    ctx.Response.ContentType = "application/json";
                    await ctx.Response.OutputStream.WriteAsync(answer);
                    ctx.Response.Close();
                }
            });

            string baseUrl = $"http://127.0.0.1:{port}/";
            // The token is passed as it is, and the assert expects the Authorization header to be
            // "Basic " followed by it. The query string is appended to the path, the anonymous
            // object is sent as JSON, and the extra header goes out unchanged.
            var post = await RESTAPIWrapper.Call<Echo>(baseUrl, "api/v1/Commission/Approve", "dG9rZW4=", "?id=5", new { Dealer = "D1" },
                RESTAPIWrapper.RESTType.HttpPost, new Dictionary<string, string> { { "api-key", "k1" } });
            // With a null token and a null body, the GET must send no Authorization header.
            var get = await RESTAPIWrapper.Call<Echo>(baseUrl, "api/v1/Commission/List", null, "?from=01/02/2024", null, RESTAPIWrapper.RESTType.HttpGet);
            // Awaiting the server makes sure both requests were fully served before the asserts
            // run.
            await served;

            Assert.Equal("POST /api/v1/Commission/Approve?id=5", post.Method);
            Assert.Equal("{\"Dealer\":\"D1\"}", post.Body);
            Assert.Equal("k1", post.ApiKey);
            Assert.Equal("Basic dG9rZW4=", post.Authorization);
            Assert.Equal("GET /api/v1/Commission/List?from=01/02/2024", get.Method);
            Assert.Null(get.Authorization);
        }
    }
}

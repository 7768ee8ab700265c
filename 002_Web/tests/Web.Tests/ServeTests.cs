/*
 * Starts serve.sh under bash on a free loopback port and polls until the site answers. It then
 * checks the form markup, the table rows from one posted calculation, and five inputs that must
 * produce the error view. Whatever the outcome, the finally block stops the server with SIGTERM
 * and waits for it to exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Web.Tests
{
    public class ServeTests
    {
        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time, so serve.sh is found
        /// two directories above the tests folder, whatever the output directory.
        /// </summary>
        static string ServeScript([CallerFilePath] string here = "") =>
            Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "serve.sh"));

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free port, which is read back and
        /// released for serve.sh to use.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Only Nx, Nt and dt vary between requests. The other fields keep the values shown here,
        /// and dt defaults to 0.001.
        /// </summary>
        static FormUrlEncodedContent Form(string nx, string nt, string dt = "0.001") => new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Nx"] = nx, ["Xmin"] = "-10", ["Xmax"] = "10", ["Nt"] = nt,
            ["dt"] = dt, ["A"] = "-1", ["X0"] = "-5", ["F"] = "0",
        });

        [Fact]
        public async Task Served_site_shows_the_form_computes_the_rows_and_shows_the_error_view()
        {
            var start = new ProcessStartInfo("bash", ServeScript())
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // One assignment both sets PORT in the child's environment and supplies the same port
            // text for the base URL.
            string baseUrl = "http://127.0.0.1:" + (start.Environment["PORT"] = FreePort().ToString());
            using Process serve = Process.Start(start);
            // Both redirected streams are drained asynchronously and discarded, so the child never
            // stalls writing to a full pipe.
            serve.OutputDataReceived += (s, e) => { };
            serve.ErrorDataReceived += (s, e) => { };
            serve.BeginOutputReadLine();
            serve.BeginErrorReadLine();
            using var client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
            try
            {
                HttpResponseMessage index = null;
                // The loop's step waits 500 ms between attempts and ends once a usable response
                // arrives.
                for (var waited = Stopwatch.StartNew(); index == null; await Task.Delay(500))
                {
                    Assert.False(serve.HasExited, "serve.sh ended");
                    Assert.True(waited.Elapsed < TimeSpan.FromMinutes(3), "the site did not answer");
                    // A refused connection throws HttpRequestException, which is swallowed so that
                    // polling continues.
                    try { index = await client.GetAsync(baseUrl + "/"); }
                    catch (HttpRequestException) { }
                    // A 502 answer is treated like no answer and retried. Any other status ends
                    // the loop and is checked below.
                    if (index != null && index.StatusCode == HttpStatusCode.BadGateway) index = null;
                }

                Assert.Equal(HttpStatusCode.OK, index.StatusCode);
                string form = await index.Content.ReadAsStringAsync();
                Assert.Contains("action=\"/Pretty/Calculate\" method=\"post\"", form);
                Assert.Contains("type=\"submit\"", form);
                // Each field must show its label and a text input holding its default value.
                foreach (var (name, label, value) in new[] {
                    ("Nx", "Zmienna Nx", "1001"), ("Xmin", "Zmienna xmin", "-10"), ("Xmax", "Zmienna xmax", "10"),
                    ("Nt", "Zmienna nt", "10000"), ("dt", "Zmienna dt", "0.001"), ("A", "Szerokość a", "-1"),
                    ("X0", "Pozycja x0", "-5"), ("F", "Wektor falowy f", "0") })
                {
                    Assert.Contains($"<label for=\"{name}\">{label}</label>", form);
                    Assert.Contains($"id=\"{name}\" name=\"{name}\" type=\"text\" value=\"{value}\"", form);
                }

                HttpResponseMessage calculated = await client.PostAsync(baseUrl + "/Pretty/Calculate", Form("101", "5"));
                Assert.Equal(HttpStatusCode.OK, calculated.StatusCode);
                string page = await calculated.Content.ReadAsStringAsync();
                // The posted Nx value is echoed back into the form.
                Assert.Contains("name=\"Nx\" type=\"text\" value=\"101\"", page);
                // Each match captures the four cells of one result row. Nt 5 must yield exactly 5
                // rows, numbered from 0.
                var rows = Regex.Matches(page, @"<tr><td>(\d+)</td><td>([^<]*)</td><td>([^<]*)</td><td>([^<]*)</td></tr>");
                Assert.Equal(5, rows.Count);
                for (int n = 0; n < 5; ++n)
                {
                    Assert.Equal(n.ToString(), rows[n].Groups[1].Value);
                    Assert.Equal(1.0, double.Parse(rows[n].Groups[3].Value, CultureInfo.InvariantCulture), 1e-9);
                }

                // The five cases are an empty Nx, Nx 1, dt 0, Nx 10002 and Nt 100001. Each must
                // return status 500 with the error view.
                foreach (var (nx, nt, dt) in new[] { ("", "5", "0.001"), ("1", "5", "0.001"), ("101", "5", "0"),
                    ("10002", "1", "0.001"), ("2", "100001", "0.001") })
                {
                    HttpResponseMessage failed = await client.PostAsync(baseUrl + "/Pretty/Calculate", Form(nx, nt, dt));
                    Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
                    string error = await failed.Content.ReadAsStringAsync();
                    Assert.Contains("<h1>Błąd</h1>", error);
                    // The error view must not contain the form.
                    Assert.DoesNotContain("<form", error);
                }
            }
            finally
            {
                // The kill command is awaited so that the signal has been sent before the exit
                // wait starts.
                await Process.Start("kill", "-TERM " + serve.Id).WaitForExitAsync();
                // Allows up to 30 seconds for serve.sh to end. This also runs after a failed
                // assertion.
                Assert.True(serve.WaitForExit(30000), "serve.sh did not stop");
            }
        }
    }
}

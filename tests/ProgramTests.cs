/*
 * Each test runs the program's entry point, loaded by reflection from ElraTor.exe beside the test
 * assembly, with one '¬'-joined argument. It then checks the answer in ResProcDescargas.log and
 * whether the metrics file is still there. The constructor creates a fresh random temporary folder
 * for each test, and Dispose deletes it. Only the success test starts the MetricsApi program,
 * which records the body it receives.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace ElraTor.Tests
{
    /// <summary>
    /// Runs the program through its entry point with one '¬'-joined argument on files in a
    /// temporary folder, which is both the working folder and the config folder.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string metricsFile;

        public ProgramTests()
        {
            Directory.CreateDirectory(folder);
            metricsFile = Path.Combine(folder, "metrics.json");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private void Run(string argument)
        {
            Assembly program = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElraTor.exe"));
            // The string array is wrapped in an object array so that Invoke passes it as the
            // single args parameter instead of spreading its elements.
            program.EntryPoint.Invoke(null, new object[] { new[] { argument } });
        }

        private void RunWithFiveFields()
        {
            Run("user¬pass¬" + metricsFile + "¬" + folder + "¬" + folder);
        }

        private string Response()
        {
            return File.ReadAllText(Path.Combine(folder, "ResProcDescargas.log")).Trim();
        }

        [Fact]
        public void SendsTheMetricsToApiUrlOfConfigDeletesTheFileAndAnswersOk()
        {
            // Binding to port 0 makes the system pick a free loopback port, which is released
            // again so that MetricsApi can listen on it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            string received = Path.Combine(folder, "received.log");
            ProcessStartInfo start = new ProcessStartInfo("mono", "MetricsApi.exe " + url + " " + received);
            start.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            Process api = Process.Start(start);
            try
            {
                // MetricsApi prints its "Listening on" line only after its listener has started,
                // so reading that line means it is ready before the program posts.
                api.StandardOutput.ReadLine();
                string metrics = "{\"metrics\":[{\"name\":\"cpu\",\"value\":12},{\"name\":\"disk\",\"value\":80}]}";
                File.WriteAllText(metricsFile, metrics);
                // The [OTHER] section comes first and holds a different ApiUrl, and the [CONFIG]
                // line has spaces around '='. A pass therefore shows the key is read only from
                // [CONFIG] and its value is trimmed.
                File.WriteAllText(Path.Combine(folder, "ElraTor.ini"),
                    "[OTHER]\r\nApiUrl=http://127.0.0.1:1/\r\n\r\n[CONFIG]\r\nApiUrl = " + url + "metrics\r\n");

                RunWithFiveFields();

                // MetricsApi stores each body on one line with line breaks turned into spaces, so
                // this body, which has none, comes back unchanged.
                Assert.Equal(metrics, File.ReadAllText(received).Trim());
                Assert.False(File.Exists(metricsFile));
                Assert.Equal("OK", Response());
            }
            finally
            {
                // MetricsApi loops forever, so it is killed even when an assertion fails.
                api.Kill();
            }
        }

        [Fact]
        public void MissingMetricsFileAnswersError()
        {
            RunWithFiveFields();

            Assert.Equal("ERROR", Response());
        }

        [Fact]
        public void EmptyMetricsFileAnswersErrorAndStays()
        {
            File.WriteAllText(metricsFile, "");

            RunWithFiveFields();

            Assert.Equal("ERROR", Response());
            Assert.True(File.Exists(metricsFile));
        }

        [Fact]
        public void UnreachableApiAnswersErrorAndTheMetricsFileStays()
        {
            File.WriteAllText(metricsFile, "{\"metrics\":[]}");
            File.WriteAllText(Path.Combine(folder, "ElraTor.ini"), "[CONFIG]\r\nApiUrl=http://127.0.0.1:1/metrics\r\n");

            RunWithFiveFields();

            Assert.Equal("ERROR", Response());
            Assert.True(File.Exists(metricsFile));
        }

        [Fact]
        public void ArgumentOfOtherThanFiveFieldsWritesNothing()
        {
            // Only four fields are joined here.
            Run("user¬pass¬" + metricsFile + "¬" + folder);

            Assert.False(File.Exists(Path.Combine(folder, "ResProcDescargas.log")));
            Assert.False(File.Exists(Path.Combine(folder, "LogProcDescargas.log")));
        }
    }
}

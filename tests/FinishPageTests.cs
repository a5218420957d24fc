/*
 * Tests two finish-page models: the error page, which turns the final error message into a
 * troubleshooting caption and link, and the finish page, whose construction sends one timing
 * report over HTTP. The report is caught by pointing WebRequest.DefaultWebProxy at a loopback
 * TcpListener, so the GET arrives with the full URL in its request line and can be compared as
 * text. xUnit builds a new instance for each test, so the proxy captured in the field is put back
 * by Dispose after every test, which also removes the registry key that one test writes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using as_bootstrapper.Ui.IntegratedPages;
using Microsoft.Win32;
using Xeam.VisualInstaller.Status;
using Xunit;

namespace as_bootstrapper.Ui.Tests
{
    public class FinishPageTests : IDisposable
    {
        /// <summary>
        /// Key under HKLM whose MachineGuid value is expected back as the report's id parameter.
        /// </summary>
        private const string Cryptography = @"SOFTWARE\Microsoft\Cryptography";

        /// <summary>
        /// Read when xUnit constructs the class, so it holds the proxy from before the test that
        /// Dispose restores.
        /// </summary>
        private readonly IWebProxy _proxy = WebRequest.DefaultWebProxy;

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _proxy;
            // Passing false makes the delete a no-op when the key is absent, which it is in every
            // test but the timing one.
            Registry.LocalMachine.DeleteSubKeyTree(Cryptography, false);
        }

        /// <summary>
        /// Fresh bundle with no arguments, final result set to Error with the given message, then
        /// the page model over that bundle.
        /// </summary>
        private static CustomFinishErrorPageViewModel ErrorPage(string errorMessage)
        {
            Bundle bundle = new Bundle();
            bundle.Model.StatusInfo.FinalResult = new StatusResult { Result = InstallationResult.Error, ErrorMessage = errorMessage };
            return new CustomFinishErrorPageViewModel(bundle.Model);
        }

        [Fact]
        public void ErrorPagePointsAtTheFirstMatchingArticle()
        {
            CustomFinishErrorPageViewModel model = ErrorPage("Error 1714. The older version of Studio cannot be removed.");
            Assert.Equal("The older version of...", model.TroubleShootError);
            Assert.Equal("http://support.vendor.example/support/articles/en_US/FAQ/Fix-Studio-installation-error-The-older-version-of-Product-Name-cannot-be-removed", model.TroubleShootUrl.OriginalString);

            // The older-version phrase no longer opens the message but is preceded by other text,
            // and the same caption must still come out.
            model = ErrorPage("The specified account already exists. The older version of Studio cannot be removed.");
            Assert.Equal("The older version of...", model.TroubleShootError);
        }

        [Fact]
        public void UnknownErrorKeepsTheSupportSearch()
        {
            CustomFinishErrorPageViewModel model = ErrorPage("Error 1603. A fatal error occurred.");

            // Error 1603 is expected to match no article, so the generic caption and the support
            // search link remain.
            Assert.Equal("Installer Errors...", model.TroubleShootError);
            Assert.Equal("http://support.vendor.example/support/pkb_Home?q=Install&l=en_US&c=Development_Tools%3ASoftware%2CTopic%3Astudio", model.TroubleShootUrl.OriginalString);
        }

        [Fact]
        public void FinishPageSendsOneTimingReport()
        {
            // A random GUID means the id in the request can only have come from this registry
            // value.
            string machineId = Guid.NewGuid().ToString();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Cryptography))
            {
                key.SetValue("MachineGuid", machineId);
                key.Flush();
            }
            // Port 0 lets the OS pick a free port; the listener then plays the proxy.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);

            // WixBundleVersion feeds the User-Agent, and the configuration and chip selections
            // feed the query string.
            Bundle bundle = new Bundle("WixBundleVersion=7.0.0", "BOOTSTRAPPERCONFIGURATION=Release",
                "AVRSELECTED=1", "AVR32SELECTED=0", "SAMSELECTED=1", "ASFSELECTED=0");
            StatusInformation status = bundle.Model.StatusInfo;
            // 10:00:00 to 10:12:30 is 12 min 30 s, which the query must carry as apply=750.
            status.ApplyStarted = new DateTime(2026, 12, 14, 10, 0, 0);
            status.ApplyFinished = new DateTime(2026, 12, 14, 10, 12, 30);
            status.FinalResult = new StatusResult { Result = InstallationResult.Error, ErrorCode = 1603, ErrorMessage = "There is a problem with this Windows Installer package" };
            // Building the model is all that triggers the report; the instance itself is not
            // needed.
            new FinishCustomPageViewModel(bundle.Model);

            string request;
            // Waits up to 150 × 100 ms = 15 s for the connection before asserting it came.
            for (int i = 0; i < 150 && !listener.Pending(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(listener.Pending());
            using (TcpClient client = listener.AcceptTcpClient())
            {
                request = Receive(client);
            }
            // After answering, waits half a second and checks no second connection is queued,
            // which is the "one" report.
            Thread.Sleep(500);
            Assert.False(listener.Pending());
            listener.Stop();

            // The value after os= is not pinned because it varies with the machine running the
            // test.
            Assert.StartsWith("GET http://installer-metrics.example/v2.0/installer-send-metrics-time/?apply=750&result=Error&id=" + machineId + "&os=", request);
            // The message text is expected percent-encoded, each space as %20.
            Assert.Contains("&error=1603&configuration=Release&text=There%20is%20a%20problem%20with%20this%20Windows%20Installer%20package"
                + "&sequence=Install&avr=True&avr32=False&sam=True&asf=False HTTP/1.1\r\n", request);
            Assert.Contains("\r\nUser-Agent: TeltarexStudio/7.0.0\r\n", request);
        }

        [Fact]
        public void RefusedReportFinishesWithoutSuccess()
        {
            // Opening and at once stopping a listener yields a port with nobody behind it, so
            // connections through this proxy are refused.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);

            // Sender built directly with a one-second apply time and an empty result, outside any
            // page.
            InstallTimingFeedbackSender sender = new InstallTimingFeedbackSender(TimeSpan.FromSeconds(1), new StatusResult());
            ManualResetEvent done = new ManualResetEvent(false);
            sender.Done += (s, e) => done.Set();
            sender.Run();

            // Done must be raised within 15 s even though the request fails, leaving Finished true
            // and Success false.
            Assert.True(done.WaitOne(15000));
            Assert.True(sender.Finished);
            Assert.False(sender.Success);
        }

        /// <summary>
        /// Reads the request head and answers 200 with an empty body.
        /// </summary>
        private static string Receive(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream);
            string head = string.Empty;
            // Stops at the blank line ending the head, or at null if the client closes first;
            // IsNullOrEmpty covers both.
            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
            {
                head += line + "\r\n";
            }
            // Content-Length 0 and Connection: close let the client finish reading the response
            // without waiting for a body.
            byte[] response = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            stream.Write(response, 0, response.Length);
            return head;
        }
    }
}

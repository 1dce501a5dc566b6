/*
 * Exercises the HTTP layer against a local HttpListener, an unused port and the refusing licensing
 * server. The tests check what DataStream, ProxyHelper.SendRequest and the Api calls return in
 * each case.
 */
using Multi_product_Licensing.Models;
using renlaVio.Common.Http;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Multi_product_Licensing.Tests
{
    public class HttpTests
    {
        /// <summary>
        /// Binds port 0 so the OS picks a free port, releases it and returns a loopback URL on that
        /// port, for a listener to take or for nothing to answer.
        /// </summary>
        static string UnusedUrl()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        [Fact]
        public void DataStreamExtractsPayloadAndDateFromTheReply()
        {
            string url = UnusedUrl();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // One request is answered with a body framed by a dated opening tag and a closing tag,
            // followed by CRLF.
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                byte[] body = Encoding.ASCII.GetBytes("[ET-20240102]payload[-ET]\r\n");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);

            DataStream stream = new DataStream(url + "License/Test.php");
            listener.Close();

            // Only the reply's inner text is expected back, and the tag's 20240102 should read as
            // 2 January 2024.
            Assert.False(stream.ErrorPending(), stream.ErrorMessage());
            Assert.Equal("payload", stream.DataReceived);
            Assert.Equal(new DateTime(2024, 1, 2), stream.DateOfReceived);
        }

        [Fact]
        public void NothingListeningIsAnError()
        {
            string url = UnusedUrl();

            // The port was just released, so the connection fails: SendRequest returns false and
            // DataStream flags an error.
            Assert.False(ProxyHelper.Instance.SendRequest(url, string.Empty, out string response));
            Assert.True(new DataStream(url).ErrorPending());
        }

        // These run against the refusing stand-in in stubs/LicenseServer, which LICENSING_URL_ROOT points at.
        [Fact]
        public void KeyRefusedByTheServerGivesItsReason()
        {
            string errorMsg = null;

            Assert.Null(Api.MultLicInfoGet("ANY-KEY", ref errorMsg));
            // A refusal yields null licenses and the server's reason after the "Server reported an
            // error - " prefix.
            Assert.Equal("Server reported an error - Refused by the stand-in licensing server", errorMsg);
        }

        [Fact]
        public void RefusalFailsEveryOtherCall()
        {
            // On refusal the install-code calls give an empty string, the uninstall and rename
            // calls give false, and the expiration lookups give null.
            Assert.Equal("", Api.DimensionInstallCode("INST-1", "User"));
            Assert.Equal("", Api.BridgeInstallCode("INST-1", "User"));
            Assert.False(Api.UninstallDimension("INST-1"));
            Assert.False(Api.UninstallBridge("INST-1"));
            Assert.False(Api.UpdateUserName("INST-1", SiteId.Dimension(), "User"));
            Assert.Null(Api.DimensionMaintenanceExpiration("INST-1"));
            Assert.Null(Api.BridgeMaintenanceExpiration("INST-1"));
        }
    }
}

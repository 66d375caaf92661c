/*
 * Covers the proxy settings, a byte-reading helper and support-code text. The proxy test saves
 * settings the way the settings dialog does, loads them back, then sends a real HTTP request
 * through a one-shot proxy on the loopback address and checks the request line and credentials it
 * receives. ProxyInfoManager.Instance and the proxy config file are shared with the user's real
 * settings, so the test records both first and restores them in its finally block. The other two
 * tests check that reading keeps going after short reads and that a support code formats the same
 * way in interpolation as through ToString.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Prinovex.Core.Config;
using Prinovex.Model;
using SydeNex;
using Xunit;

namespace Prinovex.Tests
{
    public class DialogsTests
    {
        // ProxySettingViewModel.saveProxyInfo(true) sets these on the singleton, then saves it.
        static void saveAsTheDialog(ProxyInfoManager pm, int port, bool save_password)
        {
            pm.AvailableProxy = true;
            pm.AutoAcquisition = false;
            pm.ProxyAddress = "127.0.0.1";
            pm.ProxyPort = port.ToString();
            pm.AvailableAuthChecked = true;
            pm.SaveAuthInfoChecked = save_password;
            pm.ProxyAuthID = "user";
            pm.ProxyAuthPassword = "secret";
            pm.saveProxyInfo();
            // The password is cleared after saving so the next loadProxyInfo shows whether the
            // file supplied it: empty when save_password is false, "secret" when it is true.
            pm.ProxyAuthPassword = "";
        }

        // A proxy on 127.0.0.1: answers one request and returns its head.
        static async Task<string> proxy(TcpListener listener)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var head = "";
                // Reads lines until the blank line that ends the HTTP headers, or until end of
                // stream where ReadLineAsync gives null, so only the request line and headers are
                // returned.
                for (var line = await reader.ReadLineAsync(); !string.IsNullOrEmpty(line); line = await reader.ReadLineAsync())
                {
                    head += line + "\n";
                }
                // Content-Length 4 counts the two quote characters plus ok, a JSON string that the
                // client reads back as "ok".
                var bytes = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 4\r\nConnection: close\r\n\r\n\"ok\"");
                await stream.WriteAsync(bytes, 0, bytes.Length);
                return head;
            }
        }

        [Fact]
        public async Task ProxySettingsSavedByTheDialogLoadBackAndCarryTheRequest()
        {
            var pm = ProxyInfoManager.Instance;
            var path = ConfigPath.ConfigDir + @"\proxy.conf";
            var kept = File.Exists(path) ? File.ReadAllBytes(path) : null;
            // The singleton's settings are captured as JSON before the test changes them, so the
            // finally block can load them back.
            var state = pm.convertToJson();
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;

                saveAsTheDialog(pm, port, false);
                Assert.DoesNotContain("secret", File.ReadAllText(path));
                Assert.True(pm.loadProxyInfo());
                Assert.Equal(port.ToString(), pm.ProxyPort);
                // With save_password false, the test expects authentication to load back switched
                // off as well, even though the dialog step turned it on.
                Assert.False(pm.AvailableAuthChecked);
                Assert.Equal("", pm.ProxyAuthPassword);

                saveAsTheDialog(pm, port, true);
                Assert.True(pm.loadProxyInfo());
                Assert.True(pm.AvailableAuthChecked);
                Assert.Equal("secret", pm.ProxyAuthPassword);

                // Accepting starts before the request is sent, so the client's connection is
                // waiting to be taken.
                var seen = proxy(listener);
                // Hosts under the reserved .invalid top-level domain never resolve, so a
                // successful answer can only come from the loopback proxy.
                var (code, body) = await HttpConnEx.ResponseJsonObject<string>("http://licence.invalid/?ptype=check&action=ping");
                listener.Stop();
                var head = await seen;
                Assert.Equal(ResultCode.Success, code);
                Assert.Equal("ok", body);
                // A request sent through a proxy puts the absolute URI in its request line.
                Assert.StartsWith("POST http://licence.invalid/?ptype=check&action=ping ", head);
                // The expected credential is the Base64 of the ID and password joined by a colon.
                Assert.Contains("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:secret")), head);
            }
            finally
            {
                listener.Stop();
                // Writing the captured JSON and loading it puts the singleton's in-memory state
                // back, before the original file bytes are restored or the file is removed.
                File.WriteAllText(path, state);
                pm.loadProxyInfo();
                if (kept != null) File.WriteAllBytes(path, kept); else File.Delete(path);
            }
        }

        // A stream that hands out one byte per Read, as a network stream may.
        class TrickleStream : MemoryStream
        {
            public TrickleStream(byte[] bytes) : base(bytes) { }
            /// <summary>
            /// Each Read is capped at one byte, so readBytes(3) only succeeds if it calls Read
            /// again after every short read.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }

        [Fact]
        public void ReadBytesGoesOnAfterAShortRead()
        {
            Assert.Equal(new byte[] { 1, 2, 3 }, new TrickleStream(new byte[] { 1, 2, 3 }).readBytes(3));
        }

        [Fact]
        public void ASupportCodeFormatsAsItsHexCodeInAString()
        {
            var code = SupportCode.create(ViewCodes.License, NetworkErrorDetailCode.p_network_err);
            // Interpolation formats through IFormattable when the type implements it and through
            // ToString otherwise; the test requires both paths to give the same text.
            Assert.Equal(code.ToString(), $"{code}");
        }
    }
}

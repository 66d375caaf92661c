// Stand-in for the licence server that the program's API addresses name (not reachable here):
// it listens on 127.0.0.1 and answers every request with a refusal, {"code":"412","data":{}},
// the licence-error code the program parses. It never grants, registers or logs anyone in.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenceServer
{
    public sealed class RefusingServer : IDisposable
    {
        public const string Refusal = "{\"code\":\"412\",\"data\":{}}";

        private readonly HttpListener listener = new HttpListener();
        private int requests;

        /// <summary>
        /// Listens on 127.0.0.1 at port (0 picks a free one).
        /// </summary>
        public RefusingServer(int port = 0)
        {
            Address = $"http://127.0.0.1:{(port == 0 ? FreePort() : port)}/";
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The value for PRINOVEX_API_URL, e.g. "http://127.0.0.1:8731/".
        /// </summary>
        public string Address { get; }

        /// <summary>
        /// How many requests have been answered.
        /// </summary>
        public int Requests => Volatile.Read(ref requests);

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            var body = Encoding.UTF8.GetBytes(Refusal);
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Interlocked.Increment(ref requests);
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} -> refused");
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static void Main(string[] args)
        {
            using (var server = new RefusingServer(args.Length > 0 ? int.Parse(args[0]) : 8731))
            {
                Console.WriteLine($"Licence server stand-in at {server.Address}: every request is refused.");
                Console.WriteLine($"Start the program with PRINOVEX_API_URL={server.Address}. Enter ends the stand-in.");
                Console.ReadLine();
            }
        }
    }
}

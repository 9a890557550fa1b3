using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MauiHost;
using Xunit;

namespace MauiHost.Tests
{
    /// <summary>
    /// The MAUI app's tests share one school site stand-in (in this process, on a free port) and run
    /// one at a time: the app keeps its state in statics.
    /// </summary>
    [CollectionDefinition("SchoolSite")]
    public class SchoolSiteCollection : ICollectionFixture<SchoolSiteFixture>
    {
    }

    public class SchoolSiteFixture
    {
        public SchoolSiteFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("SCHOOLSITE_PORT", port.ToString());
            Environment.SetEnvironmentVariable("MAUIHOST_DATA", Path.Combine(Path.GetTempPath(), "MauiHost.Tests", Guid.NewGuid().ToString("N")));
            new Thread(() => SchoolSiteServer.Program.Main(new string[0])) { IsBackground = true }.Start();
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        break;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            StudentApp.App.AppSiteUrl = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>
        /// Starts the app through the host, runs the host commands (one a line) and returns all
        /// that the host showed.
        /// </summary>
        public string Run(string commands)
        {
            var output = new StringWriter();
            var session = MauiHostSession.Start(MauiHost.Program.CreateApp, output);
            session.Run(new StringReader(commands + "\nquit\n"), output);
            return output.ToString();
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FormsHost;
using Xunit;

namespace FormsApp.Tests
{
    /// <summary>
    /// The Forms app's tests share one school portal stand-in (in this process, on a free port) and
    /// run one at a time on one host thread: the app and the host keep their state in statics.
    /// </summary>
    [CollectionDefinition("Portal")]
    public class PortalCollection : ICollectionFixture<PortalFixture>
    {
    }

    public class PortalFixture
    {
        /// <summary>The commands that set the PIN 12345 and sign in as alice.green.</summary>
        public static readonly string[] SignIn =
        {
            "type #1 12345", "type #1 12345", "tap Username and password",
            "type \"School ID\" 100100", "type Username alice.green", "type Password apple123", "tap Continue"
        };

        /// <summary>
        /// The day the portal shows for a seed date of vle-data.json (moved by Store.Shift), as
        /// "dd/MM/yyyy" or in another format.
        /// </summary>
        public static string Day(int year, int month, int day, string format = "dd/MM/yyyy")
        {
            return (new DateTime(year, month, day) + VleServer.Store.Shift).ToString(format, CultureInfo.CurrentCulture);
        }

        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private string phone;

        public PortalFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string temp = Path.Combine(Path.GetTempPath(), "FormsApp.Tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("VLE_SERVER_PORT", port.ToString());
            Environment.SetEnvironmentVariable("VLE_SERVER_URL", "http://127.0.0.1:" + port + "/");
            Environment.SetEnvironmentVariable("FORMSHOST_DATA", Path.Combine(temp, "host"));
            new Thread(() => VleServer.Program.Main(new string[0])) { IsBackground = true }.Start();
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
            new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Starts the app afresh (no PIN, no accounts) through the host, runs the host commands and
        /// returns every screen shown, each command before the screen it gave.
        /// </summary>
        public string Run(params string[] commands)
        {
            return Start(Path.Combine(Path.GetTempPath(), "FormsApp.Tests", Guid.NewGuid().ToString("N")), commands);
        }

        /// <summary>Starts the app again on the phone of the last run: its PIN, accounts and settings stay.</summary>
        public string Restart(params string[] commands)
        {
            return Start(phone, commands);
        }

        private string Start(string phoneFolder, string[] commands)
        {
            var done = new TaskCompletionSource<string>();
            work.Add(() =>
            {
                try
                {
                    phone = phoneFolder;
                    // Each start is a new process on the phone: its own language, whatever the last run chose.
                    CultureInfo.DefaultThreadCurrentCulture = null;
                    CultureInfo.DefaultThreadCurrentUICulture = null;
                    Environment.SetEnvironmentVariable("ESSENTIALS_DATA_DIR", phoneFolder);
                    var text = new StringBuilder(Host.Start());
                    foreach (string command in commands)
                    {
                        text.Append("> ").Append(command).Append('\n').Append(Host.Execute(command));
                    }
                    done.SetResult(text.ToString());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.Result;
        }
    }
}

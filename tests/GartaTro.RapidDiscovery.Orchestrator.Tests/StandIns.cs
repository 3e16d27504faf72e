using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace GartaTro.RapidDiscovery.Orchestrator.Tests
{
    /// <summary>
    /// The outside servers the scans meet, each started for one test and stopped at its end: the
    /// vCenter stand-in of stubs/vcsim on a free 127.0.0.1 port (certificate of the test CA), and
    /// Debian's dnsmasq answering reverse lookups on 127.0.0.1:53 from a small hosts file.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string VCenterUser = "collector";
        public const string VCenterPassword = "Secret-1";

        private readonly Process _process;

        private StandIn(Process process)
        {
            _process = process;
        }

        /// <summary>host:port of the vCenter stand-in.</summary>
        public string Address { get; private set; }

        /// <summary>Serves the test CA's certificate unless another certificate and key (PEM files) are given.</summary>
        public static StandIn StartVCenter(string certificate = null, string key = null)
        {
            var directory = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(directory, "stubs", "vcsim", "main.go")))
                directory = Path.GetDirectoryName(directory) ?? throw new InvalidOperationException("stubs/vcsim not found");
            directory = Path.Combine(directory, "stubs", "vcsim");
            var binary = Path.Combine(directory, "vcsim");
            if (!File.Exists(binary))
            {
                binary = Path.Combine(AppContext.BaseDirectory, "vcsim");
                var build = new ProcessStartInfo("go", $"build -o \"{binary}\" .") { WorkingDirectory = directory };
                build.Environment["GO111MODULE"] = "off";
                build.Environment["GOPATH"] = "/usr/share/gocode";
                build.Environment["GOPROXY"] = "off";
                using var builder = Process.Start(build);
                builder.WaitForExit();
            }

            var process = Process.Start(new ProcessStartInfo(binary,
                $"-l 127.0.0.1:0 -username {VCenterUser} -password {VCenterPassword} -tlscert {certificate ?? Setting("GARTATRO_TEST_SERVER_CERT")} -tlskey {key ?? Setting("GARTATRO_TEST_SERVER_KEY")}")
            {
                RedirectStandardOutput = true
            });
            // The stand-in prints its URL, https://127.0.0.1:PORT/sdk, once it listens.
            return new StandIn(process) { Address = new Uri(process.StandardOutput.ReadLine()).Authority };
        }

        public static StandIn StartDns(string hostsFile)
        {
            var process = Process.Start(new ProcessStartInfo("/usr/sbin/dnsmasq",
                $"--keep-in-foreground --no-resolv --no-hosts --addn-hosts={hostsFile} --listen-address=127.0.0.1 --bind-interfaces --port=53 --pid-file=")
            {
                RedirectStandardError = true
            });
            for (var attempt = 0; attempt < 50; attempt++)
            {
                try
                {
                    using var client = new TcpClient();
                    client.Connect(IPAddress.Loopback, 53);
                    return new StandIn(process);
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            process.Kill();
            throw new InvalidOperationException("dnsmasq did not start: " + process.StandardError.ReadToEnd());
        }

        public static string Setting(string name) =>
            Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: source .ci/env.sh");

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int signal);

        /// <summary>SIGTERM lets vcsim remove the datastore folder it made under /tmp.</summary>
        public void Dispose()
        {
            kill(_process.Id, 15);
            if (!_process.WaitForExit(10000)) _process.Kill();
            _process.Dispose();
        }
    }
}

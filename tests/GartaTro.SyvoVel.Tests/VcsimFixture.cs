using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace GartaTro.SyvoVel.Tests
{
    /// <summary>
    /// Starts the vCenter stand-in of stubs/vcsim on a free 127.0.0.1 port (building it first when
    /// its binary is missing) and stops it at the end.
    /// </summary>
    public sealed class VcsimFixture : IDisposable
    {
        public const string Username = "collector";
        public const string Password = "Secret-1";

        private readonly Process _process;

        public VcsimFixture()
        {
            var stubDirectory = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(stubDirectory, "stubs", "vcsim", "main.go")))
                stubDirectory = Path.GetDirectoryName(stubDirectory) ?? throw new InvalidOperationException("stubs/vcsim not found");
            stubDirectory = Path.Combine(stubDirectory, "stubs", "vcsim");

            // .ci/run builds stubs/vcsim/vcsim; without it the test builds its own copy beside itself.
            var binary = Path.Combine(stubDirectory, "vcsim");
            if (!File.Exists(binary))
                binary = Path.Combine(AppContext.BaseDirectory, "vcsim");
            if (!File.Exists(binary))
            {
                var build = new ProcessStartInfo("go", $"build -o \"{binary}\" .") { WorkingDirectory = stubDirectory };
                build.Environment["GO111MODULE"] = "off";
                build.Environment["GOPATH"] = "/usr/share/gocode";
                build.Environment["GOPROXY"] = "off";
                using var builder = Process.Start(build);
                builder.WaitForExit();
                if (builder.ExitCode != 0) throw new InvalidOperationException("Building stubs/vcsim failed");
            }

            _process = Process.Start(new ProcessStartInfo(binary, $"-l 127.0.0.1:0 -username {Username} -password {Password}")
            {
                RedirectStandardOutput = true
            });
            // The stand-in prints its URL, https://127.0.0.1:PORT/sdk, once it listens.
            ServerAddress = new Uri(_process.StandardOutput.ReadLine()).Authority;
        }

        public string ServerAddress { get; }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int signal);

        /// <summary>
        /// SIGTERM lets the stand-in remove the datastore folder it made under /tmp.
        /// </summary>
        public void Dispose()
        {
            kill(_process.Id, 15);
            if (!_process.WaitForExit(10000)) _process.Kill();
            _process.Dispose();
        }
    }
}

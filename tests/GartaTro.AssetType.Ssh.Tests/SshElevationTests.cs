using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Ssh.Client;
using Xunit;

namespace GartaTro.AssetType.Ssh.Tests
{
    [Collection("ssh host")]
    public class SshElevationTests
    {
        private static readonly IProgress<IProgressDetails> NoProgress = new Progress<IProgressDetails>();
        private readonly SshHostFixture _host;

        public SshElevationTests(SshHostFixture host)
        {
            _host = host;
        }

        [Fact]
        public async Task Command_RunsElevatedWithSuAsWritten()
        {
            var adaptor = await _host.Connect(_host.Config(elevation: "su"));
            var factory = SshCommandFactory.CreateFactory(new SshConfig
            {
                ElevationMethod = ElevationMethod.Su,
                SuUsername = _host.User,
                SuPassword = new NetworkCredential(string.Empty, _host.Password).SecurePassword
            });

            Assert.Equal("b", await adaptor.QueryAsync<string>(factory.CreateElevatedCommand("echo a b | awk '{print $2}'"), NoProgress, CancellationToken.None));
        }
    }
}

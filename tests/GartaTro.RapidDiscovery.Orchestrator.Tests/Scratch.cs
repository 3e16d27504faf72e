using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Session;
using GartaTro.RapidDiscovery.Orchestrator;
using Newtonsoft.Json;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
    private readonly ITestOutputHelper _out;
    public Scratch(ITestOutputHelper o) { _out = o; }

    [Fact]
    public async Task Sweep()
    {
        var session = new CollectorSession(new MetaConfiguration());
        foreach (var a in session.AssetTypes) _out.WriteLine(a.Id + " " + a.Name);
        var o = new RapidDiscoveryOrchestrator(session);
        var devices = await o.DoNetworkDiscovery(new[] { IPAddress.Parse("127.0.0.1") }, "127.0.0.1/30", null, CancellationToken.None);
        _out.WriteLine(JsonConvert.SerializeObject(devices, Formatting.Indented));
    }
}

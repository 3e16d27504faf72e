/*
 * Contract for one storage system connection that posts XML requests and runs text commands, both
 * asynchronously with progress reporting and cancellation. RunCommand's timeout defaults to 30
 * seconds and its transformer to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.AssetType.NetApp.Helper
{
    public interface INetAppConnector : IDisposable
    {
        string InstanceId { get; }
        Task<XElement> PostXmlRequest(XElement xmlRequest, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional);
        Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs=30, Func<string, string> responseTransformer = null);
    }
}

/*
 * Describes a connection to an array that sends XML requests and runs text commands, both
 * asynchronously with progress reporting and cancellation.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GartaTro.AssetType.NetApp.Helper
{
    public interface INetAppConnector : IDisposable
    {
        string InstanceId { get; }

        Task<XElement> PostXmlRequest(XElement xmlRequest, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool optional);

        /// <summary>
        /// commandTimeoutSecs defaults to 30 and responseTransformer defaults to null.
        /// </summary>
        Task<string> RunCommand(string command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken, bool isOptional, uint commandTimeoutSecs = 30, Func<string, string> responseTransformer = null);
    }
}

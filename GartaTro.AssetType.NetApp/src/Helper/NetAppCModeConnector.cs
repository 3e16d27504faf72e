/*
 * Talks to a NetApp system in two ways: shell commands over SSH, and XML requests posted over HTTP
 * or HTTPS to the system's admin servlet. The constructor checks the configuration and builds one
 * SSH ConnectionInfo and one HttpHandler with basic authentication, both from the same user and
 * password. It keeps an SSH client that RunCommand creates and reconnects on demand through
 * SshClientHelper. RunCommand retries connection-level failures and maps exit statuses to a
 * result, a null or an exception, while PostXmlRequest makes a single attempt and parses the reply
 * as XML. Dispose and the finalizer close the SSH client under a lock.
 */
using GartaTro.AssetType.NetApp.Contracts;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Renci.SshNet;
using Renci.SshNet.Async;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GartaTro.AssetType.NetApp.Helper
{
    [ExcludeFromCodeCoverage]
    public class NetAppCModeConnector : INetAppConnector
    {
        /// <summary>
        /// UseHttp can only be set inside this assembly; when it is false, requests use https.
        /// </summary>
        private string Protocol => _config.UseHttp ? "http" : "https";
        private string Uri => Protocol + "://" + _config.Host + "/servlets/netapp.servlets.admin.XMLrequest_filer";
        public string InstanceId { get; }
        protected readonly ITrace _trace;
        /// <summary>
        /// Number of retries after the first attempt, so RunCommand makes up to four attempts. The
        /// 7-Mode subclass shares this value.
        /// </summary>
        protected readonly int _maxRetries = 3;
        /// <summary>
        /// Built once from Host, Port, User and Password, and every SshClientHelper in this class
        /// and its subclass connects with it.
        /// </summary>
        protected readonly ConnectionInfo _conInfo;
        /// <summary>
        /// Created on first use and shared by RunCommand and Dispose; it is null until the first
        /// command runs unless one is injected.
        /// </summary>
        private INetAppSshClient _netAppSshClient;

        /// <summary>
        /// Serializes Dispose(bool) calls on this instance.
        /// </summary>
        readonly object _targetLock = new object();

        private readonly AssetType.NetApp.Config.NetAppConfig _config;

        /// <summary>
        /// Holds the HTTP settings for PostXmlRequest: certificate checking, basic auth and, if
        /// configured, the timeout.
        /// </summary>
        private HttpHandler _httpHandler = new HttpHandler();
        /// <summary>
        /// A helper kept for the object's lifetime, used by Dispose and by RunCommand's
        /// connection-failure handler, as opposed to the per-call helper RunCommand creates.
        /// </summary>
        private SshClientHelper _netAppSsh;

        public NetAppCModeConnector(string instanceId, ITrace traceLog, AssetType.NetApp.Config.NetAppConfig config, INetAppSshClient netAppSshClient)
        {
            Enforce.NotNull(traceLog, nameof(traceLog));
            Enforce.NotNull(config, nameof(config));
            // Host, User and Password are all required because they feed both the SSH connection
            // and HTTP basic auth.
            Enforce.NotNull(config.Host, nameof(config.Host));
            Enforce.NotNull(config.User, nameof(config.User));
            Enforce.NotNull(config.Password, nameof(config.Password));

            _config = config;
            InstanceId = instanceId;

            // Wraps the supplied trace so every message carries the instance id followed by "
            // Connector".
            _trace = new ContextLogger(traceLog, instanceId + " Connector");
            // A zero port means unset and becomes 22; this also changes the caller's config
            // object.
            if (config.Port == 0) config.Port = 22;
            _conInfo = new ConnectionInfo(config.Host, config.Port, config.User, new PasswordAuthenticationMethod(config.User, config.Password));
            _trace.Info($"Instantiated SSH connector to {config.Host}:{config.Port} as {config.User}.");

            _httpHandler.IgnoreCertValidation = config.IgnoreServerCertificateErrors;
            _httpHandler.BasicAuth = new BasicAuth(config.User, config.Password);
            // A zero timeout keeps the handler's own default; for example, a setting of 90 seconds
            // becomes 90000 ms.
            if (config.RequestTimeoutSeconds > 0)
                _httpHandler.TimeOutInMilliseconds = (int)config.RequestTimeoutSeconds * 1000;

            _netAppSshClient = netAppSshClient;
            _netAppSsh = new SshClientHelper(_trace, _conInfo);
        }

        /// <summary>
        /// No client is passed, so the first RunCommand creates one.
        /// </summary>
        public NetAppCModeConnector(string instanceId, ITrace traceLog, AssetType.NetApp.Config.NetAppConfig config)
            :this(instanceId, traceLog, config, null)
        { }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~NetAppCModeConnector()
        {
            Dispose();
        }

        /// <summary>
        /// Makes up to _maxRetries + 1 attempts, each racing the command against a
        /// commandTimeoutSecs delay. Timeouts, invalid results, authentication errors and
        /// cancellation end the call, while connection errors and other errors are retried. Failed
        /// exit statuses are reported with the command's standard output.
        /// </summary>
        public virtual async Task<string> RunCommand(string command,
            IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken,
            bool isOptional, uint commandTimeoutSecs = 30,
            Func<string, string> responseTransformer = null)
        {
            Enforce.NotNull(command, "command");
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, _trace);
            Exception cmdException = null;
            progress.NextStep("Executing " + command + "...");
            // A per-call helper that supplies the client; the connection-failure handler below
            // closes the client through _netAppSsh instead.
            SshClientHelper netAppSshHelper = new SshClientHelper(_trace, _conInfo);
            for (int attempt = 0; attempt <= _maxRetries; attempt++)
                try
                {
                    // Keeps the returned client, which is a new one when the field was null.
                    _netAppSshClient = netAppSshHelper.GetSshClient(_netAppSshClient);
                    try
                    {
                        using var cmd = _netAppSshClient.CreateCommand(command);
                        cancellationToken.ThrowIfCancellationRequested();
                        DateTime startTime = DateTime.UtcNow;
                        var cmdTask = cmd.ExecuteAsync();
                        // The delay also completes when the token is cancelled, so cancellation
                        // takes this branch and becomes an OperationCanceledException just after.
                        if ((await Task.WhenAny(cmdTask, Task.Delay(TimeSpan.FromSeconds(commandTimeoutSecs), cancellationToken))) != cmdTask)
                        {
                            var elapsed = (DateTime.UtcNow - startTime);
                            cmd.CancelAsync();
                            cancellationToken.ThrowIfCancellationRequested();
                            _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command '{command}' timeout after {elapsed}");
                            throw new NetAppTimeoutException(command);
                        }

                        var _ = await cmdTask;
                        switch (cmd.ExitStatus)
                        {
                            case 0:
                                var response = cmd.Result;
                                // Blank output with exit status 0 is not accepted for required
                                // commands, and the InvalidOperationException thrown here is not
                                // retried.
                                if (string.IsNullOrWhiteSpace(response))
                                {
                                    if (isOptional)
                                    {
                                        _trace.Debug($"ssh command '{command}' successful (elapsed: {(DateTime.UtcNow - startTime)}). Empty/Response Response.");
                                        return null;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException("Non-Optional Command " + command + " did not return any response");
                                    }
                                }

                                _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Response:\n{response}");

                                if (responseTransformer != null)
                                {
                                    // Passes is7Mode as false. The validator may turn a blank
                                    // transformed result into null or an exception.
                                    return ResponseValidator.Validate(command, response, _trace, false, isOptional, responseTransformer);
                                }
                                return response;
                            // Exit status 124 is logged and handled as a timeout:
                            // NetAppTimeoutException for required commands and null for optional
                            // ones.
                            case 124:
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"The command '{command}' timeout after {commandTimeoutSecs}secs in the" +
                                    " array, thus critical worksheets, tabs on viewer and PPTX missing caused the project failure. We recommend opening a ticket with GartaTro Support <Support Link>");
                                if (!isOptional)
                                {
                                    throw new NetAppTimeoutException(command);
                                }

                                return null;

                            default:
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"The command '{command}' didnt run successfully in the array, thus critical worksheets, tabs on viewer and PPTX missing caused the project failure. We recommend opening a ticket with GartaTro Support <Support Link>");
                                if (!isOptional)
                                {
                                    // Uses the command's standard output as the message, where the
                                    // 7-Mode version uses its error stream.
                                    throw new InvalidOperationException(cmd.Result);
                                }

                                return null;
                        }
                    }
                    finally
                    {
                        // Runs on every attempt, whether it succeeds or not.
                        progress.Complete("SSH command Executed");
                    }
                }
                catch (OperationCanceledException) { throw; }
                catch (NetAppTimeoutException) { if (isOptional) return null; else throw; }
                catch (InvalidOperationException) { if (isOptional) return null; else throw; }
                catch (NetAppAuthenticationException) { throw; }
                catch (NetAppConnectionException ce)
                {
                    // Only this handler and the generic one below let the loop continue. The
                    // handlers above either rethrow or return null for optional commands, so
                    // timeouts, authentication failures and cancellation are never retried.
                    _netAppSsh.CloseSsh(_netAppSshClient);
                    _trace.Warn("Failed to Connect while executing command " + command + ". Retrying...", ce); cmdException = ce;
                }
                catch (Exception ce)
                {
                    // Any other error, such as an exception from the command task, is recorded and
                    // retried.
                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, "Failed to Execute command " + command + ". Retrying...", ce);
                    cmdException = ce;
                }

            // Reached only when every attempt ended in a retryable error.
            netAppSshHelper.CloseSsh(_netAppSshClient);
            // Optional commands end with null, and required ones rethrow the last recorded error.
            if (isOptional) { _trace.Warn($"Failed to Execute OPTIONAL command {command} after retrying {_maxRetries} times.", cmdException); return null; }
            else { _trace.Error($"Failed to Execute command {command} after retrying {_maxRetries} times.", cmdException); if (cmdException != null && !isOptional) throw cmdException; return null; }
        }

        /// <summary>
        /// Posts the request's XML text as UTF-8 to Uri, allowing TLS 1.1 or 1.2, and returns the
        /// parsed root element. There is no retry, so any exception from the handler or the parser
        /// reaches the caller.
        /// </summary>
        public async Task<XElement> PostXmlRequest(XElement xmlRequest,
                                                    IProgress<IProgressDetails> progressReport,
                                                    CancellationToken cancellationToken,
                                                    bool optional)
        {
            Enforce.NotNull(xmlRequest, nameof(xmlRequest));
            StepProgressHandler progress = new StepProgressHandler(progressReport, 2, _trace);
            try
            {
                var startTime = DateTime.UtcNow;

                progress.NextStep("Performing Post request...");

                var result = await _httpHandler.PostVerboseAsync(Uri,
                new StringContent(xmlRequest.ToString(), Encoding.UTF8),
                SslProtocols.Tls11 | SslProtocols.Tls12);

                // A non-success status returns null when the request is optional and throws
                // InvalidOperationException otherwise; the response payload is logged in both
                // cases.
                if (!_httpHandler.IsSuccessStatus(result.StatusCode))
                {
                    string responseMessage = result.ContentString;
                    _trace.Error($"Failed POST with status code {result.StatusCode} - {result.Message} - Response Payload: {responseMessage}");

                    if (optional)
                        return null;

                    throw new InvalidOperationException(
                        $"Failed POST with status code {result.StatusCode} - {result.Message}");
                }

                progress.NextStep("Reading result...");
                // Malformed XML makes XElement.Parse throw, and that exception reaches the caller.
                var xml = XElement.Parse(result.ContentString);
                var procTime = DateTime.UtcNow - startTime;

                _trace.Debug($"Execution time: {procTime}");

                progress.Complete();

                return xml;
            }
            finally
            {
                // Marks progress complete on the error paths as well.
                progress.Complete();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// In this class it is called only from Dispose(), and so also from the finalizer, with
        /// true; it closes the client under _targetLock.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (_targetLock)
            {
                // Does nothing when no client has been created.
                _netAppSsh?.CloseSsh(_netAppSshClient);
            }
        }
    }
}

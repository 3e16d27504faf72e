/*
 * Runs commands on a storage array over SSH and posts XML requests to its HTTP(S) admin servlet.
 * Both channels share one configuration, one set of credentials and one trace context. The
 * constructor validates the configuration, defaults the SSH port, builds the SSH connection info
 * and sets up the HTTP handler with basic authentication, certificate handling and a timeout.
 * RunCommand puts each SSH command under a per-call timeout inside a bounded retry loop. Empty
 * output, non-zero exit codes and timeouts become a null result for optional commands or an
 * exception for required ones. PostXmlRequest sends one XML document and parses the reply, and
 * disposal closes the SSH session under a lock.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using GartaTro.AssetType.NetApp.Config;
using GartaTro.AssetType.NetApp.Exceptions;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using Renci.SshNet;
using Renci.SshNet.Async;

namespace GartaTro.AssetType.NetApp.Helper
{
    [ExcludeFromCodeCoverage]
    public class NetAppCModeConnector : INetAppConnector, IDisposable
    {
        private readonly NetAppConfig _config;
        protected readonly ITrace _trace;
        /// <summary>
        /// Counts retries after the first attempt: RunCommand loops from 0 up to this value
        /// inclusive, so 3 gives four SSH attempts in total.
        /// </summary>
        protected readonly int _maxRetries = 3;
        /// <summary>
        /// Serializes Dispose so an explicit call and the finalizer cannot close the SSH session at
        /// the same time.
        /// </summary>
        private readonly object _targetLock = new object();
        protected readonly ConnectionInfo _conInfo;
        private HttpHandler _httpHandler = new HttpHandler();
        private string uri  => Protocol + @"://" + this._config.Host + @"/servlets/netapp.servlets.admin.XMLrequest_filer";
        /// <summary>
        /// Passed to SshClientHelper when opening and closing sessions; the three-argument
        /// constructor leaves it null.
        /// </summary>
        private Contracts.INetAppSshClient _netAppSshClient;
        public string InstanceId { get; }
        private string Protocol => _config.UseHttp ? Uri.UriSchemeHttp : Uri.UriSchemeHttps;
        /// <summary>
        /// Long-lived helper used to close the session after connection failures and on dispose,
        /// while RunCommand builds its own helper to open connections.
        /// </summary>
        private SshClientHelper _netAppSsh;

        public NetAppCModeConnector(string instanceId, ITrace traceLog, NetAppConfig config, Contracts.INetAppSshClient netAppSshClient)
        {
            // The logger, configuration, host, user and password are checked before use; the
            // instance id is not checked and only becomes part of the trace context name.
            Enforce.NotNull(traceLog, "traceLog");
            Enforce.NotNull(config, "config");
            Enforce.NotNull(config.Host, "Host");
            Enforce.NotNull(config.User, "User");
            Enforce.NotNull(config.Password, "Password");
            _config = config;
            InstanceId = instanceId;
            _trace = new ContextLogger(traceLog, $"{instanceId} Connector");

            // A port of 0 counts as unset, and the default is written back into the passed
            // configuration object, so the caller's config sees it too.
            if (config.Port == 0) // Set the port needed for SSH Access
            {   
                config.Port = 22;
            }
            // Password authentication uses the same user and password that HTTP basic auth
            // receives below.
            _conInfo = new ConnectionInfo(
                host: config.Host,
                port: (int) config.Port,
                username: config.User,
                authenticationMethods: new PasswordAuthenticationMethod(config.User, config.Password)
            );
            _trace.Info($"Instantiated SSH connector to {config.Host}:{config.Port} as {config.User}.");
            _httpHandler.IgnoreCertValidation = config.IgnoreServerCertificateErrors;
            _httpHandler.BasicAuth = new BasicAuth(config.User, config.Password);
            // Only positive values override the handler's default, converted from seconds to
            // milliseconds, e.g. 45 becomes 45000.
            if (config.RequestTimeoutSeconds > 0)
            {
                _httpHandler.TimeOutInMilliseconds = (int)config.RequestTimeoutSeconds * 1000;
            }
            _netAppSshClient = netAppSshClient;
            _netAppSsh = new SshClientHelper(_trace, _conInfo);

        }

        /// <summary>
        /// Builds a connector without an injected SSH client, so null is handed to the SSH helper.
        /// </summary>
        public NetAppCModeConnector(string instanceId, ITrace traceLog, NetAppConfig config)
            : this(instanceId, traceLog, config, null)
        {
        }

        /// <summary>
        /// Returns the command's output, passed through ResponseValidator when a transformer is
        /// given. The isOptional flag decides whether a failure yields null or an exception, and
        /// only connection failures and unexpected exceptions are retried.
        /// </summary>
        public virtual async Task<string> RunCommand(
                string command, 
                IProgress<IProgressDetails> progressReport,
                CancellationToken cancellationToken,
                bool isOptional,
                uint commandTimeoutSecs = 30,
                Func<string,string> responseTransformer = null
            )
        {
            Enforce.NotNull(command, "command");

            // Two-step progress: the first step is announced here, and Complete runs in the
            // finally block after every attempt.
            var progress = new StepProgressHandler(progressReport, nSteps: 2, _trace);
            Exception internalException = null;
            progress.NextStep($"Executing {command}...");

            SshClientHelper netAppSshHelper = new SshClientHelper(this._trace, this._conInfo);
            for (var attempt = 0; attempt <= _maxRetries; attempt++)
            {
                try
                {
                    // A fresh command object is created for each attempt and disposed when that
                    // attempt ends.
                    using (var cmd = netAppSshHelper.GetSshClient(this._netAppSshClient).CreateCommand(command))
                    {
                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            var startTime = DateTime.UtcNow;
                            // define the Ssh Client Command executer and the ExecuteAsync to get the result from the command
                            var exec = cmd.ExecuteAsync();
                            // Races the command against a delay of commandTimeoutSecs that also
                            // observes the token, so cancellation ends the wait early; with the
                            // default 30, a command still running after 30 seconds loses the race.
                            var task = await Task.WhenAny(exec, Task.Delay(TimeSpan.FromSeconds(commandTimeoutSecs), cancellationToken));
                            if (task != exec)
                            {
                                var elapsed = DateTime.UtcNow - startTime;
                                // The command is cancelled first; if the token was cancelled, the
                                // next line throws OperationCanceledException, which the outer
                                // catch rethrows without retrying.
                                cmd.CancelAsync();
                                cancellationToken.ThrowIfCancellationRequested();
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"ssh command \'{command}\' timeout after {elapsed}");
                                // The outer handler returns null for optional commands and
                                // rethrows for required ones, so local timeouts are never retried.
                                throw new NetAppTimeoutException(command);
                            }

                            // Awaiting the finished task surfaces any exception raised during
                            // execution.
                            await exec;
                            if (cmd.ExitStatus == 0)
                            {
                                var response = cmd.Result;
                                // Whitespace-only output counts as empty; the exception thrown for
                                // a required command reaches the InvalidOperationException handler
                                // and is rethrown without retrying.
                                if (string.IsNullOrWhiteSpace(response))
                                {
                                    if(isOptional)
                                    {
                                        _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Empty/Response Response.");
                                        return null;
                                    }
                                    else
                                    {
                                        throw new InvalidOperationException($"Non-Optional Command {command} did not return any response");
                                    }
                                }
                                _trace.Debug($"ssh command '{command}' successful (elapsed: {DateTime.UtcNow - startTime}). Response:\n{response}");
                                // With no transformer the raw output is returned; otherwise the
                                // validator also receives the trace, false and the optional flag.
                                return responseTransformer == null ? response : ResponseValidator.Validate(command, response, _trace, false, isOptional, responseTransformer);
                            }
                            else if(cmd.ExitStatus == 124)
                            {
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"The command '{command}' timeout after {commandTimeoutSecs}secs in the" +
                                    $" array, thus critical worksheets, tabs on viewer and PPTX missing caused the project failure. We recommend opening a ticket with GartaTro Support <Support Link>");
                                if (isOptional)
                                {
                                    return null;
                                }
                                else
                                {
                                    throw new NetAppTimeoutException(command);
                                }
                            }
                            else if(!isOptional)
                            {
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error,$"The command '{command}' didnt run successfully in the array, thus critical worksheets, tabs on viewer and PPTX missing caused the project failure. We recommend opening a ticket with GartaTro Support <Support Link>");
                                throw new InvalidOperationException(cmd.Result);
                            }
                            else
                            {
                                _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, $"The command '{command}' didnt run successfully in the array, thus critical worksheets, tabs on viewer and PPTX missing caused the project failure. We recommend opening a ticket with GartaTro Support <Support Link>");
                                return null;
                            }
                        }
                        finally
                        {
                            // Runs on every attempt, whether it returns or throws.
                            progress.Complete("SSH command Executed");
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancellation propagates at once and stops the retry loop.
                    throw;
                }
                catch(NetAppTimeoutException)
                {
                    if (isOptional)
                    {
                        return null;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch(InvalidOperationException)
                {
                    if (isOptional)
                    {
                        return null;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (NetAppAuthenticationException) // No sense to Retry when authentication error
                {
                    throw;
                }
                catch (NetAppConnectionException connectionException)
                {
                    _netAppSsh.CloseSsh(this._netAppSshClient);
                    _trace.Warn("Failed to Connect while executing command " + command + ". Retrying...", connectionException);
                    internalException = connectionException;
                }
                catch(Exception ex)
                {
                    // Any other exception is logged and retried, with the latest one kept for
                    // after the loop.
                    _trace.Log(isOptional ? LogLevel.Warn : LogLevel.Error, "Failed to Execute command " + command + ". Retrying...", ex);
                    internalException = ex;
                }
             }

             netAppSshHelper.GetSshClient(this._netAppSshClient);
             
             // Reached only after every attempt failed; optional commands yield null instead of
             // the kept exception.
             if (isOptional)
             {
                _trace.Warn($"Failed to Execute OPTIONAL command {command} after retrying {_maxRetries} times.", internalException);
                return null;
             }

            _trace.Error($"Failed to Execute command {command} after retrying {_maxRetries} times.", internalException);
            // Required commands throw the last exception recorded by the retry loop.
            if (internalException != null && !isOptional)
            {
                throw internalException;
            }
            return null;
        }
        
        /// <summary>
        /// Sends the request as UTF-8 string content to uri, allowing TLS 1.1 or 1.2, and parses
        /// the body as XML. A non-success status returns null when optional and throws otherwise,
        /// and this method does not retry.
        /// </summary>
        public async Task<XElement> PostXmlRequest(XElement xmlRequest, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken,bool optional)
        {
            Enforce.NotNull(xmlRequest, "xmlRequest");
            var progress = new StepProgressHandler(progressReport, nSteps: 2, _trace);
            try
            {
                var start = DateTime.UtcNow;
                progress.NextStep("Performing Post request...");
                var xmlContent = new StringContent(xmlRequest.ToString(), Encoding.UTF8);
                var response = await _httpHandler.PostVerboseAsync(uri, xmlContent, SslProtocols.Tls11 | SslProtocols.Tls12);
                if (!_httpHandler.IsSuccessStatus(response.StatusCode))
                {
                    var errBody = response.ContentString;
                    _trace.Error($"Failed POST with status code {response.StatusCode} - {response.Message} - Response Payload: {errBody}");
                    if (optional)
                    {
                       return null;
                    }
                    else
                         throw new InvalidOperationException($"Failed POST with status code {response.StatusCode} - {response.Message}");
                }
                progress.NextStep("Reading result...");
                // XElement.Parse throws when the body is not well-formed XML, and that exception
                // propagates.
                var root = XElement.Parse(response.ContentString);

                var execTime = DateTime.UtcNow - start;
                _trace.Debug($"Execution time: {execTime}");

                progress.Complete();
                return root;
            }
            finally
            {
                // Completes progress even when posting or parsing throws.
                progress.Complete();
            }
        }

        #region IDisposable Support

        ~NetAppCModeConnector()
        {
            // Finalization goes through the public Dispose, which also calls GC.SuppressFinalize.
            Dispose();
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock(_targetLock)
            {
                // The session is closed through the long-lived helper; the disposing flag is not
                // consulted, so explicit disposal and finalization do the same work.
                this._netAppSsh?.CloseSsh(this._netAppSshClient);
            }
        }
        #endregion IDisposable Support
    }
}

/*
 * Runs WMI queries and provider method calls against one host and turns the returned management
 * objects into JSON tokens or app records. The constructor fixes the credentials once. Every
 * public call then gets a connected ManagementScope from GetScopedConnection, which caches one
 * connection per namespace string behind a single-entry semaphore. Query connects and handles
 * errors, then hands the search to ExecuteQuery on a worker thread, while QueryOne, QueryValues
 * and QueryValue reshape its result. The registry, VM summary and disk state methods call WMI
 * methods directly and report progress in steps through StepProgressHandler. Calls marked optional
 * log failures quietly and return null or an empty array instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.Exceptions;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.AssetType.Wmi.Resources;
using GartaTro.AssetType.Wmi.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.Wmi.Connector
{
    [ExcludeFromCodeCoverage]
    public class WmiConnector : IWmiConnector
    {
        /// <summary>
        /// Shared by every scope this instance opens, so the credentials set in the constructor
        /// apply to all of its connections.
        /// </summary>
        private readonly ConnectionOptions _options = new();
        /// <summary>
        /// Keyed by the scope string. A null value records a namespace the server reported as
        /// invalid, so later calls for it return null without connecting again.
        /// </summary>
        private readonly Dictionary<string, ManagementScope> _scopedConnections = new();
        private readonly string _hostname;
        /// <summary>
        /// An initial count of 1 makes this a lock around the cache and the connect. Two callers
        /// asking for the same new scope at once therefore cannot both connect and both add the
        /// key, which would make Dictionary.Add throw.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new(1);

        public WmiConnector(ITrace trace, string hostname, string user, SecureString password)
        {
            // A blank host becomes ".", the local machine in WMI paths; for example a null
            // hostname with scope root\cimv2 connects to \\.\root\cimv2.
            _hostname = string.IsNullOrWhiteSpace(hostname) ? "." : hostname;
            // The log context uses the hostname as passed rather than the "." substitute, and
            // shows <CurrentUser> when no user is given.
            Trace = new ContextLogger(trace, ($"{user ?? "<CurrentUser>"}@{hostname}"));

            // With no user name, the connection runs as the calling identity with impersonation
            // allowed; with one, the given name and password are sent. Both paths request
            // PacketPrivacy authentication.
            if (string.IsNullOrWhiteSpace(user))
            {
                _options.Impersonation = ImpersonationLevel.Impersonate;
                _options.Authentication = AuthenticationLevel.PacketPrivacy;
            }
            else
            {
                _options.Authentication = AuthenticationLevel.PacketPrivacy;
                _options.Username = user;
                _options.SecurePassword = password;
            }
        }

        private ITrace Trace { get; }

        /// <summary>
        /// Returns the cached or freshly connected scope for a namespace, or null when the server
        /// reports that namespace as invalid. Other failures are translated into connector
        /// exceptions, so callers can tell access, target and general failures apart.
        /// </summary>
        private async Task<ManagementScope> GetScopedConnection(string scope, CancellationToken cancellationToken)
        {
            // A cancellation while waiting throws before the try block, so the finally does not
            // release a slot that was never taken.
            await _semaphore.WaitAsync(cancellationToken);
            try
            {
                if (_scopedConnections.TryGetValue(scope, out var scopeConnection))
                {
                    return scopeConnection;
                }

                // This is checked only on a cache miss, so a cached scope is still returned after
                // cancellation has been requested.
                cancellationToken.ThrowIfCancellationRequested();

                scopeConnection = new ManagementScope($@"\\{_hostname}\{scope}", _options);
                // Connect blocks, so it runs on the thread pool. The token only stops the task
                // from starting; it does not interrupt a connect already under way.
                await Task.Run(() => scopeConnection.Connect(), cancellationToken);

                // The entry is added only after Connect succeeds, so a failed connect leaves no
                // entry and the next call tries again.
                _scopedConnections.Add(scope, scopeConnection);
                return scopeConnection;
            }
            catch (UnauthorizedAccessException e)
            {
                throw new WmiConnectorAuthorizationException(Language.GetScopedConnection_Unauthorized, e);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw new WmiConnectorInvalidTargetException(Language.GetScopedConnection_InvalidTarget, ex);
            }
            catch (OperationCanceledException)
            {
                // This clause must come before the general catch, which would otherwise wrap
                // cancellation in a WmiConnectorException.
                throw;
            }
            catch (ManagementException e) when (e.ErrorCode == ManagementStatus.InvalidNamespace)
            {
                // The missing namespace is cached as null, so every later call with this scope
                // returns null at the TryGetValue check.
                _scopedConnections.Add(scope, null);
                return null;
            }
            catch (Exception e)
            {
                throw new WmiConnectorException(string.Format(Language.GetScopedConnection_Failed, e.Message), e);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Copies each property that has a value and a non-blank name into a JObject. A property
        /// whose value cannot be converted is logged and left out rather than failing the whole
        /// object. Returns null, not an empty object, when nothing was copied.
        /// </summary>
        private JToken ToJSon(ManagementBaseObject o)
        {
            var res = new JObject();
            foreach (var property in o.Properties)
            {
                if (property.Value is not null && !string.IsNullOrWhiteSpace(property.Name))
                {
                    try
                    {
                        res.Add(property.Name, JToken.FromObject(property.Value));
                    }
                    catch (Exception exception)
                    {
                        Trace.Error($"Unable to read property {property.Name} due to Exception", exception);
                    }
                }
            }

            return res.HasValues ? res : null;
        }

        /// <summary>
        /// Asks Query for at most one record and returns it only if it is a JObject. A null result
        /// from an optional failure, or no rows at all, gives null.
        /// </summary>
        public async Task<JToken> QueryOne(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            var obj = await Query(scope, queryString, 1, progress, cancellationToken, optional);
            return obj?.FirstOrDefault() is JObject result ? result : null;
        }

        /// <summary>
        /// Runs a WQL query on a namespace and returns up to maxRecords non-empty objects as JSON.
        /// Progress has three steps: connecting happens here, while querying and reading happen in
        /// ExecuteQuery.
        /// </summary>
        public async Task<JArray> Query(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            ManagementScope scopedConn = null;
            StepProgressHandler queryProgress = new(progress, 3, Trace);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                Trace.Debug($"WMI Query [{queryString}] on [{scope}]...");
                // Zero is read as no limit; for example, maxRecords 0 is raised to uint.MaxValue
                // before the countdown in ExecuteQuery starts.
                if (maxRecords == 0)
                {
                    maxRecords = uint.MaxValue;
                }

                queryProgress.NextStep(Language.Query_Connecting);
                scopedConn = await GetScopedConnection(scope, cancellationToken);
                // Null means the namespace was reported invalid and is now cached as missing.
                if (scopedConn == null)
                {
                    Trace.Log(optional ? LogLevel.Debug : LogLevel.Warning, "scope namespace " + scope + " not available");

                    // An optional query on a missing namespace yields an empty array, whereas an
                    // optional query that fails in any other way yields null.
                    if (optional)
                    {
                        return new JArray();
                    }

                    // This exception is caught by the WmiConnectorException clause below, which
                    // logs it at Error level and rethrows it.
                    throw new WmiConnectorException(Language.GetScopedConnection_Failed);
                    // Scope not available and optional required to be available
                }

                // ExecuteQuery enumerates synchronously, so it is moved off the caller's thread.
                // maxRecords is captured by the lambda and passed by reference, and ExecuteQuery
                // counts it down.
                return await Task.Run(() => ExecuteQuery(queryString, ref maxRecords, cancellationToken, queryProgress, scopedConn));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (WmiConnectorAuthorizationException)
            {
                // Authorization and invalid-target failures are rethrown untouched, so callers see
                // them even when optional is set.
                throw;
            }
            catch (WmiConnectorInvalidTargetException)
            {
                throw;
            }
            catch (WmiConnectorException e)
            {
                // This is already a connector exception, so a required query rethrows it
                // unwrapped, and an optional query logs it at Verbose level and returns null.
                Trace.Log(optional ? LogLevel.Verbose : LogLevel.Error, "Failed WMI query " + queryString + " on scope " + scope, e);
                if (!optional)
                {
                    throw;
                }

                return null;
            }
            catch (Exception e)
            {
                Trace.Log(optional ? LogLevel.Verbose : LogLevel.Error, "Failed WMI query " + queryString + " on scope " + scope, e);
                if (!optional)
                {
                    // Any other failure is wrapped, so callers of a required query only need to
                    // handle connector exception types.
                    throw new WmiConnectorException(Language.Query_Failed, e);
                }

                return null;
            }
            finally
            {
                // Runs on every exit, including the early empty-array return, so the progress
                // reporter is finished.
                queryProgress.Complete();
            }
        }

        /// <summary>
        /// Executes the query and converts the results one by one, checking cancellation for each
        /// item. Only objects that ToJSon turns into JSON count toward maxRecords; for example,
        /// with a limit of 2, where the first item has no readable properties, the loop stops after
        /// the third item.
        /// </summary>
        private JArray ExecuteQuery(string queryString, ref uint maxRecords, CancellationToken cancellationToken, StepProgressHandler queryProgress, ManagementScope scopedConn)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var query = new ObjectQuery(queryString);
            queryProgress.NextStep(Language.Query_Querying);
            using var searcher = new ManagementObjectSearcher(scopedConn, query);
            var res = new JArray();
            queryProgress.NextStep(Language.Query_Reading);
            // Get is where the query actually runs; the collection and the searcher are disposed
            // when the method returns.
            using var collection = searcher.Get();
            foreach (var item in collection)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var json = ToJSon(item);
                if (json != null)
                {
                    Trace.Debug($"New record of type {json.Type}: {json}");
                    res.Add(json);
                    // The limit is decremented first and then compared, so a limit of 1 stops the
                    // loop right after the first added record.
                    if (--maxRecords == 0)
                    {
                        break;
                    }
                }
            }

            queryProgress.Complete();
            Trace.Debug($"Query Result {res}");
            return res;
        }

        /// <summary>
        /// Runs Query and keeps only the first property value of each object: obj.First is the
        /// first JProperty, and its First is that property's value, so {"Name":"a","Size":3}
        /// becomes "a". A null or empty result becomes an empty array, so optional failures surface
        /// here as an empty array rather than null.
        /// </summary>
        public async Task<JArray> QueryValues(string scope, string queryString, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            JArray result = await Query(scope, queryString, maxRecords, progress, cancellationToken, optional);
            return result is not null && result.HasValues
                ? JArray.FromObject(result.Select(obj => obj.First?.First))
                : new JArray();
        }

        /// <summary>
        /// Same as the overload above, with no record limit.
        /// </summary>
        public Task<JArray> QueryValues(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            return QueryValues(scope, queryString, uint.MaxValue, progress, cancellationToken, optional);
        }

        /// <summary>
        /// Fetches at most one value and returns null when nothing came back.
        /// </summary>
        public async Task<JToken> QueryValue(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            var obj = await QueryValues(scope, queryString, 1, progress, cancellationToken, optional);
            return obj?.FirstOrDefault();
        }

        /// <summary>
        /// Overload of Query with no record limit.
        /// </summary>
        public Task<JArray> Query(string scope, string queryString, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            return Query(scope, queryString, uint.MaxValue, progress, cancellationToken, optional);
        }

        /// <summary>
        /// Lists the subkeys of subKeyName through StdRegProv.EnumKey, then reads the DisplayName
        /// and DisplayVersion string values of each subkey. Subkeys with a blank DisplayName, or a
        /// DisplayName that contains any ignore entry (a case-sensitive substring match), are
        /// skipped. Only entries that are kept count toward maxRecords.
        /// </summary>
        public async Task<IEnumerable<WmiAppInformation>> GetRegistryValues(string scope, string subKeyName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, string[] ignore = null, uint maxRecords = uint.MaxValue)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var getAppsProgress = new StepProgressHandler(progress, 3, Trace);
            getAppsProgress.NextStep();
            // Unlike Query, nothing here is wrapped or made optional. If the namespace was cached
            // as missing, a WmiConnectorException is thrown.
            var scopedConn = await GetScopedConnection(scope, cancellationToken);
            if (scopedConn == null)
            {
                throw new WmiConnectorException(Language.GetScopedConnection_Failed);
            }

            using ManagementClass reg = new(scopedConn, new ManagementPath("StdRegProv"), null);
            var outParams = reg.GetMethodParameters("EnumKey");
            // The same root key value is passed to every StdRegProv call below, so the listed
            // subkeys and the per-key reads refer to the same tree.
            outParams["hDefKey"] = 2147483650;
            outParams["sSubKeyName"] = subKeyName;
            getAppsProgress.NextStep();
            cancellationToken.ThrowIfCancellationRequested();
            var results = reg.InvokeMethod("EnumKey", outParams, null);
            outParams.Dispose();
            var resp = new List<WmiAppInformation>();
            // A null result, or sNames that is not a string array, leaves keys null. That gives
            // zero sub-steps and an empty list.
            var keys = results?.Properties["sNames"].Value as string[];
            results?.Dispose();
            // The third progress step is split into one sub-step per subkey.
            var getAppsSubProgress = new StepProgressHandler(getAppsProgress.NextStepProgress(), keys?.Length ?? 0, Trace);
            foreach (var key in keys ?? Enumerable.Empty<string>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                getAppsSubProgress.NextStep(key);
                outParams = reg.GetMethodParameters("GetStringValue");
                outParams["hDefKey"] = 2147483650;
                outParams["sSubKeyName"] = $@"{subKeyName}\{key}";
                outParams["sValueName"] = @"DisplayName";
                results = reg.InvokeMethod("GetStringValue", outParams, null);
                outParams.Dispose();
                // name keeps the DisplayName result after results is reassigned below; both name
                // and version are disposed at the end of each iteration.
                using var name = results;
                outParams = reg.GetMethodParameters("GetStringValue");
                outParams["hDefKey"] = 2147483650;
                outParams["sSubKeyName"] = $@"{subKeyName}\{key}";
                outParams["sValueName"] = @"DisplayVersion";
                results = reg.InvokeMethod("GetStringValue", outParams, null);
                outParams.Dispose();
                using var version = results;
                // A null ignore array keeps every entry with a name. The version is null when that
                // result or its sValue is not a string.
                if (!string.IsNullOrWhiteSpace(name?.Properties["sValue"].Value as string) && (ignore == null || !ignore.Any(c => (name.Properties["sValue"].Value as string)?.Contains(c) ?? false)))
                {
                    resp.Add(new WmiAppInformation(name.Properties["sValue"].Value as string, version?.Properties["sValue"].Value as string));
                    if (--maxRecords == 0)
                    {
                        break;
                    }
                }
            }

            getAppsProgress.Complete();
            return resp;
        }

        /// <summary>
        /// Calls the management service's GetSummaryInformation for one VM's settings and appends
        /// each returned summary object to res as JSON. requestedInformation is passed through
        /// unchanged, and maxRecords caps how many summaries are kept.
        /// </summary>
        public async Task<JArray> GetVmSummaryInformationAsync(string scope, string vmName, uint[] requestedInformation, uint maxRecords, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            JArray res = new();
            var queryProgress = new StepProgressHandler(progress, 3, Trace);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                queryProgress.NextStep(Language.Query_Connecting);
                var scopedConn = await GetScopedConnection(scope, cancellationToken);
                using (ManagementObject vmManagementService = WmiUtilities.GetVirtualMachineManagementService(scopedConn))
                {
                    using (ManagementObject vmSettingData = WmiUtilities.GetVirtualMachine(vmName, scopedConn))
                    {
                        using (ManagementObject virtualSystemSettingData = WmiUtilities.GetVirtualMachineSettings(vmSettingData))
                        {
                            using (var inParams = vmManagementService.GetMethodParameters("GetSummaryInformation"))
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                                inParams["SettingData"] = new ManagementObject[] { virtualSystemSettingData };
                                inParams["RequestedInformation"] = requestedInformation;
                                // Invoke the GetSummaryInformation method to retrieve the summary information.
                                using ManagementBaseObject outParams = vmManagementService.InvokeMethod("GetSummaryInformation", inParams, null);
                                SetVmSummaryInformation(maxRecords, cancellationToken, outParams, queryProgress.NextStepProgress(Language.Query_Querying), res);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (WmiConnectorAuthorizationException)
            {
                throw;
            }
            catch (WmiConnectorInvalidTargetException)
            {
                throw;
            }
            catch (WmiConnectorException e)
            {
                Trace.Log(optional ? LogLevel.Verbose : LogLevel.Error, "Failed VM query Summary Informations on scope " + scope, e);
                if (!optional)
                {
                    throw;
                }

                return null;
            }
            catch (Exception ex)
            {
                // Logs the whole exception serialized as JSON at Warning level, ahead of the usual
                // failure log.
                Trace.Log(LogLevel.Warning, JsonConvert.SerializeObject(ex));
                Trace.Log(optional ? LogLevel.Verbose : LogLevel.Error, "Failed VM query Summary Informations on scope " + scope, ex);
                if (!optional)
                {
                    throw new WmiConnectorException(Language.Query_Failed, ex);
                }

                return null;
            }
            finally
            {
                queryProgress.Complete();
            }

            // Reached only when the try block completes; optional failures have already returned
            // null from the catch clauses.
            return res;
        }

        public Task<JArray> GetVmSummaryInformationAsync(string scope, string vmName, uint[] requestedInformation, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional)
        {
            return GetVmSummaryInformationAsync(scope, vmName, requestedInformation, uint.MaxValue, progress, cancellationToken, optional);
        }

        /// <summary>
        /// Reads the SummaryInformation array from the method output into res. A null output or a
        /// non-zero ReturnValue throws ManagementException, which the caller's general catch wraps
        /// in WmiConnectorException unless the call is optional.
        /// </summary>
        private void SetVmSummaryInformation(uint maxRecords, CancellationToken cancellationToken, ManagementBaseObject outParams, IProgress<IProgressDetails> progress, JArray res)
        {
            var setProgress = new StepProgressHandler(progress, 1, Trace);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (outParams == null || (uint)outParams["ReturnValue"] != 0)
                {
                    throw new ManagementException("Method call GetSummaryInformation failed");
                }

                var data = (ManagementBaseObject[])outParams["SummaryInformation"];
                setProgress.NextStep(Language.Query_Reading);
                foreach (var summaryInfo in data)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // Each summary object is disposed once it has been converted.
                    using (summaryInfo)
                    {
                        // ToJSon's result is added as is, so a summary with no readable properties
                        // becomes a null entry. Every entry, including a null one, counts toward
                        // maxRecords.
                        res.Add(ToJSon(summaryInfo));
                        if (--maxRecords == 0)
                        {
                            break;
                        }
                    }
                }
            }
            finally
            {
                setProgress.Complete();
            }
        }

        /// <summary>
        /// For each storage allocation linked to the VM's settings through
        /// Msvm_SettingsDefineState, takes the first host resource path and asks the image
        /// management service for that disk's state, then adds the parsed state as JSON.
        /// Allocations without a host resource are skipped, and no record limit applies.
        /// </summary>
        public async Task<JArray> GetVmStorageStateAsync(string scope, string vmName, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = false)
        {
            JArray res = new();
            var queryProgress = new StepProgressHandler(progress, 3, Trace);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                queryProgress.NextStep(Language.Query_Connecting);
                var scopedConn = await GetScopedConnection(scope, cancellationToken);
                queryProgress.NextStep(Language.Query_Querying);
                using (ManagementObject vmManagementService = WmiUtilities.GetVirtualMachineManagementService(scopedConn))
                {
                    using var vmsettingData = WmiUtilities.GetFirst(scopedConn, vmName);
                    using var storageAllocationSettingData = vmsettingData.GetRelated("Msvm_StorageAllocationSettingData", "Msvm_SettingsDefineState", null, null, null, null, false, null);
                    queryProgress.NextStep(Language.Query_Reading);
                    cancellationToken.ThrowIfCancellationRequested();
                    foreach (ManagementObject storageAllocation in storageAllocationSettingData)
                    {
                        using (storageAllocation)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            var hostResources = storageAllocation["HostResource"] as string[];
                            if (hostResources == null || hostResources.Length == 0)
                            {
                                continue;
                            }

                            var hostResource = hostResources[0];
                            // A new image management service object is fetched and disposed for
                            // every disk.
                            using (ManagementObject imageManagementService = WmiUtilities.GetImageManagementService(scopedConn))
                            {
                                using var inParams = imageManagementService.GetMethodParameters("GetVirtualHardDiskState");
                                cancellationToken.ThrowIfCancellationRequested();
                                inParams["Path"] = hostResource;
                                // Invoke the method and obtain the return values.
                                using var outParams = imageManagementService.InvokeMethod("GetVirtualHardDiskState", inParams, null);
                                // The State output is turned into a string and parsed by
                                // VirtualHardDiskState.Parse before being converted to JSON.
                                var content = VirtualHardDiskState.Parse(outParams["State"].ToString());
                                var jcontent = JToken.FromObject(content);
                                res.Add(jcontent);
                                Trace.Log(LogLevel.Verbose, $"State content -> {content}");
                                Trace.Log(LogLevel.Verbose, $"State jcontent -> {jcontent}");
                            }
                        }
                    }
                }

                return res;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (WmiConnectorInvalidTargetException)
            {
                // Unlike the other methods, there is no clause here for
                // WmiConnectorAuthorizationException. It reaches the general catch and is wrapped,
                // or gives null when the call is optional.
                throw;
            }
            catch (WmiConnectorException e)
            {
                Trace.Log(optional ? LogLevel.Verbose : LogLevel.Error, "Failed VM query Storage State on scope " + scope, e);
                if (!optional)
                {
                    throw;
                }

                return null;
            }
            catch (Exception e)
            {
                Trace.Log(optional ? LogLevel.Verbose : LogLevel.Error, "Failed VM query Storage State on scope " + scope, e);
                if (!optional)
                {
                    throw new WmiConnectorException(Language.Query_Failed, e);
                }

                return null;
            }
            finally
            {
                queryProgress.Complete();
            }
        }
    }
}

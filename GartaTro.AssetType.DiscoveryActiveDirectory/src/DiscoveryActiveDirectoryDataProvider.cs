using GartaTro.AssetType.DiscoveryActiveDirectory.Common;
using GartaTro.AssetType.DiscoveryActiveDirectory.Contracts;
using GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Resources = GartaTro.AssetType.DiscoveryActiveDirectory.Resources;

namespace GartaTro.AssetType.DiscoveryActiveDirectory
{
    /// <summary>
    /// Talks directly to the directory and the network, so it is kept out of coverage measurement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DiscoveryActiveDirectoryDataProvider : IActiveDirectoryDataProvider
    {
        private const int AuthenticationError = -2146893044;
        /// <summary>
        /// Used both as the page size and as the size limit, so no client-side cap is applied. The
        /// server's own limits still apply.
        /// </summary>
        private const int MaxRecords = int.MaxValue;
        private const string RootPath = "RootDSE";
        private readonly string _username;
        private readonly SecureString _password;
        private readonly ActiveDirectoryOsFilter _osFilter;
        private readonly bool _excludeUnreachableDevices;
        private readonly IPAddress[] _dnsServers;

        private ITrace Trace { get; }

        public string AdPath { get; }

        public string AdDomain { get; set; }

        public DiscoveryActiveDirectoryDataProvider(ITrace trace, ActiveDirectoryConfiguration config)
        {
            Trace = new ContextLogger(trace, "Discovery Active Directory");
            // BuildAdPath may contact the domain or RootDSE, so construction can throw
            // ActiveDirectoryConnectionException.
            AdPath = BuildAdPath(config?.AdPath);
            AdDomain = ExtractAdDomain(AdPath);
            _username = config?.Username;
            _password = config?.Password;
            _osFilter = config?.OperatingSystemFilter ?? ActiveDirectoryOsFilter.Default;
            _excludeUnreachableDevices = config?.ExcludeUnreachableHosts ?? false;
            _dnsServers = config?.DnsServers;

            Trace.Debug($"Active Directory path {AdPath}");            
        }

        private static string ExtractAdDomain(string adPath)
        {
            if(string.IsNullOrWhiteSpace(adPath))
            {
                return null;
            }

            var idxDomain = adPath.IndexOf("DC=", StringComparison.InvariantCultureIgnoreCase);

            if(idxDomain == -1)
            {
                return null;
            }

            var parts = adPath.Substring(idxDomain).Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries)
                                .Where(p=>p.StartsWith("DC=",StringComparison.InvariantCultureIgnoreCase))
                                .Select(s=>s.Substring(3));

            return string.Join(".", parts);
        }

        /// <summary>
        /// Build the active directory path value
        /// </summary>
        /// <param name="inputAdPath">value coming from the asset type configuration</param>
        /// <returns>active directory path</returns>
        /// <exception cref="ActiveDirectoryConnectionException"></exception>
        private static string BuildAdPath(string inputAdPath)
        {
            //Are inputs provided from the asset type configuration
            if (string.IsNullOrWhiteSpace(inputAdPath))
            {
                //No active directory path provided, try to get the current domain name
                try
                {
                    inputAdPath = Domain.GetCurrentDomain().Name;
                }
                catch (ActiveDirectoryObjectNotFoundException)
                {
                    inputAdPath = null;
                }
            }
            else if(inputAdPath.Trim().StartsWith("LDAP:",StringComparison.InvariantCultureIgnoreCase))
            {
                //It is a LDAP://
                return inputAdPath;
            }

            //Attempt to create the directory entry for the default active directory path
            if(!string.IsNullOrWhiteSpace(inputAdPath))
            {
                var parts = inputAdPath.Split('.');

                return $"LDAP://{inputAdPath}/{string.Join(",", parts.Select(r => "DC=" + r))}";
            }
            
            // This branch runs only when no path was given and no current domain name was found.
            // The path is then taken from RootDSE's defaultNamingContext.
            try
            {
                using (var adRoot = new DirectoryEntry($"LDAP://{RootPath}"))
                {
                    //Construct the AD path from the AD default naming context if not provided in the asset type configuration
                    return $"LDAP://{adRoot.Properties["defaultNamingContext"]?.Value}";
                }
            }
            catch (Exception ex)
            {
                throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message, ex);
            }
        }

        public IEnumerable<string> GetOrganizationalUnits(CancellationToken cancellationToken)
        {
            var units = new List<string>();

            try
            {
                // With a username, the SecureString is converted to plain text through
                // NetworkCredential for the DirectoryEntry constructor. Without one, the entry
                // binds with the process identity.
                using (var searchRoot = !string.IsNullOrWhiteSpace(_username)
                    ? new DirectoryEntry(AdPath, _username, new System.Net.NetworkCredential(_username, _password).Password)
                    : new DirectoryEntry(AdPath))
                {
                    // Reading NativeObject binds to the directory now. Connection and credential
                    // errors therefore surface here, inside this try, instead of later during the
                    // search.
                    _ = searchRoot.NativeObject; //force the evaluation of the native directory entry object

                    // The search root's DN, the part of AdPath after its last '/'.
                    var rootDn = AdPath.Substring(AdPath.LastIndexOf("/") + 1);
                    using (var searcher = new DirectorySearcher(searchRoot))
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        searcher.Filter = "(objectCategory=organizationalUnit)";
                        using (var results = searcher.FindAll())
                        foreach (SearchResult record in results)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            // Only entries whose first "ou" value is exactly "Computers" are used.
                            // The result is the name of the OU that contains them, not the
                            // Computers OU itself.
                            if (record?.Properties["ou"]?[0]?.ToString() != "Computers")
                            {
                                continue;
                            }

                            //Parse the distinguishedname property to retrieve the parent OU of "Computers"
                            var distinguishedNameParts = record.Properties["distinguishedname"]?[0]?.ToString().Split(new char[] { ',' });
                            if (distinguishedNameParts == null
                                || distinguishedNameParts.Length == 0)
                            {
                                continue;
                            }

                            // Walks the distinguished name from the leaf upward and takes the
                            // first OU= segment that is not "Computers". For example,
                            // "OU=Computers,OU=Sales,DC=corp,DC=local" adds "Sales". Segments
                            // whose value itself contains '=' are skipped because they do not
                            // split into exactly two parts.
                            foreach(var distinguishedNameSegment in distinguishedNameParts)
                            {
                                var nameValue = distinguishedNameSegment.Split(new char[] { '=' });
                                if(nameValue.Length != 2
                                    || nameValue[0].ToUpper() != "OU"
                                    || nameValue[1] == "Computers")
                                {
                                    continue;
                                }

                                //this is the OU name; one nested in other OUs below the search root keeps
                                //their OU= segments ("Sales,OU=Europe"), so ParseAdPath builds its full path
                                var parentDn = string.Join(",", distinguishedNameParts.SkipWhile(s => s != distinguishedNameSegment));
                                units.Add(parentDn.EndsWith("," + rootDn, StringComparison.OrdinalIgnoreCase)
                                    ? parentDn.Substring(3, parentDn.Length - rootDn.Length - 4)
                                    : nameValue[1]);
                                break;
                            }                            
                        }
                    }
                }
            }
            catch (DirectoryServicesCOMException dsce)
            {
                // The extended error code is compared to tell a credential rejection apart from
                // other directory failures, so callers receive a distinct authentication
                // exception.
                if (dsce.ExtendedError == AuthenticationError)
                {
                    Trace.Error($"{Resources.Language.ActiveDirectoryAuthenticationError_Message} when connecting to {AdPath}", dsce);
                    throw new ActiveDirectoryAuthenticationFailedException(
                        Resources.Language.ActiveDirectoryAuthenticationError_Message,
                        dsce.InnerException);
                }
                Trace.Error($"{Resources.Language.ActiveDirectoryConnectionError_Message} when connecting to {AdPath}", dsce);
                throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message, dsce.InnerException);

            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {                
                Trace.Error($"{Resources.Language.ActiveDirectoryConnectionError_Message} when connecting to {AdPath}", ex);
                throw new ActiveDirectoryConnectionException(
                    Resources.Language.ActiveDirectoryConnectionError_Message,
                    ex);
            }

            return units.OrderBy(u => u).ToArray();
        }

        /// <summary>
        /// Safely retrieves a value from an Active Directory SearchResult record
        /// </summary>
        /// <param name="record">The SearchResult record containing Active Directory properties</param>
        /// <param name="fieldName">The name of the Active Directory attribute to retrieve (e.g., "cn", "operatingsystem")</param>
        /// <returns>
        /// The string value of the specified field if found; otherwise null.
        /// Returns null if the field doesn't exist, is empty, or if an exception occurs during retrieval.
        /// </returns>
        private static string GetSearchResultValue(SearchResult record, string fieldName)
        {
            try
            {
                // Only the first value of a multi-valued attribute is returned. Any read failure
                // becomes null, so one malformed record does not abort the whole scan.
                return record?.Properties.Contains(fieldName) == true ? record.Properties[fieldName][0]?.ToString() : null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses an Active Directory SearchResult record and converts it into a strongly-typed ComputerRecord object.
        /// This method extracts all relevant computer properties from the Active Directory record.
        /// </summary>
        /// <param name="record">The SearchResult record containing Active Directory computer properties</param>
        /// <returns>
        /// A ComputerRecord object containing the computer's properties including:
        /// ComputerName, OperatingSystem, OperatingSystemVersion, DnsHostname, Description,
        /// OperatingSystemServicePack, DisplayName, AdsPath, and DistinguishedName
        /// </returns>
        private static ComputerRecord GetComputerRecord(SearchResult record)
        {
            return new ComputerRecord()
            {
                ComputerName = GetSearchResultValue(record, "cn"),
                OperatingSystem = GetSearchResultValue(record, "operatingsystem"),
                OperatingSystemVersion = GetSearchResultValue(record, "operatingsystemversion"),
                DnsHostname = GetSearchResultValue(record, "dnshostname"),
                Description = GetSearchResultValue(record, "description"),
                OperatingSystemServicePack = GetSearchResultValue(record, "operatingsystemservicepack"),
                DisplayName = GetSearchResultValue(record, "displayname"),
                AdsPath = GetSearchResultValue(record, "adspath"),
                DistinguishedName = GetSearchResultValue(record, "distinguishedname"),
            };
        }

        /// <summary>
        /// Determines whether a computer's operating system should be included based on the configured operating system filter.
        /// This method checks if the provided OS name matches any of the enabled operating system categories in the filter.
        /// </summary>
        /// <param name="osName">The operating system name/version string to evaluate (e.g., "Windows Server 2019", "Linux Ubuntu")</param>
        /// <returns>
        /// True if the OS should be included in the results, false otherwise.
        /// Returns true if:
        /// - The filter is set to All (no filtering applied)
        /// - OS name is empty/null and "Other" is in the filter
        /// - OS name contains "linux" and "Linux" is in the filter
        /// - OS name contains "windows server" and "Server" is in the filter
        /// - OS name contains "windows" and "Windows" is in the filter
        /// - OS name doesn't contain "linux" or "windows" and "Other" is in the filter
        /// </returns>
        private bool IsOsIncludedInFilter(string osName)
        {
            // All short-circuits before the flag tests, so every record is kept, including those
            // with no operating system value.
            if(_osFilter == ActiveDirectoryOsFilter.All)
            {
                return true;
            }

            if(string.IsNullOrWhiteSpace(osName))
            {
                return (_osFilter & ActiveDirectoryOsFilter.Other) != 0;
            }

            // The checks are ordered so that any enabled category can claim the OS. A "windows
            // server" name passes with either the Server flag or the Windows flag.
            var osNameLower = osName.ToLower();
            if(osNameLower.Contains("linux") && (_osFilter & ActiveDirectoryOsFilter.Linux) != 0)
            {
                return true;
            }

            if (osNameLower.Contains("windows server") && (_osFilter & ActiveDirectoryOsFilter.Server) != 0)
            {
                return true;
            }

            if (osNameLower.Contains("windows") && (_osFilter & ActiveDirectoryOsFilter.Windows) != 0)
            {
                return true;
            }

            // Other covers only names that mention neither linux nor windows. A Windows machine is
            // not caught by Other alone.
            return (_osFilter & ActiveDirectoryOsFilter.Other) != 0
                               && !osNameLower.Contains("linux")
                               && !osNameLower.Contains("windows");
        }        

        /// <summary>
        /// Discovers and retrieves Active Directory computer records from the entire domain.
        /// This method performs the full discovery including Active Directory queries, IP resolution, and connectivity testing.
        /// Progress reporting is provided through the progressReport parameter.
        /// </summary>
        /// <param name="progressReport">Progress reporter to track discovery progress from 0% to 100%</param>
        /// <param name="cancellationToken">Cancellation token to abort the discovery operation</param>
        /// <returns>
        /// An enumerable collection of ComputerRecord objects containing discovered computer information.
        /// Records are filtered based on OS filter and ping settings configured for this provider.
        /// </returns>
        public async Task<IEnumerable<ComputerRecord>> FindAllComputers(
            IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken)
        {
            return await FindAllComputersInOUAsync(null, progressReport, cancellationToken);            
        }

        /// <summary>
        /// Discovers and retrieves Active Directory computer records from a specific Organizational Unit (OU).
        /// This method performs the discovery operation within the specified OU path.
        /// </summary>
        /// <param name="ou">The Organizational Unit to search within (e.g., "Marketing", "IT"). If null or empty, searches the entire domain.</param>
        /// <param name="progressReport">Progress reporter to track discovery progress from 0% to 100%</param>
        /// <param name="cancellationToken">Cancellation token to stop the operation if needed</param>
        /// <returns>An enumerable collection of ComputerRecord objects found in the specified OU</returns>
        /// <exception cref="ActiveDirectoryAuthenticationFailedException">Thrown when authentication fails</exception>
        /// <exception cref="ActiveDirectoryConnectionException">Thrown when connection to Active Directory fails</exception>
        /// <exception cref="OperationCanceledException">Thrown when the operation is cancelled</exception>
        public async Task<IEnumerable<ComputerRecord>> FindAllComputersInOUAsync(
            string ou,
            IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken)
        {           
            // Three steps: the directory query, reading the results, and address resolution with
            // ping. The step handler is completed in the finally block on every exit path.
            var progressHandler = new StepProgressHandler(progressReport, 3, Trace);
            try
            {
                Trace.Debug($"Process to retrieve Active Directory data starts from {ou}");
                using (var searchRoot = string.IsNullOrWhiteSpace(_username)
                    ? new DirectoryEntry(ParseAdPath(AdPath, ou))
                    : new DirectoryEntry(ParseAdPath(AdPath, ou), _username, new System.Net.NetworkCredential(_username, _password).Password))
                {
                    // Binding here makes a bad path or bad credentials fail before any progress
                    // step is reported or any search is started.
                    _ = searchRoot.NativeObject; //force the evaluation of the native directory entry object
                    progressHandler.NextStep(Resources.Language.GetActiveDirectoryData_Step);
                    cancellationToken.ThrowIfCancellationRequested();
                    Trace.Debug("Searching data for path: " + searchRoot.Path);
                    var computerRecords = new List<ComputerRecord>();
                    // PageSize enables paged retrieval, so result sets larger than the server's
                    // per-query limit are still returned in full.
                    using (var searcher = new DirectorySearcher(searchRoot)
                    {
                        Asynchronous = true,
                        PageSize = MaxRecords,
                        SizeLimit = MaxRecords,
                        Filter = "(objectClass=computer)"
                    })
                    {
                        searcher.PropertiesToLoad.AddRange(
                            new[]
                            {
                                //Computers
                                "cn",
                                "operatingsystem",
                                "operatingsystemversion",
                                "dnshostname",
                                "description",
                                "operatingsystemservicepack",
                                "displayname",
                                "adspath",
                                "distinguishedname"
                            });

                        Trace.Debug("Retrieving data from Active Directory");
                        using (var resultCollection = searcher.FindAll())
                        {
                            // Count enumerates the whole result collection. The cap keeps the loop
                            // bound within MaxRecords.
                            int countResults = Math.Min(MaxRecords, resultCollection.Count);
                            cancellationToken.ThrowIfCancellationRequested();
                            var progressDetailsHosts = new StepProgressHandler(progressHandler.NextStepProgress(), countResults, Trace);
                            for (int i = 0; i < countResults; i++)
                            {
                                progressDetailsHosts.NextStep($"{i}/{countResults}");
                                var computerRecord = GetComputerRecord(resultCollection[i]);

                                // Filtering happens before resolution and ping, so excluded
                                // operating systems cost no DNS or network work.
                                if (IsOsIncludedInFilter(computerRecord.OperatingSystem))
                                {
                                    computerRecords.Add(computerRecord);
                                }
                            }
                            progressDetailsHosts.Complete();
                        }
                    }

                    // Resolution and ping run after the directory connection has been released.
                    // The unreachable-host filter depends on PingSucceeded, which is set during
                    // this step.
                    await GetIpForComputerRecords(computerRecords, progressHandler.NextStepProgress(), cancellationToken);
                    // When unreachable devices are excluded, records without an IP address are
                    // dropped as well, because they are never pinged and PingSucceeded stays
                    // false.
                    return !_excludeUnreachableDevices ? computerRecords : computerRecords.Where(r => r.PingSucceeded);
                }
            }
            catch(OperationCanceledException)
            {
                Trace.Info($"AD discovery on {AdPath} was aborted due to Cancellation");
                throw;
            }
            catch (DirectoryServicesCOMException dsce)
            {
                if (dsce.ExtendedError == AuthenticationError)
                {
                    Trace.Error($"{Resources.Language.ActiveDirectoryAuthenticationError_Message} when connecting to {AdPath}", dsce);
                    throw new ActiveDirectoryAuthenticationFailedException(
                        Resources.Language.ActiveDirectoryAuthenticationError_Message, 
                        dsce.InnerException);
                }
                Trace.Error($"Failed to retrieve list of computers from {AdPath}", dsce);
                throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message, dsce);

            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                Trace.Error($"Failed to retrieve list of computers from {AdPath}", comEx);
                throw new ActiveDirectoryConnectionException(
                    Resources.Language.ActiveDirectoryConnectionError_Message, 
                    comEx);

            }
            catch (Exception ex)
            {
                Trace.Error($"Failed to retrieve list of computers from {AdPath}", ex);
                throw new ActiveDirectoryConnectionException(
                    Resources.Language.ActiveDirectoryConnectionError_Message, 
                    ex);

            }
            finally
            {
                progressHandler.Complete();
                Trace.Debug("Process to retrieve Active Directory computers completed");
            }
        }

        public async Task<IEnumerable<ComputerRecord>> FindAllComputersInOUsAsync(
            IEnumerable<string> ous,
            IProgress<IProgressDetails> progressReport,
            CancellationToken cancellationToken)
        {
            // A null or empty OU list means the whole domain, searched once.
            if (ous == null || !ous.Any())
            {
                return await FindAllComputersInOUAsync(null, progressReport, cancellationToken);
            }

            var computers = new ConcurrentBag<ComputerRecord>();
            var parallelOptions = new ParallelOptions() { CancellationToken = cancellationToken };
            // One search runs per OU, and all of them run concurrently. Results are collected in a
            // ConcurrentBag because the continuations may add records at the same time. A computer
            // appears once for each searched OU that contains it.
            var tasks = ous.Select(async ou =>
            {
                var result = await FindAllComputersInOUAsync(ou, progressReport, cancellationToken);
                foreach(var computer in result)
                {
                    computers.Add(computer);
                }
            });

            var allTasksCompleted = Task.WhenAll(tasks);

            try
            {
                await allTasksCompleted;
            }
            catch (OperationCanceledException)
            {
                Trace.Info($"AD discovery on {AdPath} - OUs: {string.Join(",", ous)} was aborted due to Cancellation");
                throw;
            }
            catch(Exception ex)
            {
                Trace.Error($"Failed to retrieve list of computers from {AdPath} OUs: {string.Join(",", ous)}", ex);
                int? numberTasksCompleted = allTasksCompleted?.Exception?.InnerExceptions?.Count;
                int ousCount = ous.ToList().Count;
                // Counts the inner exceptions of the combined task, one per failed OU. Only when
                // every OU failed is the exception rethrown; otherwise the records from the OUs
                // that succeeded are returned and the failures are only traced.
                if (numberTasksCompleted == ousCount)
                {
                    //all the tasks failed so raise the exception
                    throw;
                }
                //else - eat the exception since some of the tasks succeeded so we should not stop processing the other partial work
            }

            return computers.ToList();
        }

        private async Task GetIpForComputerRecords(
            IEnumerable<ComputerRecord> computerRecords,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            var digProgress = new StepProgressHandler(progress, 2, Trace);

            var computerRecordsArray = computerRecords as ComputerRecord[] ?? computerRecords.ToArray();
            // Each record is resolved by DnsHostname, or by cn when no DNS host name is set. The
            // record travels as the reference object so each result can be matched back to its
            // record.
            var resolveResults = await NetworkTools.Resolve(
                computerRecordsArray.Select(r => ((object)r, string.IsNullOrWhiteSpace(r.DnsHostname) ? r.ComputerName : r.DnsHostname)),
                _dnsServers ?? NetworkTools.GetDnsServers(AdDomain ?? Domain.GetCurrentDomain().Name), 
                digProgress.NextStepProgress(),
                cancellationToken);

            foreach (var resolveResult in resolveResults)
            {
                if (resolveResult.ErrorMessage != null)
                {
                    Trace.Warn($"Could not resolve {resolveResult.Hostname}: {resolveResult.ErrorMessage}");
                }

                if (resolveResult.RefObject is ComputerRecord recordWithIp && resolveResult.Addresses != null)
                {
                    // Only the first IPv4 address is kept. A host that resolves only to IPv6 keeps
                    // a null IpAddress and is not pinged.
                    recordWithIp.IpAddress = resolveResult.Addresses
                        .FirstOrDefault(address => address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)?
                        .ToString();
                }
            }

            // Only records with an address are pinged. IpAddress was produced by
            // IPAddress.ToString, so Parse accepts it.
            var pingResults = await NetworkTools.Pinger(
                computerRecordsArray
                    .Where(r => !string.IsNullOrWhiteSpace(r.IpAddress))
                    .Select(r => ((object)r, IPAddress.Parse(r.IpAddress))).ToArray(),
                digProgress.NextStepProgress(),
                cancellationToken);

            foreach (var pingResult in pingResults)
            {
                if (pingResult.Obj is ComputerRecord recordWithIp)
                {
                    if (pingResult.ErrorMessage != null)
                    {
                        Trace.Warn($"Ping failed for {recordWithIp.DnsHostname}: {pingResult.ErrorMessage}");
                    }

                    recordWithIp.PingSucceeded = pingResult.IsPingSuccess;
                    recordWithIp.PhysicalAddress = pingResult.Mac?.ToString();
                    recordWithIp.Vendor = pingResult.Vendor;
                }
            }

            digProgress.Complete();
        }

        private string ParseAdPath(string adPath, string ou)
        {
            if (string.IsNullOrWhiteSpace(ou))
            {
                return adPath;
            }

            return adPath.Insert(adPath.LastIndexOf("/") + 1, "OU=" + ou + ",");
        }


        /// <summary>
        /// Construct an AD path for querying
        /// </summary>
        /// <param name="inputAdPath">AD path to resolve</param>
        /// <param name="dnsServers">dns servers to use for DNS query</param>
        /// <param name="progress">report progress</param>
        /// <param name="cancellationToken">the cancellation token</param>
        /// <returns>a resolved AD path that can use for querying</returns>
        /// <exception cref="ActiveDirectoryConnectionException">Thrown when the inputAdPath  or the dnsServers are invalid</exception>
        public static async Task<string> ResolveAdPathAsync(
            string inputAdPath,
            IPAddress[] dnsServers,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            string queryParams = string.Empty;
            string domain = string.Empty;            
            // Without DNS servers the path is only normalized. The host name is left for the
            // directory client to resolve.
            if (dnsServers == null || !dnsServers.Any())
            {             
                //try to get the AD path from the current domain to which this machine is joined
                if (string.IsNullOrWhiteSpace(inputAdPath))
                {
                    try
                    {
                        //No active directory path provided, attempt to get it from the current domain
                        using (var adRoot = new DirectoryEntry($"LDAP://{RootPath}"))
                        {
                            // Every successful exit reports 100 percent, because this method has
                            // no intermediate steps apart from name resolution.
                            progress.Report((ProgressDetails)100d);
                            //Construct the AD path from the AD default naming context if not provided in the asset type configuration
                            return $"LDAP://{adRoot.Properties["defaultNamingContext"]?.Value}";
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message, ex);
                    }
                }

                //just a domain name
                if (!inputAdPath.Trim().StartsWith("LDAP:", StringComparison.InvariantCultureIgnoreCase))
                {
                    var parts = inputAdPath.Split('.');
                    
                    progress.Report((ProgressDetails)100d);
                    return $"LDAP://{inputAdPath}/{string.Join(",", parts.Select(r => "DC=" + r))}";
                }

                //Try to resolve the name
                int idxEndDomain = inputAdPath.IndexOf("/", 7);   //start after LDAP://
                if (idxEndDomain == -1)
                {
                    domain = inputAdPath.Substring(7); //start after LDAP://
                    queryParams = string.Join(",", domain.Split('.').Select(r => "DC=" + r));
                }
                else
                {
                    
                    domain = inputAdPath.Substring(7, idxEndDomain - 7);
                    queryParams = inputAdPath.Substring(idxEndDomain + 1);
                }

                //build the query params
                if (string.IsNullOrWhiteSpace(queryParams))
                {
                    queryParams = string.Join(",", domain.Split('.').Select(r => "DC=" + r));
                }

                progress.Report((ProgressDetails)100d);
                return $"LDAP://{domain}/{queryParams}";
            }

            if (string.IsNullOrWhiteSpace(inputAdPath))
            {
                throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message);
            }

            //Parse the inputAdPath
            if (inputAdPath.Trim().StartsWith("LDAP:", StringComparison.InvariantCultureIgnoreCase))
            {

                //we have an LDAP:// path
                int idxEndDomain = inputAdPath.IndexOf("/", 7);   //start after LDAP://
                if (idxEndDomain == -1)
                {
                    domain = inputAdPath.Substring(7); //start after LDAP://
                    queryParams = string.Join(",", domain.Split('.').Select(r => "DC=" + r));
                }
                else
                {
                    domain = inputAdPath.Substring(7, idxEndDomain - 7);
                    queryParams = inputAdPath.Substring(idxEndDomain + 1);
                }
            }
            else
            {
                //just a domain name
                domain = inputAdPath; 
            }

            // A host name is resolved through the given DNS servers, and the resulting address
            // replaces it in the returned path. This lets a machine that is not joined to the
            // domain reach the directory.
            if(!IPAddress.TryParse(domain,out IPAddress ipAddress))
            {
                //try to resolve the name
                ipAddress = await NetworkTools.Resolve(domain, dnsServers, progress, cancellationToken);
                if (string.IsNullOrWhiteSpace(queryParams))
                {
                    queryParams = string.Join(",", domain.Split('.').Select(r => "DC=" + r));
                }

                if (ipAddress == null)
                {
                    throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message);
                }

                progress.Report((ProgressDetails)100d);
                return $"LDAP://{ipAddress}/{queryParams}";
            }

            //It is an IP address
            //Connect with IP address is not supported.
            if (ipAddress!=null && string.IsNullOrWhiteSpace(queryParams))
            {
                throw new ActiveDirectoryConnectionException(Resources.Language.ActiveDirectoryConnectionError_Message);
            }

            progress.Report((ProgressDetails)100d);
            return inputAdPath;
        }
    }
}

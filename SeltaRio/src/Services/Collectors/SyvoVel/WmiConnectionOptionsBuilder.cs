using System;
using System.Linq;
using System.Net;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    /// <summary>
    /// Turns a callback into WMI connection options. Explicit credentials are used only for remote
    /// hosts where a username was given.
    /// </summary>
    public class WmiConnectionOptionsBuilder : IWmiConnectionOptionsBuilder
    {
        private readonly ITrace _logger;

        public WmiConnectionOptionsBuilder(ITrace logger)
        {
            _logger = logger;
        }

        public WmiConnectionOptions GetWmiOptions(WmiCallbackEventModel callbackEventModel)
        {
            Enforce.NotNull(callbackEventModel, nameof(callbackEventModel));

            // Credentials are constanly being revalidated by ManagementScope to better use Integrated Auth
            // EXCEPT in the case where there's a network authentication, that might be ignored. 
            // E.g. $ShareCredential = New-Object System.Net.NetworkCredential -ArgumentList 'RemoteServerUser', 'RemoteServerPassword'
            // Similar to Powershell https://learn.microsoft.com/en-us/powershell/module/microsoft.powershell.management/new-psdrive?view=powershell-7.3#example-3--create-a-drive-mapping-using-explicit-credentials
            // That's why we use OverrideAuthentication flag, to block Integrated Auth and provide the provided credentials

            bool overrideAuthentication = !IsOverrideAuthentication(callbackEventModel);                

            WmiConnectionOptions options = GetDefaultOptions(callbackEventModel, overrideAuthentication);

            if (!overrideAuthentication)
                return options;

            string[] usernameDomainParts = callbackEventModel.Data.Username.Split('\\');

            if (usernameDomainParts.Length == 2 && !string.IsNullOrWhiteSpace(usernameDomainParts[0]))
            {
                options.Domain = usernameDomainParts[0].Trim();
                options.Username = usernameDomainParts[1].Trim();
            }
            else
            {
                options.Domain = string.Empty;
                // For example, "a\b\c" becomes "\abc", because every backslash is removed and a
                // single one is placed in front.
                options.Username = GetUsernameWithPrefix(callbackEventModel.Data.Username);
            }

            options.Password = callbackEventModel.Data.Password;

            return options;
        }

        /// <summary>
        /// Returns true when integrated security should be used: no username, or a host that
        /// resolves to this machine or loopback. It returns false when the host does not resolve.
        /// </summary>
        private bool IsOverrideAuthentication(WmiCallbackEventModel callbackEventModel)
        {
            // No credentials provided, use integrated security
            if (string.IsNullOrWhiteSpace(callbackEventModel.Data.Username))
                return true;

            // Credentials provided, integrated security is still used when it's the same host
            string callbackHost = callbackEventModel.Data.ServerAddress;
            IPAddress[] callbackHostAddresses;

            try
            {
                callbackHostAddresses = Dns.GetHostAddresses(callbackHost);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception occured while getting the host address with message : " + ex.Message);
                return false;
            }

            // A failure to resolve the local name is not caught here, and the exception goes to
            // the caller.
            IPAddress[] localhostAddresses = Dns.GetHostAddresses(Dns.GetHostName());

            // Check if they are the same or loopback ips
            return callbackHostAddresses.Any(hostAddress => IPAddress.IsLoopback(hostAddress) || localhostAddresses.Contains(hostAddress));
        }

        private static string GetUsernameWithPrefix(string username)
        {
            return @"\" + username.Replace(@"\", string.Empty);
        }

        private WmiConnectionOptions GetDefaultOptions(WmiCallbackEventModel callbackEventModel, bool overrideAuthentication)
        {
            return new WmiConnectionOptions()
            {
                Host = callbackEventModel.Data.ServerAddress,
                OverrideAuthentication = overrideAuthentication
            };
        }
    }
}

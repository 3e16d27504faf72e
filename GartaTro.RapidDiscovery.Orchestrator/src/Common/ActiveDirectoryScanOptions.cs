/*
 * Settings for an Active Directory scan: directory path, credentials with the password held as a
 * SecureString, OUs, DNS servers, and a fetch-OUs-on-connect flag that starts true.
 */
using System.Collections.Generic;
using System.Net;
using System.Security;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public class ActiveDirectoryScanOptions
    {
        public string AdPath { get; set; }

        public string Username { get; set; }

        public SecureString Password { get; set; }

        public IEnumerable<string> OrganizationalUnits { get; set; }
        
        public IPAddress[] DnsServers { get; set; }
        
        public bool GetOrganizationalUnitsOnConnect { get; set; } = true;
    }
}

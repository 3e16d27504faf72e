/*
 * Pairs the servers an Active Directory scan found with an IntPtr handle.
 */
using System;

namespace DotNetPLog
{
    public class ActiveDirectoryScanResults
    {
        public IntPtr Handle { get; set; }
        public ServerDescriptionFromActiveDirectory[] Servers { get; set; }
    }
}

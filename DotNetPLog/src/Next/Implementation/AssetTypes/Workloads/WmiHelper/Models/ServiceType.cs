/*
 * Numbers SQL Server service kinds from 1 to 12 as unsigned values; no member is defined for zero,
 * the enum's default value.
 */
namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
{
    public enum ServiceType : uint
    {
        MSSQLSERVER = 1,
        SQLSERVERAGENT = 2,
        MSFTESQL = 3,
        MsDtsServer = 4,
        MSSQLServerOLAPService = 5,
        ReportServer = 6,
        SQLBrowser = 7,
        NsService = 8,
        MSSQLFDLauncher = 9,
        SQLPBENGINE = 10,
        SQLPBDMS = 11,
        MSSQLLaunchpad = 12
    }
}

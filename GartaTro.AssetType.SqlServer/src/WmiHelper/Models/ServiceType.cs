/*
 * Numbers the SQL Server related Windows service kinds from 1 to 12 as uint values, which leaves 0
 * without a name.
 */
namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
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

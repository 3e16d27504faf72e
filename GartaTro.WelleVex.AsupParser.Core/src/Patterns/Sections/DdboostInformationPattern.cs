/*
 * Each pattern captures a command title in group 1 and its body in group 2. Several bodies end by
 * looking for the next command's heading rather than a blank line, so the headings must keep
 * appearing in that order.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class DdboostInformationPattern
    {
        public const string DdboostStorageUnitShowTypeBoostFs = @"(?s)(DDBOOST Storage-Unit Show Type BoostFS)(?:.+?\n)(.+?(?:\n{0,2}.+?)?)\n{2}";
        public const string DdboostOptionShow = @"(?s)(DDBOOST\sOption\sShow)(?:.+?\n)(.+?)\n{2}";
        /// <summary>
        /// Skips any number of newlines after the title, and the body ends only at three
        /// consecutive newlines.
        /// </summary>
        public const string IfgroupShowConfig = @"(?s)(Ifgroup\sShow\sConfig).+?\n{1,}(.+?)\n{3}";
        public const string DdboostFileReplicationOptionShow = @"(?s)(DDBOOST\sFile-Replication\sOption\sShow)(?:.+?\n)(.+?)\n{2}";
        /// <summary>
        /// The trailing blank line is kept inside group 2, and the match fails unless a "DDBOOST
        /// Stats" heading follows.
        /// </summary>
        public const string DdboostFileReplicationShowStats = @"(?s)(DDBOOST\sFile-Replication\sShow\sStats)(?:.+?\n)(.+?\n{2})DDBOOST\sStats";
        /// <summary>
        /// The body ends just before the BoostFS storage-unit heading, and the match fails if that
        /// heading does not follow.
        /// </summary>
        public const string DdboostConnectionsDetailed = @"(?s)(DDBOOST\sConnections\sDetailed)(?:.+?\n)(.+?)\n(?:DDBOOST\sStorage-Unit\sShow\sType\sBoostFS)";
    }
}

namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class DetailedNetworkLayerPattern
    {
        /// <summary>
        /// The greedy body runs to the last "Net Troubleshooting Duplicate-IP" heading, after
        /// skipping the title text up to the first blank line.
        /// </summary>
        public const string NetRouteShowTables = @"(?s)(Net\sRoute\sShow\sTables)(?:.+?\n{2})(.+)\n(?:Net\sTroubleshooting\sDuplicate-IP)";
    }
}

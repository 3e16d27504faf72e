/*
 * Message matches a one-line input, and Table ends with the second line that starts with dashes.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.DdboostInformation
{
    public static class DdboostStorageUnitShowTypeBoostFsPattern
    {
        public const string Message = @"\A.+\Z";
        public const string Table   = @"(?ms)(?:.*?(?:^-{2,}?).*?$){2}";
    }
}

/*
 * Checks a project name and passes it only when none of the regex's forbidden punctuation
 * characters appears.
 */
using System.Text.RegularExpressions;

namespace SeltaRio.Utility.Helper
{
    public static class ProjectNameHelper
    {
        public static readonly string InvalidText = @"([!£$%^&*(){}:@~;'#<>?,/|¬`\[\]\'\""\\+=])";

        public static bool IsValidProjectName(this string text)
        {
            return !Regex.IsMatch(text, InvalidText);
        }
    }
}

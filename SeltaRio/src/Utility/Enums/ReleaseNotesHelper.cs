/*
 * Singleton enum helper that turns a ReleaseNotes value into localized text.
 */
using System;
using System.Text;

namespace SeltaRio.Utility.Enums
{
    public sealed class ReleaseNotesHelper : EnumHelper<ReleaseNotesHelper, ReleaseNotes>
    {
        private ReleaseNotesHelper() : base("Release Notes")
        {
        }

        public string GetName(ReleaseNotes releaseNote)
        {
            // Looks up the key "ReleaseNote_" plus the member name, case-sensitively; when no
            // StringIndex member has that name, the result is an empty string and nothing is
            // thrown.
            if(Enum.TryParse($"ReleaseNote_{releaseNote.ToString()}", out DotNetPLog.Strings.StringIndex stringIndex))
            {
                return DotNetPLog.Strings.GetString(stringIndex);
            }
            return string.Empty;
        }
    }
}

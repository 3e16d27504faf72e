using DotNetPLog;

using Strings = DotNetPLog.Strings;

namespace SeltaRio.Utility.Enums
{
	public sealed class ReleaseNotesHelper : EnumHelper<ReleaseNotesHelper, ReleaseNotes>
	{
		private ReleaseNotesHelper() : base("Release Notes") { }

		/// <summary>
		/// This method will return the specified release note type name from resources
		/// </summary>
		/// <param name="releaseNote">The <see cref="ReleaseNotes"/> to return the name of</param>
		/// <returns>The release note name</returns>
		public string GetName(ReleaseNotes releaseNote)
		{
			Strings.StringIndex index;
			// The resource key is built as "ReleaseNote_" plus the enum name. Any value without a
			// matching key returns an empty string.
			if (Strings.StringIndex.TryParse($"ReleaseNote_{releaseNote.ToString()}", out index))
				return Strings.GetString(index);

			return string.Empty;
		}
	}
}

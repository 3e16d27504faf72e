using System;
using System.Linq;
using Xunit;
using static DotNetPLog.Strings;

namespace DotNetPLog.Tests
{
    // One class: Strings.Table is shared static state, so these tests must not run in parallel.
    public class StringsTests
    {
        [Fact]
        public void GetString_EveryKeyResolvesToItsName_ByNameAndByNumber()
        {
            Override("en");
            foreach (StringIndex key in Enum.GetValues(typeof(StringIndex)))
            {
                Assert.Equal(key.ToString(), GetString(key));
            }
            // The screens also look keys up by number (e.g. HeaderService's 354); the numbered keys
            // must keep their places after the appended ones.
            Assert.Equal("AboutTab_Paragraph", GetString(0));
            Assert.Equal("Header_UploadSiokit", GetString(354));
            Assert.Equal("UploadSelectSiokit_Title", GetString(737));
            Assert.Equal("Collect_Impl_TitleText", GetString(835));
        }

        [Fact]
        public void Override_SelectsTableByShortCode_UnknownCodeThrowsAndKeepsTable()
        {
            Override("jp");
            Assert.Equal("システム情報\n", Table[0]);
            Assert.Equal("Header_About", GetString(StringIndex.Header_About));

            Override("ot");
            Assert.Equal("Command setter\n", Table[19]);
            var before = Table;

            Assert.Throws<InvalidOperationException>(() => Override("xx"));
            Assert.Throws<InvalidOperationException>(() => Override("EN"));
            Assert.Throws<ArgumentNullException>(() => Override(null));
            Assert.Same(before, Table);
            Assert.Equal("REQUESTED", GetString(StringIndex.REQUESTED));
        }

        [Fact]
        public void Override_StandardPortugueseCode_SelectsThePortugueseTable()
        {
            Override("br");
            var portuguese = Table;
            Override("en");

            Override("pt");
            Assert.Same(portuguese, Table);
        }
    }

    public class CommandLineOptionsTests
    {
        [Fact]
        public void ScreenOnlyOptions_TakeOwnBits_SoTheStartFlagsSetNoEngineOption()
        {
            var engineBits = Enum.GetValues(typeof(CommandLineOptions)).Cast<CommandLineOptions>()
                .Where(o => o.ToString().StartsWith("VALDAFEN_")).Aggregate(0, (a, o) => a | (int)o);
            var screenOnly = new[] { CommandLineOptions.DisableHandlerLogging, CommandLineOptions.UseResultsFile,
                CommandLineOptions.UseExeFolder, CommandLineOptions.UseAppDataFolder, CommandLineOptions.SyvoVelNoSslVerification };
            foreach (var option in screenOnly)
            {
                Assert.Equal(0, (int)option & engineBits);
                Assert.Equal(1, screenOnly.Count(o => (o & option) != 0));
            }
            // What the start-up always adds must not read as the options nobody gave.
            var options = CommandLineOptions.None | CommandLineOptions.DisableHandlerLogging | CommandLineOptions.UseResultsFile;
            Assert.False(options.HasFlag(CommandLineOptions.UseAppDataFolder));
            Assert.False(options.HasFlag(CommandLineOptions.SyvoVelNoSslVerification));
            Assert.False(options.HasFlag(CommandLineOptions.RunFromSavedConfigFile));
        }
    }
}

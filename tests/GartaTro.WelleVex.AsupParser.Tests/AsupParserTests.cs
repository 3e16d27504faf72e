using System;
using System.Data;
using System.Linq;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using Xunit;

namespace GartaTro.WelleVex.AsupParser.Tests
{
    /// <summary>
    /// Parses hand-made autosupport texts in the layout the lexer and section parsers read.
    /// </summary>
    public class AsupParserTests
    {
        private static string Asup(string serial = "SN0000001", string version = "OS 7.4.0.5-123456", string extra = "") => AsupText.Make(serial, version, extra);

        [Fact]
        public void Parse_FillsHeaderSectionsAndSubsections()
        {
            var parser = new Parser(Asup());

            parser.Validate();
            var result = parser.Parse();

            Assert.True(result.IsParsed, result.ParserFailedException?.ToString());
            Assert.Equal("SN0000001", parser.GetSerialNumber());
            Assert.Equal("OS 7.4.0.5-123456", parser.GetVersion());
            Assert.Contains(result.Asup.Header.Properties, p => p.Key == "Subject" && p.Value == "autosupport: daily");
            Assert.Equal("M100", result.Asup.GeneralInfo.Properties["MODEL_NO"]);
            var activeTier = result.Asup.ServerUsage.ActiveTier.Table;
            Assert.Equal("/data: post-comp", activeTier.Rows[0]["Resource"]);
            Assert.Equal("10%", activeTier.Rows[0]["Use%"]);
            Assert.Equal("Schedule: Tue 0600", result.Asup.DetailedStatistics.FilesystemCleaningConfiguration.FileSystemCleaningSchedule);
            Assert.Null(result.Asup.Registry);
        }

        [Fact]
        public void Parse_ReadsVtlGroupsUnderlinedAsLongAsTheirTitle()
        {
            var result = new Parser(Asup(extra: string.Join("\n", "",
                "",
                "VTL Groups Configuration",
                "------------------------",
                "Group: backup",
                "Devices:",
                "Device Name   LUN",
                "-----------   ---",
                "drive 1       0",
                "-----------   ---",
                " ",
                "",
                "End"))).Parse();

            Assert.True(result.IsParsed, result.ParserFailedException?.ToString());
            var devices = result.Asup.DetailedStatistics.VtlGroupsConfiguration.Groups["backup"];
            Assert.Equal("drive 1", devices.Rows[0]["Device Name"]);
        }

        [Fact]
        public void Parse_SplitsScsitargetPortsAtEmptyLines()
        {
            var result = new Parser(Asup(extra: string.Join("\n", "",
                "",
                "SCSITARGET Port Show Detailed All",
                "---------------------------------",
                "System Address: 5a",
                "Enabled: Yes",
                "",
                "System Address: 5b",
                "Enabled: No",
                "",
                "SCSITARGET Transport Options"))).Parse();

            Assert.True(result.IsParsed, result.ParserFailedException?.ToString());
            var ports = result.Asup.DetailedStatistics.ScsitargetPortShowDetailedAll.Properties;
            Assert.Equal(new[] { "5a", "5b" }, ports.Select(p => p["System Address"]));
        }

        [Fact]
        public void Parse_KeepsEveryColumnOfALegacyPerformanceHeader()
        {
            var result = new Parser(Asup() + string.Join("\n",
                "==========SYSTEM SHOW PERFORMANCE LEGACY VIEW==========",
                "Performance over the last hour",
                "",
                "Throughput",
                "MB/s",
                "Read /Write  Total  ",
                "--------------------")).Parse();

            Assert.True(result.IsParsed, result.ParserFailedException?.ToString());
            var columns = result.Asup.SystemShowPerformanceLegacyView.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
            Assert.Equal(new[] { "Throughput MB/s Read /Write", "Throughput MB/s Total" }, columns);
        }

        [Fact]
        public void Parse_RepeatedKeyAndSpacedDailyConsumptionCell_DoNotFailTheParse()
        {
            var result = new Parser(Asup(extra: string.Join("\n", "",
                "",
                "==========ADDITIONAL INFORMATION==========",
                "--- daily consumption ---",
                "------------------------",
                "Date        Used   Note",
                "------------------------",
                "2024/01/01  100    none",
                "2024/01/02  120    after cleaning",
                "",
                "2 days",
                "",
                "",
                "End")).Replace("MODEL_NO=M100", "MODEL_NO=M100\nMODEL_NO=M200")).Parse();

            Assert.True(result.IsParsed, result.ParserFailedException?.ToString());
            Assert.Equal("M200", result.Asup.GeneralInfo.Properties["MODEL_NO"]);
            var days = result.Asup.AdditionalInformation.DailyConsumption.Table;
            Assert.Equal(new[] { "2024/01/02", "120", "after cleaning" }, days.Rows[1].ItemArray);
        }

        [Fact]
        public void Parse_ReadsSystemAvailabilityListedAfterTheExcludingLine()
        {
            var result = new Parser(Asup(extra: string.Join("\n", "",
                "",
                "==========GENERAL STATUS==========",
                "System Availability Metric",
                "--------------------------",
                "Since Mon Jan  1 00:00:00 2024",
                "System availability excluding controlled downtime   100.00%",
                "System availability                                 99.90%",
                "",
                "End"))).Parse();

            Assert.True(result.IsParsed, result.ParserFailedException?.ToString());
            var status = result.Asup.GeneralStatus;
            Assert.Equal("99.90%", status.SystemAvailabilityMetric.SystemAvailability);
            Assert.Equal("100.00%", status.SystemAvailabilityMetric.SystemAvailabilityExcludingControlledDowntime);
            // No NVRAM batteries listed: no table, rather than one without columns.
            Assert.Null(status.NvramStatus.NvramBatteries);
        }

        [Theory]
        [InlineData("truncated", typeof(TruncatedAsupException))]
        [InlineData("version", typeof(VersionNotSupportedException))]
        [InlineData("serial", typeof(SerialNumberNotFoundException))]
        [InlineData("crlf", typeof(LineEndingNotSupportedException))]
        public void Validate_RejectsFaultyAsup(string fault, Type expected)
        {
            Action validate = fault switch
            {
                "truncated" => () => new Parser(Asup(extra: "\n[TRUNCATED]")).Validate(),
                "version" => () => new Parser(Asup(version: "OS 6.1.0.0-1")).Validate(),
                "serial" => () => new Parser(Asup(serial: "")).Validate(),
                // The parser turns CRLF into LF before validating; the validator alone rejects it.
                _ => () => new Validator(Asup().Replace("\n", "\r\n")).Validate(),
            };

            var error = Assert.Throws<InvalidAsupException>(validate);
            Assert.IsType(expected, error.InnerException);
        }

        [Fact]
        public void Parse_TextWithoutSections_IsNotParsed()
        {
            var result = new Parser("Subject: autosupport\n\nno sections here\n").Parse();

            Assert.False(result.IsParsed);
            Assert.IsType<MatchNotFoundException>(result.ParserFailedException.InnerException);
        }
    }
}

/*
 * Pulls the cloud data movement schedule and throttle percentage out of free text. Either value
 * stays null when its phrase is absent.
 */
using GartaTro.WelleVex.AsupParser.Core;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.CloudTierInformation
{
    using CloudTierInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation;

    public class CloudDataMovementConfigurationParser : ParserBase<CloudTierInformation.CloudDataMovementConfiguration>
    {
        public CloudDataMovementConfigurationParser(string id, string ingest) : base(id, ingest) { }

        public override CloudTierInformation.CloudDataMovementConfiguration Parse()
        {
            // Captures the day list after 'run on day(s)' up to the first period, with the \s* on
            // each side trimming spaces. So 'run on day(s) Sun Wed .' gives 'Sun Wed'.
            var scheduleMatch = Regex.Match(ingest, @"run on day\(s\)\s*(.*?)\s*\.", RegexOptions.None
                , TimeSpan.FromMilliseconds(5000));
            // The throttle rule matches the cleaning parser's. A timeout after five seconds is not
            // caught here and leaves Parse.
            var throttleMatch = Regex.Match(ingest, @"throttle is set to (.*?) percent",
                RegexOptions.None, TimeSpan.FromMilliseconds(5000));

            string schedule = null;
            string throttle = null;
            if (!string.IsNullOrWhiteSpace(scheduleMatch.Value))
            {
                schedule = scheduleMatch.Groups[1].Value;
            }

            if (!string.IsNullOrWhiteSpace(throttleMatch.Value))
            {
                throttle = throttleMatch.Groups[1].Value;
            }

            return new CloudTierInformation.CloudDataMovementConfiguration
            {
                Id = this.id,
                Body = this.ingest,
                Schedule = schedule,
                Throttle = throttle
            };
        }
    }
}

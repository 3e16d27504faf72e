/*
 * Pulls the cloud cleaning frequency and throttle percentage out of free text with two regexes.
 * Either value stays null when its phrase is absent.
 */
using GartaTro.WelleVex.AsupParser.Core;
using System;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.CloudTierInformation
{
    using CloudTierInformation = GartaTro.WelleVex.AsupParser.Core.Subsections.CloudTierInformation;

    public class CloudCleaningConfigurationParser : ParserBase<CloudTierInformation.CloudCleaningConfiguration>
    {
        public CloudCleaningConfigurationParser(string id, string ingest) : base(id, ingest) { }

        public override CloudTierInformation.CloudCleaningConfiguration Parse()
        {
            // Takes the text after 'run after ' up to the first period on the same line, so 'run
            // after 4 movements.' gives '4 movements'.
            var frequencyMatch = Regex.Match(ingest, @"(?<=run after )(.*?)(?=\.)", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
            // 'throttle is set to 30 percent' gives 30. Both searches throw
            // RegexMatchTimeoutException out of Parse after five seconds, because nothing here
            // catches it.
            var throttleMatch = Regex.Match(ingest, @"throttle is set to (.*?) percent", RegexOptions.None, TimeSpan.FromMilliseconds(5000));

            string frequency = null;
            string throttle = null;
            if (!string.IsNullOrWhiteSpace(frequencyMatch.Value))
            {
                frequency = frequencyMatch.Groups[1].Value;
            }

            if (!string.IsNullOrWhiteSpace(throttleMatch.Value))
            {
                throttle = throttleMatch.Groups[1].Value;
            }

            return new CloudTierInformation.CloudCleaningConfiguration
            {
                Id = this.id,
                Body = this.ingest,
                Frequency = frequency,
                Throttle = throttle
            };
        }
    }
}

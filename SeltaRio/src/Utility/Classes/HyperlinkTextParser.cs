/*
 * Breaks a message containing HTML-style anchor tags into plain-text and anchor segments, then
 * turns an anchor segment into a WPF Hyperlink with its text and target. Callers split first, test
 * each segment with IsTokenALink, and build links only for the anchors. Every regex call has a
 * five-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace SeltaRio.Utility.Classes
{
    public class HyperLinkTextParser
    {
        private const string AnchorRegEx = @"<a[^>]+>[^<]+</a>";
        private const string AnchorTextRegEx = "<a[^>]+>([^<]+)</a>";
        private const string Href = "href=['\"]([^'\"]+)['\"]";

        public string[] SplitInlines(string inputMessage)
        {
            // The pattern has no capture group, so Split drops the anchors and returns only the
            // text around them, one more piece than there are matches.
            string[] splitby = Regex.Split(inputMessage, AnchorRegEx, RegexOptions.None, TimeSpan.FromSeconds(5));
            var match = Regex.Matches(inputMessage, AnchorRegEx, RegexOptions.None, TimeSpan.FromSeconds(5));
            var segments = new List<string>();
            // Merging splitted array and matched urls into one array
            for (int i = 0; i < splitby.Count(); i++)
            {
                // Interleaves text piece i with anchor i: "See <a href='x'>docs</a> now" gives
                // "See ", the anchor, then " now"; empty pieces, such as before a leading anchor,
                // are skipped.
                if (splitby[i] != null && !string.IsNullOrEmpty(splitby[i]))
                    segments.Add(splitby[i]);

                if (match.Count > i && !string.IsNullOrEmpty(match[i].Value))
                    segments.Add(match[i].Value);
            }
            return segments.ToArray();
        }

        public bool IsTokenALink(string token)
        {
            return Regex.Match(token, AnchorRegEx, RegexOptions.None, TimeSpan.FromSeconds(5)).Success;
        }

        public Hyperlink GetHyperLinkElement(string token)
        {
            Run run = null;
            var textMatch = Regex.Match(token, AnchorTextRegEx, RegexOptions.None, TimeSpan.FromSeconds(5));

            if (textMatch.Success && textMatch.Groups.Count > 0)
            {
                run = new Run(textMatch.Groups[1].Value);
            }

            var link = new Hyperlink(run);
            var hrefMatch = Regex.Match(token, Href, RegexOptions.None, TimeSpan.FromSeconds(5));

            if (hrefMatch.Success && hrefMatch.Groups.Count > 0)
            {
                // Uri(string) needs an absolute URI and throws UriFormatException otherwise.
                link.NavigateUri = new System.Uri(hrefMatch.Groups[1].Value);
            }

            return link;
        }
    }
}

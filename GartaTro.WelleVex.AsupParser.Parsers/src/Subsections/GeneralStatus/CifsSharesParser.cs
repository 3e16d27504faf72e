/*
 * Turns a listing of shares into a dictionary keyed by share name. Each value is that share's list
 * of "key: value" lines. Parse cuts off the trailing "Shares displayed" footer and finds each
 * share block. BuildShares then splits each block into pairs through BuildKeyValueList.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class CifsSharesParser : ParserBase<CifsShares>
    {
        public CifsSharesParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override CifsShares Parse()
        {
            // The greedy .* stops at the last "Shares displayed". With no footer, group 1 is
            // empty, no share blocks are found and Shares ends up null.
            var mainBodyMatch = Regex.Match(ingest, @"(?s)(.*)(?:Shares\sdisplayed)");
            // A block starts at a line like "-- share NAME --" and runs lazily to the next blank
            // line. The (?s) comes after the name, so only the body may span lines. The last share
            // must also end in a blank line before the footer, or it is not captured.
            var sharesIdAndBodyMatches = Regex.Matches(mainBodyMatch.Groups[1].Value, @"(?:-{2,})(?:\sshare\s)(.+?)\s(?:-{2,})\n(?s)(.+?)\n{2}");

            return new CifsShares()
            {
                Id = id,
                Body = ingest,
                Shares = BuildShares(sharesIdAndBodyMatches)
            };
        }

        private Dictionary<string, List<KeyValuePair<string, string>>> BuildShares(MatchCollection sharesIdAndBodyMatches)
        {
            if (sharesIdAndBodyMatches.Count == 0) { return null; }
            
            var shares = new Dictionary<string, List<KeyValuePair<string, string>>>();
            foreach (Match shareMatch in sharesIdAndBodyMatches)
            {
                var shareId = shareMatch.Groups[1].Value;
                // Without s, the key stops at the first ": " and the value runs to the end of the
                // line, so "path: /a: b" gives ("path", "/a: b").
                var keyValueMatches = Regex.Matches(shareMatch.Groups[2].Value, @"(.+?): (.*)");
                List<KeyValuePair<string, string>> keyValueList = null;
                if (keyValueMatches.Count != 0)
                {
                    keyValueList = BuildKeyValueList(keyValueMatches);
                }
                // A repeated share name makes Dictionary.Add throw. A share with no pair lines is
                // stored with a null list.
                shares.Add(shareId, keyValueList);
            }

            return shares;
        }

        private List<KeyValuePair<string, string>> BuildKeyValueList(MatchCollection keyValueMatches)
        {
            var list = new List<KeyValuePair<string, string>>();

            foreach (Match keyValueMatch in keyValueMatches)
            {
                list.Add(new KeyValuePair<string, string>(keyValueMatch.Groups[1].Value, keyValueMatch.Groups[2].Value));
            }

            return list;
        }
    }
}

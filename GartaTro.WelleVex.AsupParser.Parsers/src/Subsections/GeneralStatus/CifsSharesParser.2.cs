/*
 * Turns the CIFS share listing into a map from share name to its key/value properties, and keeps
 * the raw text as Body. Parse cuts the text before the trailing "Shares displayed" marker and
 * splits it into dashed share blocks. BuildShares then reads each block's "key: value" lines
 * through BuildKeyValueList.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
	public class CifsSharesParser : ParserBase<CifsShares>
	{
		public CifsSharesParser(string id, string ingest) : base(id, ingest) { }

		public override CifsShares Parse()
		{
			// The greedy outer match takes everything before the last "Shares displayed". The
			// inner pattern matches blocks such as "--- share docs ---\npath: /data\n\n", giving
			// id "docs" and body "path: /data". A block needs a blank line after it to match.
			var sharesIdAndBodyMatches = Regex.Matches(Regex.Match(ingest, @"(?s)(.*)(?:Shares\sdisplayed)")
				.Groups[1].Value, @"(?:-{2,})(?:\sshare\s)(.+?)\s(?:-{2,})\n(?s)(.+?)\n{2}");

			return new CifsShares
			{
				Id = id,
				Body = ingest,
				Shares = BuildShares(sharesIdAndBodyMatches)
			};
		}

		private Dictionary<string, List<KeyValuePair<string, string>>> BuildShares(MatchCollection sharesIdAndBodyMatches)
		{
			// With no share blocks, Shares is null rather than an empty dictionary.
			if (sharesIdAndBodyMatches.Count == 0)
			{
				return null;
			}

			var shares = new Dictionary<string, List<KeyValuePair<string, string>>>();

			foreach (Match sharesIdAndBodyMatch in sharesIdAndBodyMatches)
			{
				//	First overall group capture is for the id
				var id = sharesIdAndBodyMatch.Groups[1].Value;

				//	Next overall group capture is for the property collection body
				var keyValueMatches = Regex.Matches(sharesIdAndBodyMatch.Groups[2].Value, @"(.+?): (.*)");
				List<KeyValuePair<string, string>> keyValues = null;
				if (keyValueMatches.Count != 0)
				{
					keyValues = BuildKeyValueList(keyValueMatches);
				}

				// Dictionary.Add throws if two blocks have the same share name. A block with no
				// key/value lines maps to null.
				shares.Add(id, keyValues);
			}

			return shares;
		}

		private List<KeyValuePair<string, string>> BuildKeyValueList(MatchCollection keyValueMatches)
		{
			var keyValues = new List<KeyValuePair<string, string>>();

			foreach (Match keyValueMatch in keyValueMatches)
			{
				//	First group is key, second is their value
				keyValues.Add(new KeyValuePair<string, string>(keyValueMatch.Groups[1].Value, keyValueMatch.Groups[2].Value));
			}

			return keyValues;
		}
	}
}

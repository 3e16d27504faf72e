/*
 * Breaks a message holding HTML anchor tags into ordered plain-text and link tokens, and turns
 * link tokens into WPF Hyperlinks. Callers split with SplitInlines, test each token with
 * IsTokenALink, and pass link tokens to GetHyperLinkElement; the regex patterns are the only
 * shared state.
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
        /// <summary>
        /// Link text may not contain '&lt;', so anchors with nested markup are not matched and stay
        /// in the plain text.
        /// </summary>
        private const string ANCHOR_REG_EX = "<a[^>]+>[^<]+</a>";
        private const string ANCHOR_TEXT_REG_EX = "<a[^>]+>([^<]+)</a>";
        private const string HREF = "href=['\"]([^'\"]+)['\"]";

        // Split text at each hyperlink
        public string[] SplitInlines(string inputMessage)
        {
            // With no capture groups, Split returns the text between matches, so piece i comes
            // right before match i. For "See <a href='u'>here</a> now" the output is "See ", the
            // anchor, " now"; empty pieces are dropped.
            var inlineArray = Regex.Split(inputMessage, ANCHOR_REG_EX);
            var matches = Regex.Matches(inputMessage, ANCHOR_REG_EX);
            var linkList = new List<string>();

            for (var i = 0; i < inlineArray.Count(); i++)
            {
                if (inlineArray[i] != null && !string.IsNullOrEmpty(inlineArray[i]))
                {
                    linkList.Add(inlineArray[i]);
                }

                if (matches.Count > i)
                {
                    if (matches[i] != null && !string.IsNullOrEmpty(matches[i].Value))
                        linkList.Add(matches[i].Value);
                }
            }

            return linkList.ToArray();
        }

        // Determine if this split is a hyperlink
        public bool IsTokenALink(string token)
        {
            return Regex.Match(token, ANCHOR_REG_EX).Success;
        }

        // Set up the hyperlink element
        public Hyperlink GetHyperLinkElement(string token)
        {
            Run hyperLinktoDisplay = null;
            var hyperLinkDisplayText = Regex.Match(token, ANCHOR_TEXT_REG_EX);
            if (hyperLinkDisplayText.Success && hyperLinkDisplayText.Groups != null &&
                hyperLinkDisplayText.Groups.Count > 0)
            {
                hyperLinktoDisplay = new Run(
                    hyperLinkDisplayText.Groups[1].Value);
            }

            var hyperlink = new Hyperlink(hyperLinktoDisplay);
            var uriText = Regex.Match(token, HREF);
            if (uriText.Success && uriText.Groups != null && uriText.Groups.Count > 0)
            {
                // The href value must be an absolute URI, or the Uri constructor throws.
                hyperlink.NavigateUri = new Uri(uriText.Groups[1].Value);
            }

            return hyperlink;
        }
    }
}

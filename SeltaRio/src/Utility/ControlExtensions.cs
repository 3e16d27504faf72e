/*
 * Helpers that change WPF controls in place; the TextBlock helpers append inlines rather than
 * replacing existing ones, and every hyperlink they create sends navigation through
 * Hyperlink_RequestNavigate to Launcher, which opens the address outside the application.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using SeltaRio.Utility.Classes;

namespace SeltaRio.Utility
{
    /// <summary>
    /// Adding common functionality for various controls
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Sets the control based on the input key
        /// </summary>
        /// <typeparam name="T">Type of the FrameworkElement control</typeparam>
        /// <param name="frameworkElement">The control to update</param>
        /// <param name="key">The key to search for</param>
        public static void SetStyleByKey<T>(this T frameworkElement, string key) where T : FrameworkElement
        {
            if (frameworkElement == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(key))
            {
                frameworkElement.Style = null;
            }
            Style style = null;
            try
            {
                // FindResource searches the element, its ancestors and the application resources,
                // and throws when the key is absent; that exception and a failed cast are
                // swallowed, leaving style null so the control's style is cleared.
                style = (Style)frameworkElement.FindResource(key);
            }
            catch (Exception)
            {
            }
            frameworkElement.Style = style;
        }

        /// <summary>
        /// Sets the password box to focus and selects its text
        /// </summary>
        /// <param name="control"></param>
        public static void FocusAndSelectAll(this PasswordBox control)
        {
            control.Focus();
            control.SelectAll();
        }

        /// <summary>
        /// Sets the text box to focus and selects its text
        /// </summary>
        /// <param name="control"></param>
        public static void FocusAndSelectAll(this TextBox control)
        {
            control.Focus();
            control.SelectAll();
        }

        /// <summary>
        /// Parses the input string for Hyperlinks and Bolded font. Hyperlinks are softcoded to use the internet browser to open the link.
        /// </summary>
        /// <param name="textBlock">The target control</param>
        /// <param name="textToAdd">Text to parse</param>
        public static void AddTextWithLinks(this TextBlock textBlock, string textToAdd)
        {
            if (string.IsNullOrWhiteSpace(textToAdd))
            {
                return;
            }
            // Tokens come back in text order, so plain runs and links are appended in the order
            // they appear after any inlines already present.
            HyperLinkTextParser hyperLinkTextParser = new HyperLinkTextParser();
            foreach (var token in hyperLinkTextParser.SplitInlines(textToAdd))
            {
                if(hyperLinkTextParser.IsTokenALink(token))
                {
                    var span = hyperLinkTextParser.GetHyperLinkElement(token);
                    // Clicking a hyperlink raises RequestNavigate, and this handler is what opens
                    // the address.
                    span.RequestNavigate += Hyperlink_RequestNavigate;
                    textBlock.Inlines.Add(span);
                }
                else
                {
                    textBlock.Inlines.Add(new Run(token));
                }
            }
        }

        public static void AddTextWithBold(this TextBlock textBlock, string textToAdd, FontWeight bold)
        {
            // Split yields the plain pieces around each bold section, always one more than the
            // bold matches, and Matches yields the bold sections in order; both throw
            // RegexMatchTimeoutException after five seconds.
            var matches = Regex.Split(textToAdd, @"<Bold>.*?<\/Bold>", RegexOptions.None, TimeSpan.FromSeconds(5));
            var boldMatches = Regex.Matches(textToAdd, @"<Bold>(.*?)<\/Bold>", RegexOptions.None, TimeSpan.FromSeconds(5));
            // Pieces and bold sections are interleaved: for "a <Bold>b</Bold> c", piece "a " is
            // added, then bold "b", then piece " c"; empty pieces, such as the one before a
            // leading tag, are skipped.
            for (int i = 0; i < matches.Count(); i++)
            {
                if(matches[i] != null && !string.IsNullOrEmpty(matches[i]))
                {
                    textBlock.Inlines.Add(matches[i]);
                }
                if(boldMatches.Count > i && !string.IsNullOrEmpty(boldMatches[i].Value))
                {
                    var groups = boldMatches[i].Groups;
                    // The pattern has one capture group, so Groups holds two entries and the text
                    // between the tags is used without the tags.
                    var text = groups.Count == 2 ? groups[1].Value : boldMatches[i].Value;
                    textBlock.Inlines.Add(new Run(text) { FontWeight = bold });
                }
            }
        }

        private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Marking the event handled stops any further navigation handling of the click.
            Launcher.LaunchBrowser(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}

using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using SeltaRio.Utility.Classes;

namespace SeltaRio.Utility
{
    public static class ControlExtensions
    {
        public static void SetStyleByKey<T>(this T frameworkElement, string key) where T : FrameworkElement
        {
            if (frameworkElement == null)
            {
                return;
            }

            // An empty key clears Style here, and later code still sets it from the lookup, which
            // is also null.
            if (String.IsNullOrEmpty(key))
            {
                frameworkElement.Style = null;
            }

            Style style = null;

            try
            {
                // FindResource throws when the key is missing; that is caught, so the style falls
                // back to null.
                style = (Style)frameworkElement.FindResource(key);
            }
            catch (Exception)
            {
                // For the purpose of setting Style, this exception can be safely eaten
                // since the Style was explicitly asked to the Resource Manager
                // Since this method will be called each time a one element is hovered, the exception will occur multiple times based on the user action which might lead to some performance hit
                // But it is decided that eating up the exception is better than doing a check for whether the key exists in the dictionary or not each time this method is called
            }

            frameworkElement.Style = style;
        }

        public static void FocusAndSelectAll(this PasswordBox control)
        {
            control.Focus();
            control.SelectAll();
        }

        public static void FocusAndSelectAll(this TextBox control)
        {
            control.Focus();
            control.SelectAll();
        }

        /// <summary>
        /// Splits the text into link and plain parts, in order; null or whitespace-only text adds
        /// nothing.
        /// </summary>
        public static void AddTextWithLinks(this TextBlock textBlock, string textToAdd)
        {
            if (string.IsNullOrWhiteSpace(textToAdd))
            {
                return;
            }

            HyperLinkTextParser parser = new HyperLinkTextParser();

            foreach (string str in parser.SplitInlines(textToAdd))
            {
                if (parser.IsTokenALink(str))
                {
                    Hyperlink hyperLink = parser.GetHyperLinkElement(str);
                    // Each link gets the handler, so clicking it opens the default browser instead
                    // of navigating inside the window.
                    hyperLink.RequestNavigate += new RequestNavigateEventHandler(Hyperlink_RequestNavigate);
                    textBlock.Inlines.Add(hyperLink);
                }
                else
                {
                    textBlock.Inlines.Add(new System.Windows.Documents.Run(str));
                }
            }
        }

        //This will convert any string of this format <Bold>This </Bold>is a bold    <Bold>string <Bold>to bold text, Usage textBlock.AddTextWithBold(stringToAdd);
        public static void AddTextWithBold(this TextBlock textBlock, string textToAdd, FontWeight bold)
        {
            // Split and Matches use the same lazy pattern, so plain segment i comes before bold
            // match i. Example: "a <Bold>b</Bold> c" gives plain "a ", bold "b", plain " c".
            string[] strPlainText = Regex.Split(textToAdd, "<Bold>.*?<\\/Bold>");
            MatchCollection boldMatches = Regex.Matches(textToAdd, "<Bold>(.*?)<\\/Bold>");

            for (int i = 0; i < strPlainText.Count(); i++)
            {
                // process plain text
                if (strPlainText[i] != null && !string.IsNullOrEmpty(strPlainText[i]))
                {
                    textBlock.Inlines.Add(strPlainText[i]);
                }

                //process text between <Bold> tags.
                if (boldMatches.Count > i && boldMatches[i] != null && !string.IsNullOrEmpty(boldMatches[i].Value))
                {
                    var mc = boldMatches[i].Groups;
                    // Group 1 holds the text inside the tags; the whole match is only used as a
                    // fallback.
                    string boldText = (mc.Count == 2) ? mc[1].Value : boldMatches[i].Value;

                    textBlock.Inlines.Add(new System.Windows.Documents.Run(boldText) { FontWeight = bold });
                }
            }
        }

        private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Launcher.LaunchBrowser(e.Uri.AbsoluteUri);
            // Marks the event handled so WPF does not navigate as well.
            e.Handled = true;
        }
    }
}

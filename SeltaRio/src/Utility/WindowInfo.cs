/*
 * Pairs a WPF window with a context string; it only holds data and has no behavior.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace SeltaRio.Utility
{
    [ExcludeFromCodeCoverage]
    public class WindowInfo
    {
        public Window Window { get; set; }

        public string PreviousContext { get; set; }
    }
}

/*
 * Holds the regex sources for the compression block and the two container counters.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class DetailedFilesystemLayerPattern
    {
        /// <summary>
        /// Has two alternatives. The first stops before "Mtree Retention" and fills groups 1 and 2.
        /// The second takes the rest of the input and fills groups 3 and 4, so callers must check
        /// both pairs.
        /// </summary>
        public const string MtreeShowCompression = @"(?s)(Mtree Show Compression)\n-{22}\n(.+?)(?:Mtree Retention)|(?s)(Mtree Show Compression)\n-{22}\n(.+)";
        /// <summary>
        /// Captures everything after " = " to the end of that line.
        /// </summary>
        public const string MaxContainers = @"attrs\.cache_attrs\.max_conts = (.+)";
        public const string FreeContainers = @"attrs\.cache_attrs\.free_conts = (.+)";
    }
}

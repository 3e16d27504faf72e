/*
 * Holds a warning count and the path of the file where the warnings are written.
 */
namespace SeltaRio.Models.Options
{
    public class SuccessWarningOptions
    {
        public int WarningCount { get; set; }
        public string WarningsFilePath { get; set; }
    }
}

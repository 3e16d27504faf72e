/*
 * Holds the run settings shared by all wizard steps; the steps shown fill in the upload option,
 * the file name and path, and the project name.
 */
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.GenAI.Config
{
    public class GenAIConfig
    {
        public CollectorRunOutputOptions UploadOption { get; set; }
        public string SiokitFileName { get; set; }
        public string SiokitFilePath { get; set; }
        public string ProjectName { get; set; }
        public TimeSpan? CollectionDuration { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}

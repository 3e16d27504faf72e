/*
 * One row of the capture-run target list: name, status, server, disk and GPU counts, type and
 * protocol, all settable and change-notifying.
 */
using System.ComponentModel;

namespace SeltaRio.GenAI.CollectorRun
{
    public interface IGenAITargetViewModel : INotifyPropertyChanged
    {
        public string Name { get; set; }

        public string Status { get; set; }

        public int ServerCount { get; set; }

        public int DiskCount { get; set; }

        public int GpuCount { get; set; }

        public string Type { get; set; }

        public string Protocol { get; set; }
    }
}

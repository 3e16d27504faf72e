using System;
using System.Xml.Serialization;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;

namespace GartaTro.SyvoVel.DataContracts.Siokit
{

    /// <summary>
    /// One device I/O sample, written as an entry whose short attribute names keep a long log
    /// small. DeviceId has to match a Device.Id under the log's devices element.
    /// </summary>
    [Serializable]
    public class Entry : BaseEntry
    {
        /// <summary>
        /// Device Id corresponding with the device in the xml
        /// </summary>
        [XmlAttribute("dev")]
        public int DeviceId { get; set; }
        /// <summary>
        /// ReadsPerSec
        /// </summary>
        [XmlAttribute("ri")]
        public double ReadIops { get; set; }
        /// <summary>
        /// WritesPerSec
        /// </summary>
        [XmlAttribute("wi")]
        public double WriteIops { get; set; }
        /// <summary>
        /// BytesReadPerSec
        /// </summary>
        [XmlAttribute("rbps")]
        public double ReadBlocksPerSec { get; set; }
        /// <summary>
        /// BytesWrittenPerSec
        /// </summary>
        [XmlAttribute("wbps")]
        public double WriteBlocksPerSec { get; set; }
        /// <summary>
        /// IOSIZE
        /// </summary>
        [XmlAttribute("rz")]
        public double AverageReadSizeBlocks { get; set; }
        /// <summary>
        /// IOSIZE
        /// </summary>
        [XmlAttribute("wz")]
        public double AverageWriteSizeBlocks { get; set; }
        /// <summary>
        /// ReadLatency
        /// </summary>
        [XmlAttribute("rl")]
        public double ReadLatency { get; set; }
        /// <summary>
        /// WriteLatency
        /// </summary>
        [XmlAttribute("wl")]
        public double WriteLatency { get; set; }
        /// <summary>
        /// QueueDepth
        /// </summary>
        [XmlAttribute("qd")]
        public double AverageQueueDepth { get; set; }
        /// <summary>
        /// Tics
        /// </summary>
        [XmlAttribute("ts")]
        public long Ticks { get; set; }


    }

}

using System;
using System.Linq;

namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// Storage for the SyvoVel log file header data.
    /// <remarks>This class was based on the SyvoVelPortal code.</remarks>
    /// </summary>
    public class PlogHeaderInfo
    {
        /// <summary>
        /// The lowest version of the PLOG file format supported by this code.
        /// </summary>
        public const int PLOG_MIN_VERSION_SUPPORTED = 5;

        /// <summary>
        /// The minimum UTC offset that may be specified in minutes.
        /// </summary>
        private const int MinimumUtcOffsetMinutes = -720;

        /// <summary>
        /// The maximum UTC offset that may be specified in minutes.
        /// </summary>
        private const int MaximumUtcOffsetMinutes = 840;

        /// <summary>
        /// The utc offset used by LocalToUtcDelta and LocalToUtcTime, and UtcToLocalTime.
        /// Default value assumes that the header time is in UTC.
        /// </summary>
        private TimeSpan utcOffset = TimeSpan.Zero;

        /// <summary>
        /// The IOKIT file's version number.
        ///
        /// <note>
        /// This library does not support SyvoVel files.
        /// Version is always the minor version number from the IOKIT version.
        /// SIOKIT collection produces IOKIT v200.
        /// </note>
        /// </summary>
        public readonly int Version;

        /// <summary>
        /// The Collector ID.
        /// </summary>
        public readonly string Collector;

        /// <summary>
        /// The Collector Version.
        /// </summary>
        public readonly string CollectorVersion;

        /// <summary>
        /// The start time for the IOKIT file, expressed in local collection time.
        /// </summary>
        public readonly DateTime LocalStart;

        /// <summary>
        /// The end time for the IOKIT file, expressed in local collection time.
        /// </summary>
        public readonly DateTime LocalEnd;

        /// <summary>
        /// The start time for the IOKIT file, expressed in UTC collection time.
        /// </summary>
        public DateTime StartTimeUtc { get; private set; }

        /// <summary>
        /// The end time for the IOKIT file, expressed in UTC collection time.
        /// </summary>
        public DateTime EndTimeUtc { get; private set; }

        /// <summary>
        /// The number of machines in the file.
        /// </summary>
        public readonly int MachineCount;

        /// <summary>
        /// The number of devices in the file.
        /// </summary>
        public readonly int DeviceCount;

        /// <summary>
        /// The number of IOKIT data elements in the file.
        /// </summary>
        public readonly int EntryCount;

        /// <summary>
        /// The encoded binary file length.
        /// </summary>
        public readonly int BinaryLen;

        /// <summary>
        /// ADLER-32 checksum for the binary data in the file.
        /// </summary>
        public readonly long Adler32;

        /// <summary>UTC OFFSET in Minutes from -720 to 840</summary>
        public TimeSpan UtcOffset {
            get { return utcOffset; }
            private set {
                utcOffset = value;
                LocalToUtcDelta = new TimeSpan(-(value.Ticks));
            }
        }

        /// <summary>
        /// Indicates if the PlogHeaderInfo has a utcOffset value.
        /// </summary>
        public bool HasUtcOffset { get; set; }

        /// <summary>
        /// LocalToUtcDelta is the timespan value that is added to LocalStart/LocalEnd to produce the UTC times.
        /// </summary>
        public TimeSpan LocalToUtcDelta { get; private set; }

        /// <summary>
        /// The first name of the contact for the Peer Data Portability manifest.
        ///
        /// Not used by this library.
        /// </summary>
        public readonly string FirstName;

        /// <summary>
        /// The last name of the contact for the Peer Data Portability manifest.
        ///
        /// Not used by this library.
        /// </summary>
        public readonly string LastName;

        /// <summary>
        /// The company of the contact for the Peer Data Portability manifest.
        ///
        /// Not used by this library.
        /// </summary>
        public readonly string Company;

        /// <summary>
        /// The email of the contact for the Peer Data Portability manifest.
        ///
        /// Not used by this library.
        /// </summary>
        public readonly string Email;

        /// <summary>
        /// The phone number of the contact for the Peer Data Portability manifest.
        ///
        /// Not used by this library.
        /// </summary>
        public readonly string Phone;

        /// <summary>
        /// The select IOKIT version.
        /// </summary>
        public readonly IokitVersion IokitVersion;

        /// <summary>
        /// The session id specified by the web service API.
        ///
        /// This is not used by this library.
        /// </summary>
        public readonly string WebServiceSessionID;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="xmlTag">Xml root tag for SyvoVel and SIOKIT data.</param>
        /// <param name="iokitVersion">The IOKIT version that was read.</param>
        /// <exception cref="IOKITXmlParser.IokitReaderException">When the version attribute was not found.</exception>
        public PlogHeaderInfo(XmlElement xmlTag, IokitVersion iokitVersion)
        {
            if (xmlTag == null)
            {
                throw new ArgumentNullException(nameof(xmlTag));
            }

            IokitVersion = iokitVersion;

            if (xmlTag.ElementType != ElementType.OpenTag)
            {
                throw new IokitReaderException("Root element was not an open element.");
            }

            if (!xmlTag.Name.Equals("plog", StringComparison.InvariantCulture))
            {
                throw new IokitReaderException("Root element was not a \"plog\" element.");
            }

            // Extract the element data that is the same in all three versions of an IOKIT plog data.

            // Attribute: version (all)
            XmlAttribute versionAttribute = xmlTag.GetAttribute("version");
            if (versionAttribute == null)
            {
                throw new IokitReaderException("plog tag missing version attribute");
            }

            if (IokitVersion == IokitVersion.SyvoVel)
            {
                Version = versionAttribute.GetInt32();
            }
            else
            {
                System.Version version = new System.Version(versionAttribute.Value);
                Version = version.Minor;

                // Attribute: webService (for SIOKIT API)
                XmlAttribute webServiceAttribute = xmlTag.GetAttribute("webService");
                if (webServiceAttribute != null)
                {
                    WebServiceSessionID = webServiceAttribute.Value;
                }
            }

            if (Version < PLOG_MIN_VERSION_SUPPORTED)
            {
                throw new IokitReaderException($"IOKIT file version {Version} is not supported.");
            }

            // Attribute: collector
            XmlAttribute collectorAttribute = xmlTag.GetAttribute("collector");
            if (collectorAttribute == null)
            {
                if (Version < 7)
                {
                    Collector = "unknown";
                    CollectorVersion = "unknown";
                }
                else
                {
                    throw new IokitReaderException("collector attribute missing from plog element.");
                }
            }
            else
            {
                Collector = collectorAttribute.Value;

                // Attribute: collectorVersion
                XmlAttribute collectorVersionAttribute = xmlTag.GetAttribute("collectorVersion");

                if (collectorVersionAttribute == null)
                {
                    throw new IokitReaderException(
                        "collectorVersion attribute missing from plog element.");
                }

                CollectorVersion = collectorVersionAttribute.Value;
            }

            // Attribute: localStart
            XmlAttribute localStartAttribute = xmlTag.GetAttribute("localStart");
            if (localStartAttribute == null)
            {
                throw new IokitReaderException("plog tag missing localStart attribute");
            }

            long localStart = localStartAttribute.GetInt64();
            LocalStart = new DateTime(localStart, DateTimeKind.Local);

            // Attribute: localEnd
            XmlAttribute localEndAttribute = xmlTag.GetAttribute("localEnd");
            if (localEndAttribute == null)
            {
                throw new IokitReaderException("plog tag missing localEnd attribute");
            }

            long localEnd = localEndAttribute.GetInt64();
            LocalEnd = new DateTime(localEnd, DateTimeKind.Local);

            // Extract the remaining attributes that are only present in SyvoVel data.

            // NOTE: The PDP file format and the IOKIT file format may be different.
            if (iokitVersion == IokitVersion.SyvoVel)
            {
                // Attribute: machineCount (or "machines" is PDP)
                XmlAttribute machineCountAttribute = xmlTag.GetAttribute("machineCount");
                if (machineCountAttribute == null)
                {
                    machineCountAttribute = xmlTag.GetAttribute("machines");
                    if (machineCountAttribute == null)
                    {
                        throw new IokitReaderException("plog tag missing machineCount attribute");
                    }
                }

                MachineCount = machineCountAttribute.GetInt32();
                if (MachineCount <= 0)
                {
                    throw new IokitReaderException(
                        $"plog header has an invalid machine count of {MachineCount}");
                }

                // Attribute: deviceCount (or "devices" in PDP)
                XmlAttribute deviceCountAttribute = xmlTag.GetAttribute("deviceCount");
                if (deviceCountAttribute == null)
                {
                    deviceCountAttribute = xmlTag.GetAttribute("devices");
                    if (deviceCountAttribute == null)
                    {
                        throw new IokitReaderException("plog tag missing deviceCount attribute");
                    }
                }

                DeviceCount = deviceCountAttribute.GetInt32();
                if (DeviceCount <= 0)
                {
                    throw new IokitReaderException($"plog header has an invalid device count of {DeviceCount}");
                }

                // Attribute: entryCount (or entries in PDP)
                XmlAttribute entryCountAttribute = xmlTag.GetAttribute("entryCount");
                if (entryCountAttribute == null)
                {
                    entryCountAttribute = xmlTag.GetAttribute("entries");
                    if (entryCountAttribute == null)
                    {
                        throw new IokitReaderException("plog tag missing entryCount tag");
                    }
                }

                EntryCount = entryCountAttribute.GetInt32();

                XmlAttribute binaryLenAttribute = xmlTag.GetAttribute("binaryLen");
                if (binaryLenAttribute == null)
                {
                    throw new IokitReaderException("plog tag missing binaryLen attribute");
                }

                BinaryLen = binaryLenAttribute.GetInt32();

                if (Version > 5)
                {
                    XmlAttribute contactFirstNameAttribute = xmlTag.GetAttribute("contactFirstName");
                    if (contactFirstNameAttribute != null)
                    {
                        FirstName = contactFirstNameAttribute.Value;
                    }

                    XmlAttribute contactLastNameAttribute = xmlTag.GetAttribute("contactLastName");
                    if (contactLastNameAttribute != null)
                    {
                        LastName = contactLastNameAttribute.Value;
                    }

                    XmlAttribute contactCompanyAttribute = xmlTag.GetAttribute("contactCompany");
                    if (contactCompanyAttribute != null)
                    {
                        Company = contactCompanyAttribute.Value;
                    }

                    XmlAttribute contactPhoneAttribute = xmlTag.GetAttribute("contactPhone");
                    if (contactPhoneAttribute != null)
                    {
                        Phone = contactPhoneAttribute.Value;
                    }

                    XmlAttribute contactEmailAttribute = xmlTag.GetAttribute("contactEmail");
                    if (contactEmailAttribute != null)
                    {
                        Email = contactEmailAttribute.Value;
                    }
                }

                XmlAttribute adler32Attribute = xmlTag.GetAttribute("adler32");
                if (adler32Attribute != null)
                {
                    Adler32 = adler32Attribute.GetInt64();
                }
            }

            // Optional PDP time offset data

            // Default utcOffset to 0
            UtcOffset = TimeSpan.Zero;
            HasUtcOffset = false;

            XmlAttribute offsetAttribute = xmlTag.GetAttribute("utcOffset");
            if (offsetAttribute == null)
            {
                StartTimeUtc = DateTime.SpecifyKind(LocalStart, DateTimeKind.Utc);
                EndTimeUtc = DateTime.SpecifyKind(LocalEnd, DateTimeKind.Utc);
                return;
            }

            int utcOffsetMin = 0;
            if (!int.TryParse(offsetAttribute.Value, out utcOffsetMin))
            {
                throw new IokitReaderException("Invalid UTC offset value: " + offsetAttribute.Value);
            }

            if (utcOffsetMin < PlogHeaderInfo.MinimumUtcOffsetMinutes ||
                utcOffsetMin > PlogHeaderInfo.MaximumUtcOffsetMinutes)
            {
                throw new IokitReaderException("The UTC offset " + offsetAttribute.Value +
                    " is not in the range of " + PlogHeaderInfo.MinimumUtcOffsetMinutes.ToString() +
                    " and " + PlogHeaderInfo.MaximumUtcOffsetMinutes.ToString());
            }

            HasUtcOffset = true;
            UtcOffset = new TimeSpan(0, utcOffsetMin, 0);

            StartTimeUtc = DateTime.SpecifyKind(LocalStart.Add(LocalToUtcDelta),
                DateTimeKind.Utc);

            EndTimeUtc = DateTime.SpecifyKind(LocalEnd.Add(LocalToUtcDelta), DateTimeKind.Utc);
        }
    }
}

using System;
using System.IO;
using System.Text;
using System.Linq;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Reads header fields of a PE executable and can rewrite its certificate table into a copy of the
/// file.
/// </summary>
public class PeInfo
{
    public string Filename{ get; }
    
    public long FileSize { get; }

    public ushort TargetMachine { get; }

    public bool IsX64 { get; }

    public string Signature { get; }

    public ushort NumSections { get; }

    public ushort Timestamp { get; }

    public uint SymbolTablePtr { get; }

    public uint NumberOfSymbols { get; }

    public ushort OptHeaderSize { get; }

    public ushort Characteristics { get; }

    public bool IsWorkingExecutable { get; }

    public bool IsLargeAddressAware { get; }

    public bool Isx86Machine { get; }

    public bool IsDebugInfoStripped { get; }

    public bool IsDll { get; }

    public ushort Magic { get; }

    public bool IsPePlus { get; }

    public byte MajorLinkerVersion { get; }

    public byte MinorLinkerVersion { get; }

    public uint SizeOfCode { get; }

    public uint SizeOfInitializedData { get; }

    public uint SizeOfUninitializedData { get; }

    public uint AddressOfEntryPoint { get; }

    public uint BaseOfCode { get; }

    public ulong ImageBase { get; }

    public uint SectionAlignment { get; }

    public uint FileAlignment { get; }

    public ushort MajorOperatingSystemVersion { get; }

    public ushort MinorOperatingSystemVersion { get; }

    public ushort MajorImageVersion { get; }

    public ushort MinorImageVersion { get; }

    public ushort MajorSubsystemVersion { get; }

    public ushort MinorSubsystemVersion { get; }

    public uint Win32VersionValue { get; }

    public uint SizeOfImage { get; }

    public uint SizeOfHeaders { get; }

    public uint CheckSum { get; }

    public ushort Subsystem { get; }

    public ushort DllCharacteristics { get; }

    public ulong SizeOfStackReserve { get; }

    public ulong SizeOfStackCommit { get; }

    public ulong SizeOfHeapReserve { get; }

    public ulong SizeOfHeapCommit { get; }
    public uint NumberOfRvaAndSizes { get; }
    public uint ExportTableOffset { get; }

    public uint ExportTableSize { get; }

    public uint ImportTableOffset { get; }

    public uint ImportTableSize { get; }

    public uint ResourceTableOffset { get; }

    public uint ResourceTableSize { get; }

    public uint ExceptionTableOffset { get; }

    public uint ExceptionTableSize { get; }

    public long CertTableOffsetOffset { get; }

    public uint CertTableOffset { get; private set; }

    public long CertTableSizeOffset { get; }

    public uint CertTableSize { get; private set; }

    public uint BaseRelocationTableOffset { get; }

    public uint BaseRelocationTableSize { get; }

    public uint DebugOffset { get; }

    public uint DebugSize { get; }

    public int PeOffset { get; }

    public long PositionOptHeader { get; }

    public uint BaseOfData { get; }
    public uint GlobalPtrOffset { get; }

    public uint GlobalPtrSize { get; }

    public uint TlsTableOffset { get; }

    public uint TlsTableSize { get; }

    public uint LoadConfigTableOffset { get; }

    public uint LoadConfigTableSize { get; }

    public uint BoundImportOffset { get; }

    public uint BoundImportSize { get; }

    public uint IatOffset { get; }

    public uint IatSize { get; }

    public uint DelayImportDescriptorOffset { get; }

    public uint DelayImportDescriptorSize { get; }

    public uint ClrRuntimeHeaderOffset { get; }

    public uint ClrRuntimeHeaderSize { get; }

    private static string ReadString(BinaryReader reader, int byteCount)
    {
        var bytes = reader.ReadBytes(byteCount);

        return Encoding.ASCII.GetString(bytes);
    }

    public PeInfo(string filename)
    {
        if (filename == null)
        {
            throw new ArgumentNullException(nameof(filename));
        }

        if (!File.Exists(filename))
        {
            throw new FileNotFoundException(filename);
        }
            
        Filename = filename;
        FileSize = new FileInfo(filename).Length;
            
        // Opened with no sharing, so this fails if another process holds the file open.
        using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None))
        using (var reader = new BinaryReader(file))
        {
            var mzHeader = ReadString(reader, 2);
            if (mzHeader != "MZ")
            {
                throw new InvalidOperationException("Not a Executable file.");
            }

            // Offset 60 of the MZ header holds the position of the PE signature.
            reader.BaseStream.Seek(60, SeekOrigin.Begin);
            PeOffset = reader.ReadInt32();

            reader.BaseStream.Seek(PeOffset, SeekOrigin.Begin);

            Signature = ReadString(reader, 4);
            if (Signature != "PE\0\0")
            {
                throw new InvalidOperationException("Invalid file format");
            }

            TargetMachine = reader.ReadUInt16();
            // 34404 is 0x8664, the x64 machine type.
            IsX64 = TargetMachine == 34404;

            NumSections = reader.ReadUInt16();
            // The file stores a 32-bit timestamp; only its low 16 bits are kept.
            Timestamp = (ushort) reader.ReadUInt32();
            SymbolTablePtr = reader.ReadUInt32();
            NumberOfSymbols = reader.ReadUInt32();
            OptHeaderSize = reader.ReadUInt16();
            Characteristics = reader.ReadUInt16();

            IsWorkingExecutable = (Characteristics & 0x000002) != 0;
            IsLargeAddressAware = (Characteristics & 0x000020) != 0;
            Isx86Machine = (Characteristics & 0x000100) != 0;
            IsDebugInfoStripped = (Characteristics & 0x000200) != 0;
            IsDll = (Characteristics & 0x002000) != 0;
            
            // Without an optional header the data directories, including the certificate entry,
            // cannot be located.
            if (OptHeaderSize == 0)
            {
                throw new InvalidDataException("Opt header not found");
            }

            PositionOptHeader = file.Position;
                
            Magic = reader.ReadUInt16();
            // 0x20B marks PE32+, which widens ImageBase and the stack and heap sizes to 64 bits
            // and drops BaseOfData.
            IsPePlus = Magic == 0x020B; //523
            
            MajorLinkerVersion = reader.ReadByte();
            MinorLinkerVersion = reader.ReadByte();
            SizeOfCode = reader.ReadUInt32();
            SizeOfInitializedData = reader.ReadUInt32();
            SizeOfUninitializedData = reader.ReadUInt32();
            AddressOfEntryPoint = reader.ReadUInt32();
            BaseOfCode = reader.ReadUInt32();
            
            if (!IsPePlus)
            {
                BaseOfData = reader.ReadUInt32();
            }

            ImageBase = IsPePlus ? reader.ReadUInt64() : reader.ReadUInt32();
            SectionAlignment = reader.ReadUInt32();
            FileAlignment = reader.ReadUInt32();
            MajorOperatingSystemVersion = reader.ReadUInt16();
            MinorOperatingSystemVersion = reader.ReadUInt16();
            MajorImageVersion = reader.ReadUInt16();
            MinorImageVersion = reader.ReadUInt16();
            MajorSubsystemVersion = reader.ReadUInt16();
            MinorSubsystemVersion = reader.ReadUInt16();
            Win32VersionValue = reader.ReadUInt32();
            SizeOfImage = reader.ReadUInt32();
            SizeOfHeaders = reader.ReadUInt32();
            CheckSum = reader.ReadUInt32();
            Subsystem = reader.ReadUInt16();
            DllCharacteristics = reader.ReadUInt16();
            SizeOfStackReserve = IsPePlus ? reader.ReadUInt64() : reader.ReadUInt32();
            SizeOfStackCommit = IsPePlus ? reader.ReadUInt64() : reader.ReadUInt32();
            SizeOfHeapReserve = IsPePlus ? reader.ReadUInt64() : reader.ReadUInt32();
            SizeOfHeapCommit = IsPePlus ? reader.ReadUInt64() : reader.ReadUInt32();
            
            // Loader flags
            reader.ReadUInt32();
                
            NumberOfRvaAndSizes = reader.ReadUInt32();
            ExportTableOffset = reader.ReadUInt32();
            ExportTableSize = reader.ReadUInt32();
            ImportTableOffset = reader.ReadUInt32();
            ImportTableSize = reader.ReadUInt32();
            ResourceTableOffset = reader.ReadUInt32();
            ResourceTableSize = reader.ReadUInt32();
            ExceptionTableOffset = reader.ReadUInt32();
            ExceptionTableSize = reader.ReadUInt32();
            // Positions of the certificate entry's two fields are kept so WriteCertTable can patch
            // them in place.
            CertTableOffsetOffset = reader.BaseStream.Position;
            // Unlike the other directories, this value is a file offset, not a virtual address.
            CertTableOffset = reader.ReadUInt32();
            CertTableSizeOffset = reader.BaseStream.Position;
            CertTableSize = reader.ReadUInt32();
            BaseRelocationTableOffset = reader.ReadUInt32();
            BaseRelocationTableSize = reader.ReadUInt32();
            DebugOffset = reader.ReadUInt32();
            DebugSize = reader.ReadUInt32();
            
            // Architecture (reserved)
            reader.ReadUInt32();
            reader.ReadUInt32();
            
            GlobalPtrOffset = reader.ReadUInt32();
            GlobalPtrSize = reader.ReadUInt32();
            TlsTableOffset = reader.ReadUInt32();
            TlsTableSize = reader.ReadUInt32();
            LoadConfigTableOffset = reader.ReadUInt32();
            LoadConfigTableSize = reader.ReadUInt32();
            BoundImportOffset = reader.ReadUInt32();
            BoundImportSize = reader.ReadUInt32();
            IatOffset = reader.ReadUInt32();
            IatSize = reader.ReadUInt32();
            DelayImportDescriptorOffset = reader.ReadUInt32();
            DelayImportDescriptorSize = reader.ReadUInt32();
            ClrRuntimeHeaderOffset = reader.ReadUInt32();
            ClrRuntimeHeaderSize = reader.ReadUInt32();
            
            file.Close();
        }
    }

    /// <summary>
    /// Copies the file to targetFile, patching the certificate directory entry and writing
    /// certTable at CertTableOffset; bytes past the old table are not copied.
    /// </summary>
    private void WriteCertTable(string targetFile, byte[] certTable)
    {
        using (var source = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            if (File.Exists(targetFile))
            {
                // Target is deleted first because CreateNew fails on an existing file.
                File.Delete(targetFile);
            }

            using (var target = new FileStream(targetFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                //copy from source to position of cert table offset reference in target
                for (var i = 0; i < CertTableOffsetOffset; i++)
                {
                    target.WriteByte((byte)source.ReadByte());
                }

                //if the cert table is empty, set the offset reference to the current size (and end) of the file
                if (CertTableOffset == 0)
                {
                    // With no table yet, it is appended at the end of the file, e.g. a 40000-byte
                    // file gets the table at offset 40000.
                    CertTableOffset = (uint) FileSize;
                }

                // Updates this instance, so later reads reflect the rewritten target rather than
                // the source file.
                CertTableSize = (uint)certTable.Length;

                //write cert table offset reference bytes to target
                var certTableOffsetBytes = BitConverter.GetBytes(CertTableOffset);
                target.Write(certTableOffsetBytes,0,certTableOffsetBytes.Length);
                
                //skip source ahead accordingly
                for (var i = 0; i < certTableOffsetBytes.Length; i++)
                {
                    source.ReadByte();
                }

                //write cert table size reference bytes to target
                var certTableSizeBytes = BitConverter.GetBytes(CertTableSize);
                target.Write(certTableSizeBytes,0,certTableSizeBytes.Length);
                
                //skip source ahead accordingly
                for (var i = 0; i < certTableOffsetBytes.Length; i++)
                {
                    source.ReadByte();
                }

                //copy from source to the (start) position of the cert table offset
                for (var i = source.Position; i < CertTableOffset; i++)
                {
                    target.WriteByte((byte)source.ReadByte());
                }

                target.Write(certTable,0,certTable.Length);

                target.Close();
            }

            source.Close();
        }
    }

    /// <summary>
    /// Appends payload as a new table entry while keeping existing entries; a null payload writes
    /// nothing.
    /// </summary>
    public void AddPayloadToCertTable(string targetFile, byte[] payload)
    {
        if (payload == null)
        {
            return;
        }

        //Get existing Cert Table
        var certs = GetCertTableEntries().ToList();

        //If not existing, add empty entry for previous signatures
        if (!certs.Any())
        {
            // An empty first entry keeps the payload from taking the first slot.
            certs.Add(Array.Empty<byte>());
        }

        //Do not sign empty payloads
        if (payload.Any()) 
        {
            certs.Add(payload);
        }
       
        WriteCertTable(targetFile, ToCertTableEntries(certs.ToArray()));
    }
    
    public void SetCertTableEntries(string targetFile, byte[][] certs)
    {
        // Replaces all entries with the given ones.
        WriteCertTable(targetFile, ToCertTableEntries(certs.ToArray()));
    }

    private byte[] GetCertTable()
    {
        // A zero offset or size means the file has no table.
        if (CertTableOffset == 0 || CertTableSize == 0)
        {
            return Array.Empty<byte>();
        }
        using (var source = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            try
            {
                using (var reader = new BinaryReader(source))
                {
                    source.Seek(CertTableOffset, SeekOrigin.Begin);
                    return reader.ReadBytes((int)CertTableSize);
                }
            }
            finally
            {
                source.Close();
            }
        }
    }

    /// <summary>
    /// Each entry is a 4-byte length that counts itself, then the bytes; a zero length ends the
    /// list. E.g. entries of 3 and 5 bytes give 7+9+4 = 20 bytes.
    /// </summary>
    private static byte[] ToCertTableEntries(byte[][] certs)
    {
        if (certs == null || certs.Length==0)
        {
            // Null or empty input gives eight zero bytes.
            return new byte[8];
        }

        var totalLength = certs.Sum(r => r.Length+4) +4;
        var blob = new byte[totalLength];

        var position = 0;
        foreach (var cert in certs)
        {
            var lengthBlob = BitConverter.GetBytes(cert.Length + 4);
            Array.Copy(lengthBlob,0,blob,position,lengthBlob.Length);
            Array.Copy(cert, 0, blob,position+ lengthBlob.Length, cert.Length);
            position += lengthBlob.Length + cert.Length;
        }

        var terminator = BitConverter.GetBytes(0);
        Array.Copy(terminator,0,blob,position,terminator.Length);

        return blob;
    }

    /// <summary>
    /// Splits the table into entries using the length prefixes that ToCertTableEntries writes.
    /// </summary>
    public byte[][] GetCertTableEntries()
    {
        var certs = new System.Collections.Generic.List<byte[]>();
        
        var certTable = GetCertTable();

        if (!certTable.Any())
        {
            return Array.Empty<byte[]> ();
        }
        
        // The last four bytes are the terminator and are not part of any entry.
        var size = certTable.Length-4;

        var certLength = 0;
        for (var j = 0; j + certLength < certTable.Length; j += certLength + 4)
        {
            certLength = BitConverter.ToInt32(certTable, j);

            // A zero length is recorded as an empty entry; with a zero length the step advances by
            // four bytes.
            if (certLength == 0)
            {
                certs.Add(Array.Empty<byte>());
                continue;
            }

            // Truncates an entry whose length would run into the terminator.
            var length = j + certLength + 4 > size
                ? size - j - 4
                : certLength - 4;

            var blob = new byte[length];

            Array.Copy(certTable, j + 4, blob, 0,length );
            certs.Add(blob);
        }
        
        return certs.ToArray();
    }
}

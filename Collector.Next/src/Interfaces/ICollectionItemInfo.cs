using System.Collections.Generic;

namespace Collector.Next.Interfaces
{
    /// <summary>
    /// Information about collected files on disk 
    /// </summary>
    public interface ICollectionItemInfo 
    {
        /// <summary>
        /// Asset Id 
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Asset Uuid 
        /// </summary>
        string Uuid { get; }

        /// <summary>
        /// Asset Name 
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Target folder into which this file should be placed
        /// </summary>
        string TargetFolder { get; }

        /// <summary>
        /// The local filename of this file on disk.  This is the 
        /// filename before the rename to its final name so, as a result, 
        /// this most likely will be a GUID an this should be what's used 
        /// to get to the file on disk from anywhere but the local scope of 
        /// the Collection API 
        /// </summary>
        string LocalFileName { get; }

        /// <summary>
        /// Additional information about the asset
        /// </summary>
        string Type { get; }

        /// <summary>
        /// The file format of the "uploaded" file.  This is the final 
        /// format the recipient of the contents will use to interpret 
        /// the asset contents (like "json" or "xml") and may not always 
        /// match the data format of the file on disk for a variety of 
        /// context specific reasons 
        /// </summary>
        string Format { get; }

        /// <summary>
        /// The recommended file encoding for the asset 
        /// This can be
        ///  * "Text" which means files are expected to be or will be transfered as UTF-8 text files
        ///  * "Zipped" which means the file is zipped when transfered, the file name will be different 
        ///     reflecting the expected contents on the server.  Recipients SHOULD unzip the contents
        ///     to message.zip
        ///  * "Encrypted" which means the file is encrypted as zip or gz 
        ///     * If the zip
        ///         * Any Zipped files should temporarily ignore the encryption and unzip then unzip 
        ///           the outer contents
        ///         * If the inner message.zip is found, encrypted.zip should be unzipped to message.zip
        ///         * Anything else in encrypted.zip besides the keystore and message.zip are ignored. 
        /// </summary>
        string Encoding { get; }

        /// <summary>
        /// Indicates the file can be compressed
        /// </summary>
        bool Compressible { get; }

        /// <summary>
        /// Size in bytes of the file referenced in LocalFileName 
        /// </summary>
        long Size { get; }

        /// <summary>
        /// Additional, mostly internal, metadata about the asset collection
        /// </summary>
        IDictionary<string, string> Attributes { get; }
    }

}

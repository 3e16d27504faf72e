/*
 * Results for one scanned path: start and end times, and file tables keyed by created, modified
 * and accessed age. It also holds extension and size tables, count and size totals for the
 * compression and dedup samples, directory and file error counts, and a status. EndTime,
 * TotalSize, TotalFileCount, Status and StatusMessage are the only members with setters; the rest
 * are read-only through this interface.
 */
using GartaTro.AssetType.Dossier.Orchestrator.Models;

using System;

namespace GartaTro.AssetType.Dossier.Orchestrator.Interfaces
{
    public interface IBasePathCollection
    {       
        string Path { get; }       
        DateTime StartTime { get; }
        DateTime EndTime { get; set; }   
        ITablesByFileMeta Created { get; }        
        ITablesByFileMeta LastModified { get; }
        ITablesByFileMeta LastAccessed { get; }
        IFileExtensionTable FileExtensions { get; }
        ITableOfFileBuckets FileBuckets { get; }
        long EstimatedTotalSizeOfFilesTestedForCompression { get; }
        long NumberOfFilesTestedForCompression { get; }
        long TotalReportedSizeofFilesTestedForCompression { get; }
        long EstimatedTotalSizeOfFilesTestedForDedup { get; }
        long NumberOfFilesTestedForDedup { get; }
        long TotalReportedSizeOfFilesTestedForDedup { get; }
        int DirectoryErrors { get; }
        int FileErrors { get; }
        long TotalSize { get; set;  }
        long TotalFileCount { get; set; }
        PathCollectionStatus Status { get; set; }
        string StatusMessage { get; set; }
       
    }
}

/*
 * Tallies how many files were seen and their total bytes, with a second tally for files flagged as
 * compressed or encrypted. AddFile and every getter share one lock, so concurrent callers read
 * consistent figures.
 */
namespace GartaTro.Assettype.Dossier.Orchestrator.Data
{
    public class DataSummary
    {
        private long _numberOfFiles;
        private long _totalSizeOfFiles;
        private long _numberOfCompressedFiles;
        private long _totalSizeOfCompressedFiles;

        /// <summary>
        /// Single lock object that serializes AddFile against all the getters.
        /// </summary>
        private object _lock = new object();

        //Thread-safe Get
        public long NumberOfCompressedFiles { get {
                lock (_lock) { return _numberOfCompressedFiles; }
            } }
        //Thread-safe Get
        public long TotalSizeOfCompressedFiles
        {
            get
            {
                lock(_lock) { return _totalSizeOfCompressedFiles; }
            }
        }


        //Thread-safe Get
        public long NumberOfFiles { get {
                lock (_lock) { return _numberOfFiles; }
            } }
        //Thread-safe Get
        public long TotalSizeOfFiles
        {
            get
            {
                lock(_lock) { return _totalSizeOfFiles; }
            }
        }
        //Thread-safe Get
        public long AverageFileSize { get {
                lock (_lock) 
                {
                    // With no files, returns 0 rather than dividing by zero.
                    if (_numberOfFiles == 0) return 0;

                    // Integer division truncates, so 10 bytes over 3 files gives 3.
                    return _totalSizeOfFiles / _numberOfFiles; 
                } 
            } }

        public DataSummary()
        {

        }

        public virtual void AddFile(long length, bool compressedOrEncrypted)
        {
            lock (_lock)
            {
                _numberOfFiles++;
                _totalSizeOfFiles += length;

                // Flagged files also count in the overall totals, so the compressed count never
                // exceeds the file count.
                if (compressedOrEncrypted)
                {
                    _numberOfCompressedFiles++;
                    _totalSizeOfCompressedFiles += length;
                }
            }
        }
    }
}

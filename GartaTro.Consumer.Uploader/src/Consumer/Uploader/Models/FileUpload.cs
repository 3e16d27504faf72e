namespace GartaTro.Consumer.Uploader.Models
{
    /// <summary>
    /// Body of POST prepareForFileUpload: one file of the session, its size as sent and its
    /// integrity (Base64 SHA-256 of the bytes sent).
    /// </summary>
    public class PrepareForFileUploadRequest
    {
        public string Session { get; set; }
        public string Filename { get; set; }
        public string FileType { get; set; }
        public long FileSize { get; set; }
        public bool IsCompressed { get; set; }
        public string Integrity { get; set; }
    }

    public class PrepareForFileUploadResponse
    {
        public string FileId { get; set; }
    }

    /// <summary>
    /// One fragment: Session, FileId and Sequence go in the query string, the first Length bytes
    /// of Buffer are the body.
    /// </summary>
    public class UploadFileFragmentRequest
    {
        public string Session { get; set; }
        public string FileId { get; set; }
        public int Sequence { get; set; }
        public byte[] Buffer { get; set; }
        public int Length { get; set; }
    }

    public class FileUploadCompleteRequest
    {
        public string Session { get; set; }
        public string FileId { get; set; }
    }
}

namespace GartaTro.Consumer.Uploader.Models
{
    /// <summary>
    /// Body of POST startUploadSession; Signature is the RSA signature of CollectorId, time and
    /// Protocol made with the collector's private key.
    /// </summary>
    public class StartUploadSessionRequest
    {
        public string Protocol { get; set; }
        public string Timestamp { get; set; }
        public string CollectorId { get; set; }
        public string Signature { get; set; }
        public string ProjectType { get; set; }
        public string ProjectName { get; set; }
        public int NumberOfFiles { get; set; }
        public long TotalSizeOfFiles { get; set; }
    }

    /// <summary>
    /// Reply of startUploadSession: the session id and the largest fragment the server takes.
    /// </summary>
    public class StartUploadSessionResponse
    {
        public string Session { get; set; }
        public long FragmentMaxSize { get; set; }
    }

    public class PauseSessionRequest
    {
        public string Session { get; set; }
    }

    public enum SessionUploadStatus
    {
        Success,
        UserCancelled,
        Error
    }

    public class EndUploadSessionRequest
    {
        public string Session { get; set; }
        public SessionUploadStatus UploadStatus { get; set; }
    }
}

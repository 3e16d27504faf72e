namespace GartaTro.Consumer.Uploader
{
    /// <summary>
    /// Retry counts, retry pauses and the largest fragment the uploader sends.
    /// </summary>
    public class UploaderWebServiceOptions
    {
        public static readonly UploaderWebServiceOptions DEFAULT = new UploaderWebServiceOptions();

        public int MAX_RETRIES_CONNECTING { get; set; } = 3;
        public int MAX_RETRIES_UPLOADING { get; set; } = 5;
        public int MAX_FRAGMENT_SIZE { get; set; } = 4 * 1024 * 1024;
        public int FIRST_PAUSE_IN_SECONDS_BETWEEN_RETRIES { get; set; } = 2;
        public int MAX_PAUSE_IN_SECONDS_BETWEEN_RETRIES { get; set; } = 5;
    }
}
